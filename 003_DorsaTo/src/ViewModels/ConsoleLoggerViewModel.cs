/*
 * Holds one flag, LogDebugMessages, that the view can set, and reports its changes through its own
 * PropertyChanged event. Unlike the other view models it has no logger and no base class.
 */
using System.ComponentModel;

namespace DorsaTo.ViewModels
{
    public class ConsoleLoggerViewModel : IConsoleLoggerViewModel
    {
        #region Private fields

        private bool _logDebugMessages;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public properties

        public bool LogDebugMessages
        {
            get
            {
                return _logDebugMessages;
            }
            set
            {
                // Setting the same value again returns early, so no event fires and a two-way
                // binding cannot loop.
                if(_logDebugMessages == value)
                    return;

                _logDebugMessages = value;
                onPropertyChanged("LogDebugMessages");
            }
        }

        #endregion

        #region Protected methods

        protected virtual void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


    }
}
