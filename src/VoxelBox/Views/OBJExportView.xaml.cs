/*
 * Code-behind for the export dialog window. It does nothing beyond loading its XAML-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;
using VoxelBox.ViewModel;

namespace VoxelBox.Views
{
    /// <summary>
    /// Interaction logic for OBJExportView.xaml
    /// </summary>
    public partial class OBJExportView : Window
    {
        public OBJExportView()
        {
            InitializeComponent();
        }
    }
}
