using System.Windows;
using System.Windows.Controls;
using VoxelBox.ViewModel;
using System.Windows.Media.Media3D;
using VoxelBox.Views;

namespace VoxelBox.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        public MainView()
        {
            InitializeComponent();

        }
    }
}
