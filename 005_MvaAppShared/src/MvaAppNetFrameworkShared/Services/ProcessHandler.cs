/*
 * Starts external processes, either as given or hidden with standard output redirected; GetOutput
 * reads all output and then waits for the process to exit.
 */
using System.Diagnostics;

namespace MvaAppNetFrameworkShared.Services
{
    public class ProcessHandler : IProcessHandler
    {
        #region IProcessHandler members

        public Process Start(ProcessStartInfo processStartInfo) => Process.Start(processStartInfo);

        public string GetOutput(string fileName, string arguments)
        {
            var processStartInfo = new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };

            using (var process = Process.Start(processStartInfo))
            {
                // Output is read to the end before WaitForExit, because waiting first could block
                // once the child fills the output pipe and stalls.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        #endregion
    }
}
