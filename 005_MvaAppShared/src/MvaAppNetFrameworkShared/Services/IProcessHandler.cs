using System.Diagnostics;

namespace MvaAppNetFrameworkShared.Services
{
    public interface IProcessHandler
    {
        Process Start(ProcessStartInfo processStartInfo);

        /// <summary>
        /// Runs the program without a window, waits for it to end and returns what it printed.
        /// </summary>
        string GetOutput(string fileName, string arguments);
    }
}
