/*
 * Wraps delegates as an ICommand for binding; CanExecuteChanged fires only when RefreshCanExecute
 * is called.
 */
using System;
using System.Windows.Input;

namespace ViewModels.Base
{
    public class RelayCommand : ICommand
    {
        readonly Predicate<object> _canExecute;
        readonly Action<object> _execute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            _execute = execute;
            // A missing predicate becomes always-true, so the command is enabled by default.
            _canExecute = canExecute ?? (o => true); 
        }

        /// <summary>
        /// The parameterless form adapts to the object-parameter constructor and ignores the
        /// command parameter; a null canExecute counts as true.
        /// </summary>
        public RelayCommand(Action execute, Func<bool> canExecute = null)
            : this(o => execute(), o => canExecute?.Invoke() ?? true)
        { }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public void RefreshCanExecute()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
