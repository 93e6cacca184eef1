/*
 * Code-behind for the main window. It builds the ground grid mesh and material when constructed,
 * then forwards viewport, prefab list and closing events to commands on the MainViewModel taken
 * from DataContext. Event arguments reach the commands unchanged, except the prefab double-click,
 * which passes null, and closing, which passes the window.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VoxelBox.Models.Prefabs;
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

            // Runs after InitializeComponent, because the named elements exist only once the XAML
            // has loaded, and ViewModel needs DataContext set by then.
            GridPrefabModel gridPrefab = new GridPrefabModel();
            Grid.Positions = gridPrefab.GetPositions();
            Grid.TriangleIndices = gridPrefab.GetIndices();
            Grid.TextureCoordinates = gridPrefab.GetTextureCoordinates();
            matGrid.Brush = ViewModel.MainModel.GridBrush;
            // The grid's triangles face down, and the camera looks at them from above.
            _3D_Grid.BackMaterial = matGrid;
        }

        private MainViewModel ViewModel
        {
            // The cast throws if DataContext is not a MainViewModel. A null DataContext gives null
            // here and fails at the first member access.
            get { return (MainViewModel)DataContext; }
        }

        private void Viewport_Scene_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.MainModel.LoadModelGroupCommand.Execute(e);
            ViewModel.ResetCameraCommand.Execute(null);
            // Set after the reset command, so the camera ends with the preference's field of view
            // whatever the reset did.
            MyCamera.FieldOfView = ViewModel.Preferences.CameraFieldOfView;
        }

        private void Viewport_Scene_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ViewModel.MainModel.SceneLeftClickDownCommand.Execute(e);
        }

        private void Viewport_Scene_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ViewModel.MainModel.SceneLeftClickUpCommand.Execute(e);
        }

        private void Viewport_Scene_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ViewModel.MainModel.SceneRightClickCommand.Execute(e);
        }

        private void Grid_Viewport_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            ViewModel.MainModel.ZoomCameraCommand.Execute(e);
        }

        private void Grid_Viewport_MouseMove(object sender, MouseEventArgs e)
        {
            ViewModel.MainModel.OrbitCameraCommand.Execute(e);
        }

        private void LB_Prefabs_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.MainModel.LoadedPrefabListBoxCommand.Execute(e);
        }

        private void LB_Prefabs_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewModel.MainModel.DoubleClickPrefabLabelsCommand.Execute(null);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Only the window is passed on. The event's Cancel flag is not given to the command.
            ViewModel.ForceQuitAppCommand.Execute(this);
        }
    }
}
