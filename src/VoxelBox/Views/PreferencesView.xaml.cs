using System.Windows;
using System.Windows.Data;
using VoxelBox.ViewModel;

namespace VoxelBox.Views
{
    /// <summary>
    /// Interaction logic for PreferencesView.xaml
    /// </summary>
    public partial class PreferencesView : Window
    {
        /// <summary>
        /// The XAML must set a PreferencesViewModel as DataContext because the slider handler casts
        /// to it.
        /// </summary>
        public PreferencesView()
        {
            InitializeComponent();
        }

        // The percent text follows the slider's value, whichever way it went between the slider and the preferences.
        private void Slider_GridOpacity_Updated(object sender, DataTransferEventArgs e)
        {
            ((PreferencesViewModel)DataContext).GetGridOpacityPercentText = null;
        }
    }
}
