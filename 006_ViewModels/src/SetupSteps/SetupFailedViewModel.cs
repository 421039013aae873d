/*
 * Shows why setup failed, built either from an exception or from a list of internal error codes.
 * Both constructors set the same CloseReason: install failure with no prompt. Each turns every
 * error into a user-friendly message through the error codes handler, once, at construction. Quit
 * runs the close action given by the caller. LogPath is read from the logger on each access, so
 * the view can point the user to the log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Interfaces;
using Interfaces.Core;
using Interfaces.Core.SystemApi;
using Interfaces.Logging;
using Interfaces.ViewModels;
using SetupRST.Tools;
using ViewModels.Base;

namespace ViewModels.SetupSteps
{
    public class SetupFailedViewModel : StepViewModelBase, ISetupStepViewModel, INotifyPropertyChanged
    {
        private const string _dataTemplate = "SetupFailedDataTemplate";
        private readonly ILogger _logger;
        
        public SetupFailedViewModel(ILogger logger, Exception exception, IErrorCodesHandler errorCodesHandler, Action cancelAction)
        {
            logger.ThrowOnNull(nameof(logger));
            errorCodesHandler.ThrowOnNull(nameof(errorCodesHandler));

            _logger = logger;
            CloseReason.CloseRetCode = WindowsError.INSTALL_FAILURE;
            CloseReason.ShouldPromptOpened = false;
            // Messages are computed once into a list here, so ErrorMessages never changes after
            // construction and needs no change notification.
            ErrorMessages = GetErrorMessages(errorCodesHandler, exception);
            QuitCommand = new RelayCommand(cancelAction);
        }

        public SetupFailedViewModel(ILogger logger, IEnumerable<InternalErrorCode> errorCodes, IErrorCodesHandler errorCodesHandler, Action cancelAction)
        {
            logger.ThrowOnNull(nameof(logger));
            errorCodesHandler.ThrowOnNull(nameof(errorCodesHandler));

            _logger = logger;
            CloseReason.CloseRetCode = WindowsError.INSTALL_FAILURE;
            CloseReason.ShouldPromptOpened = false;
            ErrorMessages = GetErrorMessages(errorCodesHandler, errorCodes);
            QuitCommand = new RelayCommand(cancelAction);
        }

        public string DataTemplate => _dataTemplate;

        public string LogPath => _logger.LogPath;

        public IEnumerable<string> ErrorMessages { get; }

        public ICommand QuitCommand { get; }

        private IEnumerable<string> GetErrorMessages(IErrorCodesHandler errorCodesHandler, IEnumerable<InternalErrorCode> errors)
        {
            var messages = new List<string>();
            // One message per code, in input order. An empty sequence gives an empty list, and
            // duplicate codes produce duplicate messages.
            foreach(var error in errors)
            {
                messages.Add(errorCodesHandler.GetUserFriendlyMessage(error));
            }
            return messages;
        }

        private IEnumerable<string> GetErrorMessages(IErrorCodesHandler errorCodesHandler, Exception exception)
        {
            var messages = new List<string>();
            // An AggregateException is split one level only, so each inner exception gets its own
            // message. For example, two inner exceptions give two lines, while a nested
            // AggregateException reaches the handler whole.
            if (exception is AggregateException)
            {
                var aggEx = exception as AggregateException;
                foreach (var e in aggEx.InnerExceptions)
                {
                    messages.Add(errorCodesHandler.GetUserFriendlyMessage(e));
                }
            }
            else
            {
                messages.Add(errorCodesHandler.GetUserFriendlyMessage(exception));
            }

            return messages;
        }
    }
}
