using System;
using System.IO;
using System.Threading;
using IXTERIO;
using NamedPipeClientLib;

namespace Pelravel.Tests.APIDynamic
{
    /// <summary>
    /// A fresh simulated notebook with the service's pipe server running on a thread.
    /// </summary>
    public abstract class ServedMachine : IDisposable
    {
        protected readonly MachineFolder machine = new MachineFolder();
        readonly Thread server = new Thread(NativeNamedPipeServer.Run) { IsBackground = true };

        protected ServedMachine()
        {
            server.Start();
            for (int i = 0; i < 100 && !NativeNamedPipeClient.ConnectNamedPipeServer(IntPtr.Zero); i++)
                Thread.Sleep(20);
        }

        /// <summary>The value of a root\WMI PELRAVEL_* row, read from the table file.</summary>
        protected int Row(string className, int row)
        {
            string[] columns = File.ReadAllLines(machine.Table("root/wmi", className))[row + 1].Split('\t');
            return int.Parse(columns[columns.Length - 1]);
        }

        public void Dispose()
        {
            server.Abort();
            server.Join(5000);
            machine.Dispose();
        }
    }
}
