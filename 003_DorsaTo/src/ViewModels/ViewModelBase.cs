/*
 * Shared base for the view models. It holds the logger, raises PropertyChanged and owns
 * IsUIEnabled, which blocks input in the views. createCommand wraps an action to run on
 * DorsaToCommand's worker task with the UI disabled and its start and finish logged. Any exception
 * is logged as Critical instead of escaping. createCleanCommand only catches and logs, and leaves
 * IsUIEnabled to the caller.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using MvaAppShared.Logging;
using MvaAppShared;

namespace DorsaTo.ViewModels
{
    public abstract class ViewModelBase :
        IViewModelBase
    {
        #region Protected fields

        protected readonly ILoggerService _loggerService;

        #endregion

        #region Private fields

        private bool _isUIEnabled;

        #endregion

        #region Constructor

        public ViewModelBase(
            ILoggerService loggerService)
        {
            _loggerService = loggerService;
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Protected methods

        /// <summary>
        /// CallerMemberName fills in the calling member's name when the argument is left out. The
        /// subclasses here pass names explicitly.
        /// </summary>
        protected virtual void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        #region Public properties

        public bool IsUIEnabled
        {
            get
            {
                return _isUIEnabled;
            }
            // Assigns and notifies even when the value is unchanged. It passes null as the
            // property name, which WPF takes as "all properties changed", so every binding on the
            // view model refreshes.
            set
            {
                _isUIEnabled = value;
                onPropertyChanged(null);
            }
        }

        #endregion

        #region Protected methods

        protected ICommand createCommand(string commandName, Action actionCommand, Predicate<object> predicate = null)
        {
            return new DorsaToCommand(() =>
            {
                // This runs on the worker task started by DorsaToCommand. The UI stays disabled
                // for the whole action, and finally re-enables it even when the action throws.
                IsUIEnabled = false;

                try
                {
                    // "finished" is logged only when the action returns normally. A throwing
                    // action gets the Critical line instead.
                    _loggerService.Log(commandName + " starting", MessageSeverity.Info);
                    actionCommand();
                    _loggerService.Log(commandName + " finished", MessageSeverity.Info);
                }
                catch (Exception e)
                {
                    _loggerService.Log(
                        $"Exception occured while invoking command: {commandName}. Exception: {e}",
                        MessageSeverity.Critical);
                }
                finally
                {
                    IsUIEnabled = true;
                }
            },
            predicate);
        }

        /// <summary>
        /// Creating command without blocking ui. Do not use with call that can influence ui.
        /// </summary>
        protected ICommand createCleanCommand(string commandName, Action actionCommand, Predicate<object> predicate = null)
        {
            // No IsUIEnabled handling and no start or finish lines. Exceptions are still caught
            // and logged, so the worker task always completes without fault.
            return new DorsaToCommand(() =>
            {
               try
               {
                   actionCommand();
               }
               catch (Exception e)
               {
                   _loggerService.Log(
                       $"Exception occured while invoking command: {commandName}. Exception: {e}",
                       MessageSeverity.Critical);
               }
            },
            predicate);
        }

        #endregion
    }

}
