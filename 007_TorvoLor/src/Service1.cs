/*
 * Runs as a Windows service that prepares hardware-control interfaces and logs what it finds. The
 * constructor trims the file log, writes a hardware banner and points a FileSystemWatcher at
 * ServiceInstall.exe beside the executable; deleting that file uninstalls the service. OnStart
 * starts the named-pipe server on a background thread, writes a WMI flag and runs CheckMSIAPCFG,
 * which also stores a WmiAcpiLib2 in the static NativeNamedPipeServer._wmiAcpiLib. It then sets a
 * bit through a WMI ACPI method and the Restart_PC registry values before a trial fan and
 * temperature read. OnStop frees WinIO, aborts the pipe thread and terminates the service
 * process's child processes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Management;
using System.Reflection;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json;
using IXTERIO;
using System.IO.Pipes;

namespace TorvoLor
{
    public class Service1 : ServiceBase
    {
        /// <summary>
        /// Created and started in OnStart and aborted in OnStop. If OnStop runs on an instance
        /// where OnStart never created it, the Abort call throws, and the catch there skips the
        /// child-process termination.
        /// </summary>
        Thread threadNamedPipeServer;

        #region System Properties
        /// <summary>
        /// Zero-based row positions in the fallback WMI query of TestReadingPELRAVEL_CPU, compared
        /// with its row counter: 0x0B to 0x10 are rows 11 to 16.
        /// </summary>
        const int FanCPUT1Percentage = 0x0B;
        const int FanCPUT2Percentage = 0x0C;
        const int FanCPUT3Percentage = 0x0D;
        const int FanCPUT4Percentage = 0x0E;
        const int FanCPUT5Percentage = 0x0F;
        const int FanCPUT6Percentage = 0x10;

        /// <summary>
        /// Rows 4 to 9. The switch appends these rows to sCPUFanSpeedPercentage and rows 11 to 16
        /// to sCPUFanSpeedTemperature.
        /// </summary>
        const int FanTemperature1 = 0x04;
        const int FanTemperature2 = 0x05;
        const int FanTemperature3 = 0x06;
        const int FanTemperature4 = 0x07;
        const int FanTemperature5 = 0x08;
        const int FanTemperature6 = 0x09;
        #endregion

        /// <summary>
        /// Created and enabled in InitializeComponent with the Deleted handler attached; the
        /// constructor then sets its directory and file filter.
        /// </summary>
        FileSystemWatcher fileSystemWatcher;

        Thread threadInstallService = null;

        /// <summary>
        /// Fixed folder for the main log; PrepareLogFile creates it when it is missing.
        /// </summary>
        public static string m_sLogFolder = @"C:\ProgramData\PELRAVEL\NoteBook\PELRAVEL NBFoundation Service";
        /// <summary>
        /// Target of every WriteLog call. PrepareLogFile deletes it at construction once it reaches
        /// 2,048,000 bytes, and WriteLog falls back to TorvoLor_Log.txt beside the executable when
        /// it cannot be opened.
        /// </summary>
        public static string m_sLogFile = m_sLogFolder + @"\TorvoLor_Log.txt";

        /// <summary>
        /// Runs in Main before ServiceBase.Run, so the banner is written each time the process
        /// starts as a service. InitializeComponent must come first because it creates
        /// fileSystemWatcher, which is configured next. PrepareLogFile runs before
        /// WriteHardwareInfoToLog so that the folder exists and an oversized log is removed before
        /// the banner is appended.
        /// </summary>
        public Service1()
        {
            InitializeComponent();
            WriteEventLog("Service constructor enter");

            // Watches the directory of this assembly's file, so only deleting ServiceInstall.exe
            // from that directory triggers fileSystemWatcher_Deleted; the filter is an exact name
            // with no wildcard.
            fileSystemWatcher.Path = GetExecutingDirectoryName();
            fileSystemWatcher.Filter = "ServiceInstall.exe";

            WriteEventLog("Service constructor end");

            PrepareLogFile();
            WriteHardwareInfoToLog();
        }

        /// <summary>
        /// Each helper has its own try/catch, so a failure on the first key is logged and the
        /// second key is still processed.
        /// </summary>
        private void WriteRegistryRestartPC()
        {
            WriteRegistryRestartPC_OneDragonCenter();
            WriteRegistryRestartPC_PELRAVELCenter();
        }

        /// <summary>
        /// Opens the SDK key for writing through the explicit WOW6432Node path under HKLM, which
        /// needs administrative rights such as those of the LocalSystem account the installer
        /// assigns. A missing key is skipped without a log line. An existing Restart_PC value is
        /// left as it is, whatever its type or data; only an absent one is created, as DWORD 1.
        /// </summary>
        private void WriteRegistryRestartPC_OneDragonCenter()
        {
            try
            {
                RegistryKey pelraVelRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\PELRAVEL\One Dragon Center\Component\SDK", true);
                if (pelraVelRegistryKey != null)
                {
                    var Restart_PC = pelraVelRegistryKey.GetValue("Restart_PC");
                    if (Restart_PC == null)
                    {
                        pelraVelRegistryKey.SetValue("Restart_PC", 1, RegistryValueKind.DWord);
                        WriteLog("TorvoLor", "Log", "WriteRegistryRestartPC_OneDragonCenter", "Restart_PC registry has been created.(One Dragon Center)");
                    }
                    else
                    {
                        WriteLog("TorvoLor", "Log", "WriteRegistryRestartPC_OneDragonCenter", "Restart_PC registry is already existed.(One Dragon Center)");
                    }
                    pelraVelRegistryKey.Close();
                }
            }
            catch (Exception ex)
            {
                WriteLog("TorvoLor", "Exception", "WriteRegistryRestartPC_OneDragonCenter", ex.ToString());
            }
        }


        /// <summary>
        /// Same steps as WriteRegistryRestartPC_OneDragonCenter, applied to the SDK key of the
        /// second center folder and writing its own log lines.
        /// </summary>
        private void WriteRegistryRestartPC_PELRAVELCenter()
        {
            try
            {
                RegistryKey pelraVelRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\PELRAVEL\PELRAVEL Center\Component\SDK", true);
                if (pelraVelRegistryKey != null)
                {
                    var Restart_PC = pelraVelRegistryKey.GetValue("Restart_PC");
                    if (Restart_PC == null)
                    {
                        pelraVelRegistryKey.SetValue("Restart_PC", 1, RegistryValueKind.DWord);
                        WriteLog("TorvoLor", "Log", "WriteRegistryRestartPC_PELRAVELCenter", "Restart_PC registry has been created.(PELRAVEL Center)");
                    }
                    else
                    {
                        WriteLog("TorvoLor", "Log", "WriteRegistryRestartPC_PELRAVELCenter", "Restart_PC registry is already existed.(PELRAVEL Center)");
                    }
                    pelraVelRegistryKey.Close();
                }
            }
            catch (Exception ex)
            {
                WriteLog("TorvoLor", "Exception", "WriteRegistryRestartPC_PELRAVELCenter", ex.ToString());
            }
        }


        /// <summary>
        /// Directory of the file this assembly was loaded from. It is the watcher's path, so the
        /// service reacts to files beside its own executable.
        /// </summary>
        public static string GetExecutingDirectoryName()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// The empty catch swallows every failure, such as a missing event source or insufficient
        /// rights, so logging never interrupts the caller.
        /// </summary>
        private static void WriteEventLog(string sMessage)
        {
            // Application log, under the service's name as its event source.
            try
            {
                EventLog.WriteEntry(Program.serviceName, sMessage);
            }
            catch
            { }
        }

        /// <summary>
        /// The steps run in a fixed order inside one try: pipe server, WMI software flag, interface
        /// check and setup, then the trial sensor read. The pipe server starts first, so it is
        /// already running even if a later step throws.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                WriteLog("TorvoLor", "Log", "OnStart", "OnStart enter");

                #region Start NamedPipeServer
                threadNamedPipeServer = new Thread(new ParameterizedThreadStart(startNamedPipeServer));
                // A background thread does not keep the process alive, so it cannot hold the
                // process open after the service stops.
                threadNamedPipeServer.IsBackground = true;
                threadNamedPipeServer.Start();
                #endregion
                
                #region Write PELRAVEL software register
                WMI.loadWMI();
                // The result only goes into the log; a false return does not stop the later steps.
                bool iRet = WMI.writeWMI("root\\WMI",   // Scope
                             "PELRAVEL_Software",            // Table
                             "Software",                // Property name
                             0,                         // type      0: unsigned int32    2: Byte    3:string
                             "1");                      // Value

                WriteLog("TorvoLor", "Log", "OnStart", "Service OnStart WMI.writeWMI: " + iRet);
                #endregion

                #region Request Check MSIAPCFG inside Service
                // CheckMSIAPCFG has already assigned a WmiAcpiLib2 to the static
                // NativeNamedPipeServer._wmiAcpiLib. The next line replaces it with a fresh
                // instance, and the rest of this block uses that field.
                if (CheckMSIAPCFG())
                {
                    NativeNamedPipeServer._wmiAcpiLib = new WmiAcpiLib2();
                    if (NativeNamedPipeServer._wmiAcpiLib != null)
                    {
                        WriteLog("TorvoLor", "Log", "OnStart", "wmiAcpiLib != null");
                        if (NativeNamedPipeServer._wmiAcpiLib.WmiMajorVersion >= 2)
                        {
                            WriteLog("TorvoLor", "Log", "OnStart", "wmiAcpiLib.WmiMajorVersion >= 2");

                            // With interface version 2 or higher, request 217 is read. When the
                            // read reports Flag 1, bit 0 of the first returned byte is set and the
                            // byte is written back with the SET request. Restart_PC is written
                            // afterwards whatever the Flag was.
                            WmiAcpiLib2.InvokeResults results = NativeNamedPipeServer._wmiAcpiLib.InvokeWmiMethod(WmiAcpiLib2.Methods.PELRAVEL_GET_Obj_Request, (byte)217, new byte[1]);
                            byte[] param = new byte[1];

                            WriteLog("TorvoLor", "Log", "OnStart", "Get_Data : results.Flag:" + results.Flag.ToString());
                            if (results.Flag == 1)
                            {
                                WriteLog("TorvoLor", "Log", "OnStart", "Get_Data : results.Data[0]:" + results.Data[0].ToString());
                                // OR with 0x01 keeps every other bit of the value read, so only
                                // bit 0 can change. For example, 0x04 becomes 0x05, and 0x05 stays
                                // 0x05.
                                param[0] = (byte)(results.Data[0] | (byte)0x01);
                                WriteLog("TorvoLor", "Log", "OnStart", "Set_Data : Write back:" + param[0].ToString());
                                WmiAcpiLib2.InvokeResults results2 = NativeNamedPipeServer._wmiAcpiLib.InvokeWmiMethod(WmiAcpiLib2.Methods.PELRAVEL_SET_Request, (byte)217, param);
                                WriteLog("TorvoLor", "Log", "OnStart", "Set_Data : results.Flag : " + results2.Flag.ToString());
                            }

                            WriteRegistryRestartPC();
                        }
                        else
                        {
                            // Below version 2, the Restart_PC values are written only if the
                            // PELRAVEL_AP class reports at least one instance.
                            WriteLog("TorvoLor", "Log", "OnStart", "wmiAcpiLib.WmiMajorVersion < 2");
                            if (CheckMSIWMI())
                            {
                                WriteLog("TorvoLor", "Log", "OnStart", "CheckMSIWMI() passed");
                                WriteRegistryRestartPC();
                            }
                        }
                    }
                    else
                    {
                        WriteLog("TorvoLor", "Log", "OnStart", "wmiAcpiLib == null");

                        if (CheckMSIWMI())
                        {
                            WriteRegistryRestartPC();
                            WriteLog("TorvoLor", "Log", "OnStart", "wmiAcpiLib == null && check PELRAVEL WMI passed!");
                        }
                        else
                        {
                            WriteLog("TorvoLor", "Log", "OnStart", "wmiAcpiLib == null && check PELRAVEL WMI failed!");
                        }
                    }
                }
                #endregion

                #region readPELRAVEL
                // Reached only when no earlier step threw; its own errors are caught and logged
                // inside it.
                TestReadingPELRAVEL_CPU();
                #endregion
            }
            catch (Exception ex)
            {
                // An exception skips every remaining step above; it is logged and swallowed, so the
                // SCM still sees a successful start.
                WriteLog("TorvoLor", "Exception", "OnStart", ex.ToString());
                WinIO.freeWinIO();
            }
        }

        /// <summary>
        /// Returns true only when the SELECT over PELRAVEL_AP in root\WMI yields at least one
        /// instance. Any exception during the query is logged and returns false.
        /// </summary>
        private bool CheckMSIWMI()
        {
            try
            {
                ManagementObjectSearcher comInfo = new ManagementObjectSearcher("root\\WMI", "SELECT * FROM PELRAVEL_AP");
                // Count runs the query and walks its results, so query errors surface here and
                // reach the catch.
                var count = comInfo.Get().Count;
                WriteLog("TorvoLor", "Log", "CheckMSIWMI", "Values Count :" + count);

                if (count > 0)
                {
                    WriteLog("TorvoLor", "Log", "CheckMSIWMI", "WMI 1 check passed");
                    return true;
                }
                else
                {
                    WriteLog("TorvoLor", "Log", "CheckMSIWMI", "WMI 1 check not passed");

                    return false;
                }
            }
            catch (Exception ex)
            {
                WriteLog("TorvoLor", "Exception", "CheckMSIWMI", ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Terminates the child processes of this service, not the service itself. It looks up the
        /// service's ProcessId in Win32_Service by Program.serviceName, then scans every
        /// Win32_Process and calls Terminate on each process whose ParentProcessID equals that ID.
        /// Exceptions are rethrown to OnStop, which writes them to the event log.
        /// </summary>
        private void KillServiceRelativeProcess()
        {
            //Kill Service relative process
            try
            {
                ManagementScope mgmtScope = new ManagementScope(@"\\.\root\cimv2");
                mgmtScope.Connect();

                // The service name holds no quote character, so concatenating it into the WQL
                // string still yields a well-formed query.
                SelectQuery selQuery = new SelectQuery("Select ProcessId from Win32_Service where Name ='" + Program.serviceName + "'");
                using (ManagementObjectSearcher mgmtObjSearcher = new ManagementObjectSearcher(mgmtScope, selQuery))
                {
                    foreach (ManagementObject os in mgmtObjSearcher.Get())
                    {
                        // WMI uint32 properties arrive boxed as uint, so the direct casts match
                        // their type before the parent IDs are compared numerically.
                        uint parentID = (uint)os["ProcessId"];
                        SelectQuery query = new SelectQuery("Select * from Win32_process");
                        using (ManagementObjectSearcher search = new ManagementObjectSearcher(mgmtScope, query))
                        {
                            ManagementObjectCollection procCollection = search.Get();

                            if (procCollection.Count > 0)
                            {
                                foreach (ManagementObject proc in procCollection)
                                {
                                    uint childPID = (uint)proc["ParentProcessID"];
                                    if (parentID == childPID)
                                        proc.InvokeMethod("Terminate", null);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void startInstallService()
        {
        }

        /// <summary>
        /// Entry point for threadNamedPipeServer. The thread argument is ignored, and the thread
        /// stays inside NativeNamedPipeServer.Run until that call returns or the thread is aborted.
        /// </summary>
        private void startNamedPipeServer(object arg)
        {
            NativeNamedPipeServer.Run();
        }

        /// <summary>
        /// Cleanup order: WinIO is freed, the pipe thread is aborted, and the service's child
        /// processes are terminated. An exception at any step skips the rest, writes the error to
        /// the event log and frees WinIO a second time.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                WriteEventLog("OnStop start");

                //Release WinIo
                WinIO.freeWinIO();

                //Kill thread
                threadNamedPipeServer.Abort();

                // Runs after the abort, so the pipe thread has already been asked to stop before
                // the child processes are ended.
                KillServiceRelativeProcess();

                WriteEventLog("OnStop end");
            }
            catch (Exception ex)
            {
                WriteEventLog("OnStop error : "+ex.ToString());
                WinIO.freeWinIO();
            }
        }

        protected override void OnShutdown()
        {
            WriteEventLog("Service OnShutdown enter");
            WriteEventLog("Service OnShutdown end");
        }

        /// <summary>
        /// Raised by the watcher when ServiceInstall.exe beside the executable is deleted.
        /// Uninstall runs only while the SCM still lists the service, and errors go to the event
        /// log rather than the file log.
        /// </summary>
        private void fileSystemWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            try
            {
                // 当ServiceInstall.exe被删除
                if (ServiceInstallerSCM.ServiceIsInstalled(Program.serviceName))
                {
                    // 然后卸载服务: Uninstall deletes it first and then stops it, as stopping ends
                    // this process.
                    ServiceInstallerSCM.Uninstall(Program.serviceName);
                }
            }
            catch (Exception ex)
            {
                WriteEventLog("fileSystemWatcher_Deleted error:" + ex.Message);
            }
        }

        /// <summary>
        /// Appends one line to foundation_service_log.txt beside this assembly, prefixed with the
        /// local time in yyyy/MM/dd HH:mm:ss form and a space. It has no try/catch, so any I/O
        /// error reaches the caller.
        /// </summary>
        private void WriteServiceLog(string sLog)
        {
            sLog = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")+ " " + sLog;

            using (System.IO.StreamWriter sw = new StreamWriter(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\foundation_service_log.txt", true))
            {
                sw.WriteLine(sLog);
            }
        }

        /// <summary>
        /// Decides whether the ACPI WMI interface is usable and, as a side effect, stores a new
        /// WmiAcpiLib2 in the static NativeNamedPipeServer._wmiAcpiLib. It returns true when that
        /// library reports major version 2 or higher. Otherwise msiapcfg.dll must exist in the
        /// 32-bit system folder, and then either a newer copy must be registered as the WmiAcpi
        /// MofImagePath, or an older copy must match, or be replaced by, the msiapcfg.dll beside
        /// the entry assembly. Every other outcome, including any exception, returns false.
        /// </summary>
        private bool CheckMSIAPCFG()
        {
            try
            {
                NativeNamedPipeServer._wmiAcpiLib = new WmiAcpiLib2();
                if (NativeNamedPipeServer._wmiAcpiLib != null)
                {
                    if (NativeNamedPipeServer._wmiAcpiLib.WmiMajorVersion >= 2)
                    {
                        WriteLog("TorvoLor", "Log", "CheckMSIAPCFG", "NativeNamedPipeServer._wmiAcpiLib.WmiMajorVersion >= 2");
                        return true;
                    }
                    else
                    {
                        // SystemX86 is SysWOW64 on 64-bit Windows and System32 on 32-bit Windows,
                        // so this is the folder for the 32-bit copy of the DLL.
                        string MsiapcfgPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), "msiapcfg.dll");
                        WriteLog("TorvoLor", "Log", "CheckMSIAPCFG", "msiapcfg.dll path : " + MsiapcfgPath);
                        if (File.Exists(MsiapcfgPath) == true)
                        {
                            WriteLog("TorvoLor", "Log", "CheckMSIAPCFG", "msiapcfg.dll is existed!");

                            // The version is read only for the log; the decision below rests on
                            // the creation time.
                            string sMsiapcfgVersion = FileVersionInfo.GetVersionInfo(MsiapcfgPath).FileVersion;
                            WriteLog("TorvoLor", "Log", "CheckMSIAPCFG", "msiapcfg.dll version : " + sMsiapcfgVersion);
                            FileInfo file = new FileInfo(MsiapcfgPath);
                            // CreationTime is local time compared with a fixed cutoff. A file
                            // created on or after it goes to the registry check, and an older one
                            // to the byte comparison below.
                            if (file.CreationTime >= new DateTime(2020, 5, 19))
                            {
                                WriteLog("TorvoLor", "Log", "CheckMSIAPCFG", "msiapcfg.dll is legal!");

                                #region Check register MofImagePath
                                RegistryKey mWmiAcpiKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\WmiAcpi");
                                if (mWmiAcpiKey == null)
                                {
                                    WriteLog("TorvoLor", "Log", "CheckMSIAPCFG", @"SYSTEM\CurrentControlSet\Services\WmiAcpi key is not existed!");
                                }
                                else
                                {
                                    WriteLog("TorvoLor", "Log", "CheckMSIAPCFG", @"SYSTEM\CurrentControlSet\Services\WmiAcpi key is existed!");
                                }

                                var MofImagePath = mWmiAcpiKey.GetValue("MofImagePath");
                                if (MofImagePath != null)
                                {
                                    WriteLog("TorvoLor", "Log", "CheckMSIAPCFG", "Value MofImagePath key is existed!  Value - " + MofImagePath.ToString());
                                    // GetValue expands REG_EXPAND_SZ data, so the literal %windir%
                                    // form can match only a value stored as plain REG_SZ; an
                                    // expandable value is matched against the resolved path
                                    // instead.
                                    if (MofImagePath.ToString().IgnoreCaseEquals(MsiapcfgPath) || MofImagePath.ToString().IgnoreCaseEquals(@"%windir%\sysWOW64\msiapcfg.dll"))
                                    {
                                        WriteLog("TorvoLor", "Log", "CheckMSIAPCFG", "Value MofImagePath key is existed!");
                                        return true;
                                    }
                                    else
                                    {
                                        WriteLog("TorvoLor", "Log", "CheckMSIAPCFG", @"The value of registry ""SYSTEM\CurrentControlSet\Services\WmiAcpi\MofImagePath"" is incorrect.");
                                    }
                                }
                                else
                                {
                                    WriteLog("TorvoLor", "Log", "CheckMSIAPCFG", @"Missing registry ""SYSTEM\CurrentControlSet\Services\WmiAcpi\MofImagePath""");
                                }
                                #endregion
                            }
                            else
                            {
                                // An older file is compared byte for byte with the msiapcfg.dll
                                // beside the entry assembly. If that local copy is missing,
                                // ReadAllBytes throws and the outer catch returns false.
                                byte[] file1 = File.ReadAllBytes(MsiapcfgPath);
                                byte[] file2 = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "msiapcfg.dll"));
                                // The length test short-circuits, so SequenceEqual runs only for
                                // files of equal size.
                                if (file1.Length == file2.Length && file1.SequenceEqual(file2))
                                {
                                    WriteLog("TorvoLor", "Log", "CheckMSIAPCFG", "exist Correct File");
                                    return true;
                                }
                                else
                                {
                                    WriteLog("TorvoLor", "Log", "CheckMSIAPCFG", $@"The file ""{MsiapcfgPath}"" is outdated or different from original.");

                                    string File2Path = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "msiapcfg.dll");
                                    string SystemX86Directory = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86);

                                    if (File.Exists(File2Path))
                                    {
                                        // Copies the local DLL into the system folder, with /y
                                        // overwriting without a prompt and /r replacing a
                                        // read-only target. True is returned once xcopy has
                                        // exited, whatever its exit code.
                                        XcopyFile(File2Path, SystemX86Directory);
                                        WriteLog("TorvoLor", "Log", "CheckMSIAPCFG", "Copy msiapcfg.dll finished!");
                                        return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            WriteLog("TorvoLor", "Log", "CheckMSIAPCFG", "Missing file " + MsiapcfgPath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog("TorvoLor", "Exception", "CheckMSIAPCFG", $"CheckMSIAPCFG exception : {ex.ToString()}");
            }

            return false;
        }

        /// <summary>
        /// Appends one record per call, opening and closing the file each time. A non-empty message
        /// becomes comma-separated fields: for example, WriteLog("TorvoLor", "Log", "OnStart",
        /// "OnStart enter") writes the local time with milliseconds followed by
        /// ",TorvoLor,Log,OnStart,OnStart enter". An empty message becomes "\n", which together
        /// with WriteLine's own line end leaves a blank line. The method is static so that static
        /// helpers such as ReadRegistry can log.
        /// </summary>
        public static void WriteLog(string sModule, string sLogType, string sFunction, string sLog)
        {
            try
            {
                if (sLog == "")
                    sLog = "\n";
                else
                    sLog = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + "," + sModule + "," + sLogType + "," + sFunction + "," + sLog;

                using (System.IO.StreamWriter sw = new StreamWriter(m_sLogFile, true))
                {
                    sw.WriteLine(sLog);
                }
            }
            catch
            {
                // Fallback writes the same record to TorvoLor_Log.txt beside the executable; if
                // that raises IOException the record is dropped, and other exception types reach
                // the caller.
                try
                {
                    using (System.IO.StreamWriter sw = new StreamWriter(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\TorvoLor_Log.txt", true))
                    {
                        sw.WriteLine(sLog);
                    }
                }
                catch (IOException)
                {
                    sLog = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "," + sModule + "," + sLogType + "," + sFunction + "," + sLog;
                }
            }
        }

        /// <summary>
        /// Trial read of fan and temperature values; only success or failure reaches the log. With
        /// interface version 2 or higher it calls the fan and temperature GET requests; otherwise
        /// it walks the rows of PELRAVEL_CPU in root\WMI. Any exception, including a short data
        /// array or a missing CPU property, is logged as a failed read.
        /// </summary>
        private void TestReadingPELRAVEL_CPU()
        {
            try
            {
                string sCPUFanSpeedPercentage = "";
                string sCPUFanSpeedTemperature = "";

                WmiAcpiLib2 wmiAcpiLib = new WmiAcpiLib2();
                // Constructing the searcher does not run the query; the query runs only in the
                // fallback branch, when Get is called.
                ManagementObjectSearcher comInfo = new ManagementObjectSearcher("root\\WMI", "SELECT * FROM PELRAVEL_CPU");
                int i = 0;

                if (wmiAcpiLib.WmiMajorVersion >= 2)
                {
                    // Both requests pass argument 1 and a zero-filled three-byte buffer, and a
                    // result counts only when the call succeeded and Flag is positive. The fan
                    // string takes Data bytes 0 and 3 to 7: Data beginning 10,x,x,20,30,40,50,60
                    // gives "10;20;30;40;50;60;". Because Data[7] is read, a result shorter than
                    // eight bytes throws.
                    WmiAcpiLib2.InvokeResults results = wmiAcpiLib.InvokeWmiMethod(WmiAcpiLib2.Methods.PELRAVEL_GET_Fan_Request, 1, new byte[3]);
                    if (results.InvokeMethodResult == true && results.Flag > 0)
                    {
                        sCPUFanSpeedPercentage = sCPUFanSpeedPercentage + results.Data[0].ToString() + ";";
                        sCPUFanSpeedPercentage = sCPUFanSpeedPercentage + results.Data[3].ToString() + ";";
                        sCPUFanSpeedPercentage = sCPUFanSpeedPercentage + results.Data[4].ToString() + ";";
                        sCPUFanSpeedPercentage = sCPUFanSpeedPercentage + results.Data[5].ToString() + ";";
                        sCPUFanSpeedPercentage = sCPUFanSpeedPercentage + results.Data[6].ToString() + ";";
                        sCPUFanSpeedPercentage = sCPUFanSpeedPercentage + results.Data[7].ToString() + ";";
                    }

                    WmiAcpiLib2.InvokeResults results2 = wmiAcpiLib.InvokeWmiMethod(WmiAcpiLib2.Methods.PELRAVEL_GET_Temp_Request, 1, new byte[3]);
                    if (results2.InvokeMethodResult == true && results2.Flag > 0)
                    {
                        // The temperature string takes Data bytes 1 to 6 in order, each followed
                        // by a semicolon.
                        sCPUFanSpeedTemperature = sCPUFanSpeedTemperature + results2.Data[1].ToString() + ";";
                        sCPUFanSpeedTemperature = sCPUFanSpeedTemperature + results2.Data[2].ToString() + ";";
                        sCPUFanSpeedTemperature = sCPUFanSpeedTemperature + results2.Data[3].ToString() + ";";
                        sCPUFanSpeedTemperature = sCPUFanSpeedTemperature + results2.Data[4].ToString() + ";";
                        sCPUFanSpeedTemperature = sCPUFanSpeedTemperature + results2.Data[5].ToString() + ";";
                        sCPUFanSpeedTemperature = sCPUFanSpeedTemperature + results2.Data[6].ToString() + ";";
                    }

                }
                else
                {
                    // The counter i is the zero-based row position in the query result and
                    // advances for every row, including rows the switch ignores.
                    i = 0;

                    foreach (ManagementObject queryObj in comInfo.Get())
                    {
                        // Rows 4 to 9 are appended to sCPUFanSpeedPercentage and rows 11 to 16 to
                        // sCPUFanSpeedTemperature. Row 11 assigns rather than appends, so that
                        // string restarts there. Rows 0 to 3, row 10 and rows past 16 are skipped,
                        // so a 17-row result yields six values in each string.
                        switch (i)
                        {
                            case FanTemperature1:
                                sCPUFanSpeedPercentage = sCPUFanSpeedPercentage + queryObj["CPU"].ToString() + ";";
                                break;
                            case FanTemperature2:
                                sCPUFanSpeedPercentage = sCPUFanSpeedPercentage + queryObj["CPU"].ToString() + ";";
                                break;
                            case FanTemperature3:
                                sCPUFanSpeedPercentage = sCPUFanSpeedPercentage + queryObj["CPU"].ToString() + ";";
                                break;
                            case FanTemperature4:
                                sCPUFanSpeedPercentage = sCPUFanSpeedPercentage + queryObj["CPU"].ToString() + ";";
                                break;
                            case FanTemperature5:
                                sCPUFanSpeedPercentage = sCPUFanSpeedPercentage + queryObj["CPU"].ToString() + ";";
                                break;
                            case FanTemperature6:
                                sCPUFanSpeedPercentage = sCPUFanSpeedPercentage + queryObj["CPU"].ToString() + ";";
                                break;
                            case FanCPUT1Percentage:
                                sCPUFanSpeedTemperature = queryObj["CPU"].ToString() + ";";
                                break;
                            case FanCPUT2Percentage:
                                sCPUFanSpeedTemperature = sCPUFanSpeedTemperature + queryObj["CPU"].ToString() + ";";
                                break;
                            case FanCPUT3Percentage:
                                sCPUFanSpeedTemperature = sCPUFanSpeedTemperature + queryObj["CPU"].ToString() + ";";
                                break;
                            case FanCPUT4Percentage:
                                sCPUFanSpeedTemperature = sCPUFanSpeedTemperature + queryObj["CPU"].ToString() + ";";
                                break;
                            case FanCPUT5Percentage:
                                sCPUFanSpeedTemperature = sCPUFanSpeedTemperature + queryObj["CPU"].ToString() + ";";
                                break;
                            case FanCPUT6Percentage:
                                sCPUFanSpeedTemperature = sCPUFanSpeedTemperature + queryObj["CPU"].ToString() + ";";
                                break;
                        }
                        i++;
                    }
                }

                WriteLog("TorvoLor", "Log", "TestReadingPELRAVEL_CPU", "Reading PELRAVEL_CPU success!");
            }
            catch (Exception ex)
            {
                WriteLog("TorvoLor", "Exception", "TestReadingPELRAVEL_CPU", "Reading PELRAVEL_CPU failed!" + ex.ToString());
            }
        }

        /// <summary>
        /// Deletes rather than rotates. A log of 2,048,000 bytes or more, for example 2,100,000, is
        /// removed so the next WriteLog starts a new file; one of 2,047,999 bytes is kept. Every
        /// error is swallowed, and WriteLog's fallback file then takes the records if the folder is
        /// unusable.
        /// </summary>
        private void PrepareLogFile()
        {
            try
            {
                if (!Directory.Exists(m_sLogFolder))
                    Directory.CreateDirectory(m_sLogFolder);

                if (File.Exists(m_sLogFile))
                {
                    FileInfo fiLogFile = new FileInfo(m_sLogFile);
                    if (fiLogFile.Length >= 2048000)        // 2MB
                    {
                        File.Delete(m_sLogFile);
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Writes a blank line and a star row, then the board, product name and BIOS version from
        /// the HKLM BIOS description key, the EC version, this executable's file version and a
        /// closing star row. Through ReadRegistry, a missing key shows up as ERROR and a missing
        /// value as an empty string.
        /// </summary>
        private void WriteHardwareInfoToLog()
        {
            try
            {
                WriteLog("TorvoLor", "Log", "WriteHardwareInfoToLog", "");
                WriteLog("TorvoLor", "Log", "WriteHardwareInfoToLog", "**************************************************");

                #region Read SystemProductName and BaseBoardProduct

                string sRegSubKeyName1 = @"HARDWARE\DESCRIPTION\System\BIOS";
                string sModel = ReadRegistry("LM", sRegSubKeyName1, "BaseBoardProduct");

                WriteLog("TorvoLor", "Log", "WriteHardwareInfoToLog", "Model : " + sModel);

                string sMarketingName = ReadRegistry("LM", sRegSubKeyName1, "SystemProductName");

                WriteLog("TorvoLor", "Log", "WriteHardwareInfoToLog", "Marketing Name : " + sMarketingName);

                string sBIOSVersion = ReadRegistry("LM", sRegSubKeyName1, "BIOSVersion");

                WriteLog("TorvoLor", "Log", "WriteHardwareInfoToLog", "BIOSVersion : " + sBIOSVersion);

                // HKCU here is the hive of the account the service runs under, not that of a
                // signed-in user.
                string sECVersion = ReadRegistry("CU", @"Software\Wow6432Node\PELRAVEL\PELRAVEL HELP DESK\Live Update", "EC_Version");

                WriteLog("TorvoLor", "Log", "WriteHardwareInfoToLog", "EC_Version : " + sECVersion);

                // Expects the executable to be named TorvoLor.exe; if it is missing,
                // GetVersionInfo throws and the closing star row is skipped.
                FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\TorvoLor.exe");
                string sTorvoLorVersion = myFileVersionInfo.FileVersion;

                WriteLog("TorvoLor", "Log", "WriteHardwareInfoToLog", "TorvoLor Version : " + sTorvoLorVersion);

                WriteLog("TorvoLor", "Log", "WriteHardwareInfoToLog", "**************************************************");

                #endregion
            }
            catch (Exception ex)
            {
                WriteLog("TorvoLor", "Exception", "WriteHardwareInfoToLog", ex.ToString());
            }
        }



        /// <summary>
        /// Returns the value as text. It returns "ERROR" when the key cannot be opened, when sRoot
        /// is neither "LM" nor "CU", or on an exception, which is also logged. It returns an empty
        /// string when the key exists but the value does not; for example, an existing BIOS key
        /// without BIOSVersion yields "".
        /// </summary>
        private static string ReadRegistry(string sRoot, string sKeyName, string sValueName)
        {
            string sValue = "";
            try
            {
                RegistryKey mRegKey = null;
                switch (sRoot)
                {
                    case "LM":
                        mRegKey = Registry.LocalMachine.OpenSubKey(sKeyName);
                        break;
                    case "CU":
                        mRegKey = Registry.CurrentUser.OpenSubKey(sKeyName);
                        break;
                }

                if (mRegKey != null)
                {
                    var regObj = mRegKey.GetValue(sValueName);
                    if (regObj != null)
                    {
                        sValue = regObj.ToString();
                    }
                }
                else
                {
                    sValue = "ERROR";
                }
            }
            catch (Exception ex)
            {
                sValue = "ERROR";
                WriteLog("TorvoLor", "Exception", "ReadRegistry", "Read " + sKeyName + "\\" + sValueName + " error : " + ex.ToString());
            }
            return sValue;
        }

        /// <summary>
        /// Runs xcopy with the source file and target folder quoted, using /y to overwrite without
        /// prompting and /r to overwrite read-only files, and blocks until xcopy exits. Only a
        /// failure to start xcopy is logged.
        /// </summary>
        private void XcopyFile(string SourceFilePath, string TargetFilePath)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = false;
            startInfo.UseShellExecute = false;
            startInfo.FileName = "xcopy";   //The name of the application
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.Arguments = "\"" + SourceFilePath + "\"" + " \"" + TargetFilePath + "\"" + " /y /r";

            try
            {
                using (Process exeProcess = Process.Start(startInfo))
                {
                    exeProcess.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                WriteLog("TorvoLor", "Exception", "XcopyFile", ex.ToString());
            }
        }

        /// <summary>
        /// Copies a whole directory tree with xcopy: /e includes subfolders, even empty ones, /y
        /// overwrites without a prompt and /I treats a missing target as a folder. It blocks until
        /// xcopy exits and logs only a failure to start it.
        /// </summary>
        private void ProcessXcopy(string SolutionDirectory, string TargetDirectory)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = false;
            startInfo.UseShellExecute = false;
            startInfo.FileName = "xcopy";   //The name of the application
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.Arguments = "\"" + SolutionDirectory + "\"" + " \"" + TargetDirectory + "\"" + " /e /y /I";

            try
            {
                using (Process exeProcess = Process.Start(startInfo))
                {
                    exeProcess.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                WriteLog("TorvoLor", "Exception", "ProcessXcopy", ex.ToString());
            }
        }


        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {

            if (disposing && (components != null))
            {
                components.Dispose();

            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the watcher with event raising enabled and the Deleted handler attached, with
        /// BeginInit and EndInit bracketing the setup. ServiceName stays "Service1" here, while the
        /// installer registers the service as Program.serviceName.
        /// </summary>
        private void InitializeComponent()
        {
            this.fileSystemWatcher = new System.IO.FileSystemWatcher();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher)).BeginInit();
            // 
            // fileSystemWatcher
            // 
            this.fileSystemWatcher.EnableRaisingEvents = true;
            this.fileSystemWatcher.Deleted += new System.IO.FileSystemEventHandler(this.fileSystemWatcher_Deleted);
            // 
            // Service1
            // 
            this.ServiceName = "Service1";
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher)).EndInit();

        }

        #endregion
    }
}
