/*
 * Backs the About dialog by supplying its text and two commands: one closes the window passed as
 * the command parameter, and the other opens the project web page.
 */
using System;
using System.Text;

using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace VoxelBox.ViewModel
{
    public class AboutViewModel : ViewModelBase
    {
        private RelayCommand<Window> _closeCommand = null;
        private RelayCommand _documentationCommand = null;

        public AboutViewModel() { }

        public String AboutText
        {
            get
            {
                // The text is rebuilt on every read of the property.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("VoxelBox is an block-based mesh building tool. Designed to make the creation of voxel based meshed easier and fun.");
                sb.AppendLine();
                sb.AppendLine("Icons found on https://www.iconfinder.com");
                sb.AppendLine();
                sb.AppendLine("Developed by Jane Doe");
                sb.AppendLine("http://www.voxel-author.example");
                return sb.ToString();
            }
        }

        public RelayCommand<Window> CloseCommand
        {
            get
            {
                // The command is created on first read and then cached, so the binding keeps one
                // instance.
                return _closeCommand ?? (_closeCommand = new RelayCommand<Window>(Close));
            }
        }
        private void Close(Window win)
        {
            // Setting DialogResult on a window opened with ShowDialog closes that window and makes
            // ShowDialog return true.
            win.DialogResult = true;
        }

        public RelayCommand DocumentationCommand
        {
            get
            {
                return _documentationCommand ?? (_documentationCommand = new RelayCommand(Documentation));
            }
        }
        private void Documentation()
        {
            // Process.Start hands the address to the shell, which opens it with the default
            // browser.
            System.Diagnostics.Process.Start("http://www.voxel-author.example");
        }
    }
}
