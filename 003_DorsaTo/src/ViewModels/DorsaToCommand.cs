/*
 * Implements ICommand by running the given action on a thread-pool task and refusing further runs
 * until that task ends. CanExecute is false while a run is in progress or when the optional
 * predicate rejects the parameter. A continuation on the captured synchronization context clears
 * the flag and asks WPF to query all commands again.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DorsaTo.ViewModels
{
    public class DorsaToCommand :
        ICommand
    {
        #region Private fields
 
        private readonly Action _commandAction;
        private readonly Predicate<object> _predicate;

        private bool _isRunning;

        #endregion

        #region Constructors

        public DorsaToCommand(Action commandAction, Predicate<object> predicate = null)
        {
            _commandAction = commandAction;
            _predicate = predicate;
        }

        #endregion

        #region Events

        /// <summary>
        /// Forwards to CommandManager.RequerySuggested, so bound controls check CanExecute again
        /// whenever WPF suggests it, not only when this command changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        #endregion

        #region Public methods

        public bool CanExecute(object parameter)
        {
            return !_isRunning && (_predicate == null || _predicate(parameter));
        }

        public void Execute(object parameter)
        {
            // Set before the task starts, so a second click that comes before completion is
            // refused by CanExecute.
            _isRunning = true;
            // Execute needs a synchronization context, as on the UI thread, because
            // FromCurrentSynchronizationContext throws without one. The continuation runs even
            // when the action throws.
            Task
                .Factory
                .StartNew(
                _commandAction)
                .ContinueWith(
                x => onRunWorkerCompleted(), 
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        #endregion

        #region Event handler

        private void onRunWorkerCompleted()
        {
            _isRunning = false;
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion

    }
}
