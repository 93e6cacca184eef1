/*
 * An empty view model with no state or commands, registered by the locator and handed out as
 * WelcomeVM.
 */
using GalaSoft.MvvmLight;

namespace VoxelBox.ViewModel
{
    public class WelcomeViewModel : ViewModelBase
    {
        public WelcomeViewModel() { }
    }
}
