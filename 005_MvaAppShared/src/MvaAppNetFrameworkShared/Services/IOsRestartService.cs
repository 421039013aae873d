namespace MvaAppNetFrameworkShared.Services
{
    public interface IOsRestartService
    {
        /// <summary>
        /// Asks Yes/No; on Yes restarts Windows after secondsToRestart and returns true.
        /// </summary>
        bool ShowRestartOsWindow(string message, string caption, int secondsToRestart = 0);
    }
}
