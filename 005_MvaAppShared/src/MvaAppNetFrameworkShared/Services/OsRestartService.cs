/*
 * Asks the user through a message box. On Yes it launches the shutdown program with restart
 * arguments formatted from the delay and reports true; on No nothing is started.
 */
using System.Diagnostics;
using MvaAppShared.Helpers;
using MvaAppShared.Services;

namespace MvaAppNetFrameworkShared.Services
{
    public class OsRestartService : IOsRestartService
    {
        #region Private members

        private readonly IMessageBoxService _messageBoxService;
        private readonly IProcessHandler _processHandler;

        #endregion

        #region Constructors

        public OsRestartService(IMessageBoxService messageBoxService, IProcessHandler processHandler)
        {
            _messageBoxService = messageBoxService;
            _processHandler = processHandler;
        }

        #endregion

        #region IOsRestartService members

        public bool ShowRestartOsWindow(string message, string caption, int secondsToRestart = 0)
        {
            if (!_messageBoxService.ShowYesNoMessageBox(message, caption))
            {
                return false;
            }

            // secondsToRestart is inserted into MvaConsts.ShutdownRestartArgumentsFormat. The
            // process runs without a shell or window, and the returned Process is discarded.
            _processHandler.Start(new ProcessStartInfo(MvaConsts.ShutdownFileName, string.Format(MvaConsts.ShutdownRestartArgumentsFormat, secondsToRestart))
            {
                UseShellExecute = false,
                CreateNoWindow = true
            });

            return true;
        }

        #endregion
    }
}
