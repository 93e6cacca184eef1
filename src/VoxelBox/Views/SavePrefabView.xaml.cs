using System.Windows;

namespace VoxelBox.Views
{
    /// <summary>
    /// Interaction logic for SavePrefabView.xaml
    /// </summary>
    public partial class SavePrefabView : Window
    {
        /// <summary>
        /// This file holds no logic beyond loading the XAML.
        /// </summary>
        public SavePrefabView()
        {
            InitializeComponent();
        }
    }
}
