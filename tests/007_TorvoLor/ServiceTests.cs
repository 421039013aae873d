/*
 * Runs the service's start and stop paths against a private machine folder, cleared HKLM keys and
 * a log file redirected into that folder. The constructor redirects Service1's static log paths
 * and the working directory, and Dispose restores them, so each test starts from fresh paths.
 * Tests seed BIOS and vendor registry values and EC bytes, run the service, then check the EC
 * bytes, Restart_PC flags, WMI values, log records and services table it leaves behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using IXTERIO;
using Microsoft.Win32;
using NamedPipeClientLib;
using TorvoLor;
using Xunit;

namespace Pelravel.Tests.TorvoLorService
{
    /// <summary>
    /// The Foundation Service's start-up jobs and control commands on the stand-ins, a private copy
    /// of the simulated notebook, Mono's registry and a temporary log file.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        const string Pelravel = @"SOFTWARE\WOW6432Node\PELRAVEL";
        const string OneDragonCenter = Pelravel + @"\One Dragon Center\Component\SDK";
        const string PelravelCenter = Pelravel + @"\PELRAVEL Center\Component\SDK";
        const string WmiAcpi = @"SYSTEM\CurrentControlSet\Services\WmiAcpi";

        readonly MachineFolder machine = new MachineFolder();
        /// <summary>
        /// The original static paths are kept so that Dispose can put them back for other tests.
        /// </summary>
        readonly string logFolder = Service1.m_sLogFolder;
        readonly string logFile = Service1.m_sLogFile;
        readonly string currentDirectory = Environment.CurrentDirectory;

        /// <summary>Exposes the service's start and stop to the test.</summary>
        class TestService : Service1
        {
            public void Start() { OnStart(new string[0]); }
            public void End() { OnStop(); }
        }

        public ServiceTests()
        {
            // Clearing the keys first means leftovers from an aborted earlier run cannot change
            // the outcome.
            Reset();
            Service1.m_sLogFolder = machine.Folder;
            Service1.m_sLogFile = Path.Combine(machine.Folder, "TorvoLor_Log.txt");
            Environment.CurrentDirectory = machine.Folder;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = currentDirectory;
            Service1.m_sLogFolder = logFolder;
            Service1.m_sLogFile = logFile;
            Reset();
            machine.Dispose();
        }

        static void Reset()
        {
            // Passing false makes DeleteSubKeyTree ignore keys that do not exist.
            foreach (string key in new[] { @"HARDWARE\DESCRIPTION\System\BIOS", Pelravel, WmiAcpi })
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
        }

        static void Set(string key, string name, object value)
        {
            // A null name only creates the key, which tests use to make a key exist without
            // values.
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key))
                if (name != null)
                    k.SetValue(name, value);
        }

        static object RestartPC(string key)
        {
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key))
                return k.GetValue("Restart_PC");
        }

        void SetEc(int address, byte value)
        {
            // The changed array is assigned back through the Ec setter rather than relying on the
            // returned array being live.
            byte[] ec = machine.Ec;
            ec[address] = value;
            machine.Ec = ec;
        }

        [Fact]
        public void StartOnVersion2NotebookDoesItsJobsAndServesThePipe()
        {
            Set(@"HARDWARE\DESCRIPTION\System\BIOS", "BaseBoardProduct", "MS-1582");
            Set(@"HARDWARE\DESCRIPTION\System\BIOS", "SystemProductName", "GE66 Raider 11UG");
            Set(@"HARDWARE\DESCRIPTION\System\BIOS", "BIOSVersion", "E1582IMS.10C");
            Set(OneDragonCenter, null, null);
            Set(PelravelCenter, null, null);
            SetEc(0xD9, 0x86);

            using (TestService service = new TestService())
            {
                service.Start();
                try
                {
                    // The pipe server comes up after Start returns, so the connection is retried
                    // up to 100 times, 20 ms apart (about two seconds).
                    for (int i = 0; i < 100 && !NativeNamedPipeClient.ConnectNamedPipeServer(IntPtr.Zero); i++)
                        Thread.Sleep(20);
                    bool success;
                    uint value = NativeNamedPipeClient.ReadMemory(0xFC0008D9, out success);
                    Assert.True(success);
                    // Only the low byte is compared: the service turned the seeded 0x86 into 0x87,
                    // which the log records as 135 in decimal.
                    Assert.Equal(0x87u, value & 0xFF);
                }
                finally
                {
                    service.End();
                }
            }

            Assert.Equal(0x87, machine.Ec[0xD9]);
            Assert.Equal(1, RestartPC(OneDragonCenter));
            Assert.Equal(1, RestartPC(PelravelCenter));
            Assert.Equal("1", WMI.readWMI(@"root\WMI", "PELRAVEL_Software", "Software", 0));
            Assert.Equal("49", WMI.readWMI(@"root\WMI", "PELRAVEL_Software", "Software", 6));

            string log = File.ReadAllText(Service1.m_sLogFile);
            // Each record is matched after the ',TorvoLor,Log,' prefix, so the timestamp at the
            // start of the line does not matter.
            foreach (string record in new[] { "WriteHardwareInfoToLog,*****", "WriteHardwareInfoToLog,Model : MS-1582", "WriteHardwareInfoToLog,Marketing Name : GE66 Raider 11UG",
                "WriteHardwareInfoToLog,BIOSVersion : E1582IMS.10C", "OnStart,OnStart enter", "OnStart,Service OnStart WMI.writeWMI: True",
                "OnStart,Set_Data : Write back:135", "WriteRegistryRestartPC_OneDragonCenter,Restart_PC registry has been created.(One Dragon Center)", "TestReadingPELRAVEL_CPU,Reading PELRAVEL_CPU success!" })
                Assert.Contains(",TorvoLor,Log," + record, log);
        }

        [Theory]
        [InlineData(true, true, true)]
        [InlineData(false, true, false)]
        [InlineData(true, false, false)]
        public void OnVersion1NotebookRestartFlagsFollowTheWmiAndLibraryChecks(bool apInstance, bool libraryRegistered, bool flagsWritten)
        {
            SetEc(0x60, 1);
            // Rewriting the PELRAVEL_AP table with only its first line is how the test takes away
            // the instance the service looks for.
            if (!apInstance)
                File.WriteAllText(machine.Table("root/wmi", "PELRAVEL_AP"), File.ReadLines(machine.Table("root/wmi", "PELRAVEL_AP")).First() + "\n");
            string library = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), "msiapcfg.dll");
            File.WriteAllText(library, "library");
            // The library counts as registered only when MofImagePath names this exact file;
            // other.dll fails the check.
            Set(WmiAcpi, "MofImagePath", libraryRegistered ? library : "other.dll");
            Set(OneDragonCenter, "Restart_PC", 0);
            Set(PelravelCenter, null, null);

            using (TestService service = new TestService())
            {
                service.Start();
                service.End();
            }

            // The OneDragonCenter flag seeded as 0 stays 0 in every row, while PelravelCenter gets
            // 1 only when both the instance and the library checks pass.
            Assert.Equal(0, RestartPC(OneDragonCenter));
            Assert.Equal(flagsWritten ? (object)1 : null, RestartPC(PelravelCenter));
            Assert.Equal(0x04, machine.Ec[0xD9]);
        }

        [Fact]
        public void RestartAndStopCommandsChangeTheServiceState()
        {
            File.WriteAllText(Path.Combine(machine.Folder, "services.txt"), Program.serviceName + "=" + typeof(Service1).Assembly.Location + "\n");
            // Invokes the program's entry point by reflection with a single argument, as a command
            // line would.
            Action<string> command = arg => typeof(Service1).Assembly.EntryPoint.Invoke(null, new object[] { new[] { arg } });
            try
            {
                command("restart");
                Assert.Equal(ServiceState.Running, ServiceInstallerSCM.GetServiceStatus(Program.serviceName));
                command("restart");
                Assert.Equal(ServiceState.Running, ServiceInstallerSCM.GetServiceStatus(Program.serviceName));
            }
            finally
            {
                // Stop runs in finally so that a failed assertion does not leave the service
                // running for later tests.
                command("stop");
            }
            Assert.Equal(ServiceState.Stopped, ServiceInstallerSCM.GetServiceStatus(Program.serviceName));

            // Each run wrote its start-up records into the log under the service's working folder.
            string log = File.ReadAllText(Path.Combine(machine.Folder, logFile));
            Assert.Equal(2, Regex.Matches(log, ",OnStart,OnStart enter").Count);
            Assert.Equal("1", WMI.readWMI(@"root\WMI", "PELRAVEL_Software", "Software", 0));
        }

        [Fact]
        public void DeletingServiceInstallExeStopsAndUninstallsTheRunningService()
        {
            string installer = Path.Combine(Path.GetDirectoryName(typeof(Service1).Assembly.Location), "ServiceInstall.exe");
            string table = Path.Combine(machine.Folder, "services.txt");
            string lockFile = Path.Combine(machine.Folder, "PELRAVEL_Foundation_Service.lock");
            // The installer exists when the service starts and is deleted while it runs, which
            // must make the service remove its lock file and empty the services table.
            File.WriteAllText(installer, "installer");
            File.WriteAllText(table, Program.serviceName + "=" + typeof(Service1).Assembly.Location + "\n");
            ServiceInstallerSCM.StartService(Program.serviceName);
            try
            {
                File.Delete(installer);
                // Polls up to 300 times, 100 ms apart (about 30 seconds), for the lock file to
                // disappear.
                for (int i = 0; i < 300 && File.Exists(lockFile); i++)
                    Thread.Sleep(100);
                Assert.False(File.Exists(lockFile));
                Assert.Equal("", File.ReadAllText(table));
            }
            finally
            {
                if (ServiceInstallerSCM.GetServiceStatus(Program.serviceName) == ServiceState.Running)
                    ServiceInstallerSCM.StopService(Program.serviceName);
            }
        }

        [Theory]
        [InlineData(2047999, true)]
        [InlineData(2048000, false)]
        public void ConstructionDeletesALogOf2048000BytesOrMore(int size, bool kept)
        {
            // At 2047999 bytes the log is kept and the constructor appends to it, so it grows; at
            // 2048000 it is deleted, and the new file is shorter than the old size.
            File.WriteAllBytes(Service1.m_sLogFile, new byte[size]);
            new Service1().Dispose();
            Assert.Equal(kept, new FileInfo(Service1.m_sLogFile).Length > size);
        }

        [Fact]
        public void FallbackRecordHasOnePrefix()
        {
            // The log folder does not exist, so WriteLog falls back to a file next to the
            // assembly, and that single line must carry the timestamp and the prefix exactly once.
            Service1.m_sLogFile = Path.Combine(machine.Folder, "missing", "TorvoLor_Log.txt");
            string fallback = Path.GetDirectoryName(typeof(Service1).Assembly.Location) + "\\TorvoLor_Log.txt";
            File.Delete(fallback);
            try
            {
                Service1.WriteLog("TorvoLor", "Log", "Test", "record");
                Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d\.\d{3},TorvoLor,Log,Test,record$", File.ReadAllLines(fallback).Single());
            }
            finally
            {
                File.Delete(fallback);
            }
        }
    }
}
