// Stand-in for MVVM Light's ObservableObject and ViewModelBase: only what VoxelBox calls.
using System.ComponentModel;

namespace GalaSoft.MvvmLight
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Empty here; MVVM Light's ViewModelBase adds design-mode detection and messaging.
    /// </summary>
    public class ViewModelBase : ObservableObject
    {
    }
}
