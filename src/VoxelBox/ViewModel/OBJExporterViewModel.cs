/*
 * Backs the export dialog. The constructor fills the model's format list with the ExportFormat
 * names, and the commands hand folder selection and OBJ or OVM export to the OBJExporterModel held
 * in Exporter. Cancel closes the dialog with false. Both export commands share one guard that
 * needs a directory other than the model's default.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Media3D;
using VoxelBox.Models;

namespace VoxelBox.ViewModel
{
    public class OBJExporterViewModel : ViewModelBase
    {
        private RelayCommand _selectFolderCommand;
        public RelayCommand SelectFolderCommand
        {
            get
            {
                // Made on first read. The method group binds to the model Exporter holds at that
                // moment, so if Exporter is replaced later, this command and the export commands
                // still call the earlier model.
                return _selectFolderCommand
                    ?? (_selectFolderCommand = new RelayCommand(
                                          Exporter.SelectFolder));

            }
        }

        private RelayCommand<Window> _cancelCommand;
        public RelayCommand<Window> CancelCommand
        {
            get
            {
                return _cancelCommand
                    ?? (_cancelCommand = new RelayCommand<Window>(
                                          delegate (Window w)
                                                 {
                                                     // On a window opened with ShowDialog, setting
                                                     // DialogResult closes it and makes ShowDialog return
                                                     // false.
                                                     w.DialogResult = false;
                                                 }));

            }
        }

        private RelayCommand<Window> _exportCommand;
        public RelayCommand<Window> ExportCommand
        {
            get
            {
                return _exportCommand
                    ?? (_exportCommand = new RelayCommand<Window>(
                                          Exporter.ExportToObj,
                                          CanExecuteExport));

            }
        }
        private RelayCommand<Window> _exportOvmCommand;
        public RelayCommand<Window> ExportOvmCommand
        {
            get
            {
                return _exportOvmCommand
                    ?? (_exportOvmCommand = new RelayCommand<Window>(
                                          Exporter.ExportToOvm,
                                          CanExecuteExport));
            }
        }

        public OBJExporterModel _exporter = new OBJExporterModel();

        public OBJExporterModel Exporter
        {
            get
            {
                return _exporter;
            }
            set
            {
                if (_exporter != value)
                {
                    _exporter = value;
                    RaisePropertyChanged("Exporter");
                }
            }
        }

        public OBJExporterViewModel()
        {
            Exporter.FormatList.Clear();
            // Each entry comes from casting 0 to n-1 back to the enum, so this expects the enum's
            // values to run on from zero. With three members it adds the names for 0, 1 and 2, in
            // value order.
            int nValues = Enum.GetNames(typeof(ExportFormat)).Length;
            for (int i = 0; i < nValues; i++)
            {
                Exporter.FormatList.Add(
                    ((ExportFormat)i).ToString());
            }
        }

        public bool CanExecuteExport(Window arg)
        {
            // WPF calls this again whenever it requeries commands. A blank or whitespace directory
            // disables export, and so does one equal to the default directory. The comparison is
            // ordinal, so a path that differs only in letter case counts as chosen.
            if (string.IsNullOrWhiteSpace(
                this.Exporter.Directory))
            {
                return false;
            }
            if (this.Exporter.Directory.Equals(
                Exporter.GetDefaultDirectory()))
            {
                return false;
            }
            return true;
        }
    }
}
