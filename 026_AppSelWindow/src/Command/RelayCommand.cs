/*
 * Wraps an action and an optional predicate as a WPF ICommand. The untyped command parameter is
 * cast to T before either delegate runs.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace AppSelWindow.Command
{
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        public RelayCommand(Action<T> execute) : this(execute, null)
        {
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always executable. Otherwise the parameter is cast
            // to T, so a null parameter with a value-type T throws.
            return _canExecute == null || _canExecute((T)parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are forwarded to CommandManager.RequerySuggested only when a predicate
            // exists, so a command without one never signals a change.
            add
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }
}
