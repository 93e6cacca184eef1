// Stand-in for MVVM Light's CommandWpf.RelayCommand: only what VoxelBox calls.
using System;
using System.Windows.Input;

namespace GalaSoft.MvvmLight.CommandWpf
{
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;

        /// <summary>
        /// A null execute is stored here, unlike MVVM Light, which throws ArgumentNullException.
        /// </summary>
        public RelayCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(Cast(parameter));
        }

        public void Execute(object parameter)
        {
            // Runs without first calling CanExecute, unlike MVVM Light, which checks it before
            // running.
            _execute(Cast(parameter));
        }

        // A XAML CommandParameter such as "3" arrives as a string: convert it to T.
        private static T Cast(object parameter)
        {
            if (parameter == null)
            {
                return default(T);
            }
            if (parameter is T)
            {
                return (T)parameter;
            }
            return (T)Convert.ChangeType(parameter, typeof(T));
        }
    }
}
