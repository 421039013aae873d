/*
 * A WPF window that links the embedded controller, reached through WMI, with Windows settings in
 * both directions. The constructor reads the theme and scenario count from the registry, then
 * starts a thread that watches for controller hotkey events, stores the firmware version, and sets
 * up registry watchers, audio endpoints and radio managers. Hotkey events arrive on WMI threads
 * and are passed to the UI thread, where WMIEventMath toggles radios, mute or rotation, or shows
 * an on-screen indicator. OS mute and radio changes go the other way, through
 * WMIEvent.SetWMIValue. Window messages handle a close request and re-run the setup after resume.
 */
using System;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Data;
using System.Windows.Interop;
using System.IO;

using Microsoft.Win32;
using System.Diagnostics;
using NamedPipeClientLib;
using API_Dynamic;
using System.Management;
using System.Windows.Automation;
using System.ComponentModel;

using OmApSvcBroker.CS;
using OmApSvcBroker.PopWindow;

using IXTERIO;

namespace OmApSvcBroker
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static initialisers run in textual order, so the series must be read before the registry
        /// paths below concatenate it; a null series would simply leave an empty segment in every
        /// path.
        /// </summary>
        public static string str_Series = Cfunction.CheckUWPSeriesFromRegistry();
        /// <summary>
        /// An empty or null ID turns off the keyboard hook and the WinKey, WinFn and QC3 handling,
        /// and leaves ChangeToSelectedLayout on its fallback branch.
        /// </summary>
        public static string str_UWP_ID = Cfunction.CheckUWPExists();
        /// <summary>
        /// The six series paths carry the HKEY_LOCAL_MACHINE prefix so Registry.GetValue and
        /// SetValue can take them whole; the watcher queries rebuild the same key paths without the
        /// hive, with backslashes doubled for WQL.
        /// </summary>
        public static string str__GeneralSetting_registry = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\PELRAVEL\" + str_Series + @"\Component\Base Module\GeneralSetting";
        public static string str__UserScenario_registry = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\PELRAVEL\" + str_Series + @"\Component\Base Module\User Scenario";
        public static string str__Scenario_registry = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\PELRAVEL\" + str_Series + @"\Component\Base Module\Scenario";
        public static string str__GameData_registry = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\PELRAVEL\" + str_Series + @"\Component\Base Module\GameData";
        public static string str__ComponentSDK_registry = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\PELRAVEL\" + str_Series + @"\Component\SDK";
        public static string str__NB_registry = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\PELRAVEL\" + str_Series + @"\NB";
        /// <summary>
        /// The three battery paths are fixed and do not follow the series; AIBattery_EventArrived
        /// prefers the Battery Optimizer key over this one, and the System Diagnosis key is handled
        /// on its own.
        /// </summary>
        private string str__NB_AIBattery_BC_registry = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\PELRAVEL\One Dragon Center\Component\Battery";
        /// <summary>
        /// Created during type initialisation and shared by the constructor's capability check, the
        /// firmware version read and the FnLock handler.
        /// </summary>
        public static WmiAcpiLib2 _wmiAcpiLib = new WmiAcpiLib2();
        /// <summary>
        /// Set once in the constructor, before the setup thread starts; it chooses between
        /// _wmiAcpiLib and the older WMI queries for the firmware version and the FnLock state.
        /// </summary>
        public static bool bool_SupportNewEC = false;
        private string str__NB_AIBattery_MCP_registry = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\PELRAVEL\One Dragon Center\Component\Battery Optimizer";
        private string str__NB_AIBattery_MC_registry = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\PELRAVEL\PELRAVEL Center\Component\System Diagnosis";

        /// <summary>
        /// Mirrors of the mute states last sent to the controller. Every assignment logs and pushes
        /// to the controller, even an unchanged value, so ChangeValueToEC compares first and only
        /// SetEndpointsMuteStatus assigns unconditionally.
        /// </summary>
        private static bool _Vol_mute = false;
        private static bool Vol_mute
        {
            get { return _Vol_mute; }
            set
            {
                _Vol_mute = value;
                Cfunction.Log("OS Vol mute: " + _Vol_mute.ToString());
                WMIEvent.SetWMIValue(WMIEvent.ControlType.VolumeMute, _Vol_mute, 0);
            }
        }

        private static bool _Mic_mute = false;
        private static bool Mic_mute
        {
            get { return _Mic_mute; }
            set
            {
                _Mic_mute = value;
                Cfunction.Log("OS Mic mute: " + _Mic_mute.ToString());
                WMIEvent.SetWMIValue(WMIEvent.ControlType.Microphone, _Mic_mute, 0);
            }
        }

        /// <summary>
        /// Same pattern for the radios: CheckRadioManagerStatus writes these only when the state
        /// changed, or always on its first-start run, and each write sends the state to the
        /// controller.
        /// </summary>
        private bool _BT_status = false;
        private bool BT_status
        {
            get { return _BT_status; }
            set
            {
                _BT_status = value;
                Cfunction.Log("BT: " + _BT_status.ToString());
                WMIEvent.SetWMIValue(WMIEvent.ControlType.BlueTooth, _BT_status, 0);
            }
        }

        private bool _Wifi_status = false;
        private bool Wifi_status
        {
            get { return _Wifi_status; }
            set
            {
                _Wifi_status = value;
                Cfunction.Log("Wi-fi: " + _Wifi_status.ToString());
                WMIEvent.SetWMIValue(WMIEvent.ControlType.WLAN, _Wifi_status, 0);
            }
        }

        /// <summary>
        /// Both stay null when COM creation fails in Initial_RadioManager; they are recreated on
        /// every run of that method, including after resume.
        /// </summary>
        private IMediaRadioManager WLanIMediaRadioManager;
        private IMediaRadioManager BluetoothIMediaRadioManager;
        /// <summary>
        /// Scratch state for the toggle cases in WMIEventMath; CheckRadioManagerStatus declares its
        /// own local with the same name.
        /// </summary>
        private DEVICE_RADIO_STATE radioState = 0;

        /// <summary>
        /// Both indicator windows are created with the main window and reused for every indicator
        /// shown.
        /// </summary>
        private Wnd_OSD OSD = new Wnd_OSD();
        private Wnd_OSD_Userscenario OSD_Userscenario = new Wnd_OSD_Userscenario();
        private System.Timers.Timer Timer_CheckRadioManagerStatus;
        /// <summary>
        /// Created only when a UWP ID was found; the WinKey watcher that uses it is registered
        /// under the same condition.
        /// </summary>
        private KeyboardHook m_ActHook = null;
        /// <summary>
        /// Kept across resumes: Initial_WMIEventWatcher builds it only while it is null, and
        /// Window_Closing stops it.
        /// </summary>
        private ManagementEventWatcher WMIEventWatcher;
        /// <summary>
        /// The render endpoint is built with true and the capture endpoint with false; either stays
        /// null if its constructor throws, and SetEndpointsMuteStatus and the microphone hotkey
        /// check for that.
        /// </summary>
        CAudioSettings eRender = null;
        CAudioSettings eCapture = null;

        /// <summary>
        /// Sum built once in Bw_RegistryKey_DoWork: 1 when a CPU preset exists, 2 for a GPU core
        /// preset, 3 for both; OverClock.setOC receives it as an int.
        /// </summary>
        OC_Status m_OC_Status = OC_Status.None;
        /// <summary>
        /// bw_RegistryKey also acts as a run-once guard: Initial_HookRegistryKey starts it only
        /// while it is null, so a resume does not add a second set of registry watchers.
        /// </summary>
        BackgroundWorker bw_Remind, bw_RegistryKey;
        /// <summary>
        /// WatcherScenarioMode_EventArrived shows the scenario indicator only for indexes below
        /// this count; ChangeToSelectedLayout replaces zero with a per-series default.
        /// </summary>
        int int_UserScenario_Count = 0;
        Wnd_OSD_GamingMode OSD_GamingMode;

        public MainWindow()
        {
            InitializeComponent();
            // The window handle does not exist yet, so the power notification and the message hook
            // are attached once SourceInitialized fires.
            SourceInitialized += MainWindow_SourceInitialized;

            Cfunction.Log("Initialize, UWP Series: " + str_Series);

            if (!string.IsNullOrEmpty(str_UWP_ID))
            {
                m_ActHook = new KeyboardHook();
                m_ActHook.Start();
            }

            // The new controller path needs both a WMI major version above 1 and the platform
            // flag; otherwise the older WMI queries are used.
            if (_wmiAcpiLib.WmiMajorVersion > 1 && _wmiAcpiLib.IsTigerLake)
            {
                bool_SupportNewEC = true;
            }
            Cfunction.Log("Support new EC: " + bool_SupportNewEC.ToString());

            // Layout runs first so the scenario count and theme are set before any watcher can
            // show an indicator. Initial_WMIEventWatcher returns at once because its work
            // continues on its own thread, so the constructor does not wait for WMI.
            ChangeToSelectedLayout();
            Initial_WMIEventWatcher(false);
            Cfunction.CheckUpdateForTaskScheduler();
            Cfunction.LaunchRemindSSD();
            Cfunction.DeleteAIBatteryLog();

            // The registration helper starts only when online, when its executable sits beside
            // this one and registerSuccess is absent. The BackgroundWorker keeps Process.Start off
            // the UI thread, and bw_Remind_DoWork ignores any failure to start.
            if (Cfunction.IsConnectedToInternet())
            {
                string str_process = System.Windows.Forms.Application.StartupPath + "\\RemindRegister.exe";
                if (File.Exists(str_process) && Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\PELRAVEL\One Dragon Center\NB", "registerSuccess", null) == null)
                {
                    Cfunction.Log("Launch Remind Register.");
                    bw_Remind = new BackgroundWorker();
                    bw_Remind.DoWork += bw_Remind_DoWork;
                    bw_Remind.RunWorkerAsync(str_process);
                }
                // The product serial is fetched only when the connectivity check passes.
                Cfunction.GetProductSN();
            }
        }

        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            var hwnd = new WindowInteropHelper(this).Handle;

            // Registering with this window's handle makes suspend and resume arrive as
            // power-broadcast messages in WndProc; the returned handle is kept in hSLEEPRESUME.
            hSLEEPRESUME = NativeMethods.RegisterSuspendResumeNotification(hwnd, Constants.DEVICE_NOTIFY_WINDOW_HANDLE);
            Cfunction.SetWindowExTransparent(hwnd);

            // The hook sees each message before WPF handles it; WndProc never sets handled, so
            // default processing still runs.
            HwndSource.FromHwnd(hwnd).AddHook(new HwndSourceHook(WndProc));
        }

        IntPtr hSLEEPRESUME;
        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // A private message asks the window to close; Window_Closing then stops the hook, the
            // radio timer and the event watcher.
            if (msg == Constants.__WM_SENDER_CloseWindow__)
            {
                Cfunction.Log("Ap close from WndProc.");
                this.Close();
            }
            else if (msg == Constants.__WM_POWERBROADCAST__)
            {
                // On resume the whole WMI setup runs again with Is_resume true. Its run-once parts
                // are skipped: the event watcher, the registry watchers, the audio endpoints and
                // the timer. The firmware version, the install flag, both mute states, both radio
                // states and the WinFn state are pushed again. The battery check runs here on the
                // UI thread, apart from that worker.
                if (wParam.ToInt32() == Constants.PBT_APMRESUMESUSPEND)
                {
                    Cfunction.Log("Resume from S3 or S4.");
                    Initial_WMIEventWatcher(true);
                    AIBattery_EventArrived();
                }
                else if (wParam.ToInt32() == Constants.PBT_APMSUSPEND)
                {
                    Cfunction.Log("OS Suspending.");
                    // Before sleep the QC function is switched on only when QC3 is supported,
                    // QC_S0 is 1 and QC_S3 is 0; each null check guards the ToString after it, so
                    // a missing value skips the call.
                    if (WinAndFnChange.isSupport_QC3 && Registry.GetValue(str__GeneralSetting_registry, "QC_S0", null) != null && Registry.GetValue(str__GeneralSetting_registry, "QC_S0", null).ToString().Equals("1") && Registry.GetValue(str__GeneralSetting_registry, "QC_S3", null) != null && Registry.GetValue(str__GeneralSetting_registry, "QC_S3", null).ToString().Equals("0"))
                    {
                        WinAndFnChange.Set_QC_Function(true);
                    }
                }
            }
            // Returning zero with handled left false means the hook consumes nothing.
            return IntPtr.Zero;
        }

        void bw_Remind_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // e.Argument is the executable path given to RunWorkerAsync; any exception from
                // starting it, such as a missing file, is discarded.
                Process.Start(e.Argument.ToString());
            }
            catch { }
        }

        /// <summary>
        /// Only the hook, the radio timer and the PELRAVEL_Event watcher are stopped. The registry
        /// watchers are left to end with the process.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Each of these is null when its setup never ran, so every stop is guarded.
            if (m_ActHook != null) m_ActHook.Stop();
            if (Timer_CheckRadioManagerStatus != null) Timer_CheckRadioManagerStatus.Stop();
            if (WMIEventWatcher != null) WMIEventWatcher.Stop();
        }

        private void Initial_WMIEventWatcher(bool Is_resume)
        {
            // A new thread keeps the WMI connection, the firmware query and the registry reads off
            // the UI thread. The steps run strictly in order on it, and as a foreground thread it
            // keeps the process alive until it finishes.
            new Thread(() =>
            {
                try
                {
                    // Only the first run connects; on resume the existing watcher is kept. If
                    // Connect throws or the scope reports it is not connected, no hotkey events
                    // are received, but the remaining steps still run.
                    if (WMIEventWatcher == null)
                    {
                        Cfunction.Log("{Init_WMI}Initialize WMIEventWatcher");
                        WqlEventQuery wqlEventQuery = new WqlEventQuery("SELECT * FROM PELRAVEL_Event");
                        ManagementScope managementScope = new ManagementScope(@"\\.\root\WMI");
                        managementScope.Connect();
                        if (managementScope.IsConnected)
                        {
                            WMIEventWatcher = new ManagementEventWatcher(managementScope, wqlEventQuery);
                            WMIEventWatcher.EventArrived += WMIEventWatcher_EventArrived;
                            WMIEventWatcher.Start();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Cfunction.Log($"[Error] Can not found PELRAVEL Service. {ex.Message.ToString()}");
                }

                // The version value is written on every run, as an empty string when neither path
                // produced any characters.
                string EC_version = "";
                if (bool_SupportNewEC)
                {
                    EC_version = _wmiAcpiLib.EcFwVersionAndDate;
                }
                else
                {
                    try
                    {
                        using (ManagementObjectSearcher q_SCM_Software = new ManagementObjectSearcher("root\\WMI", "SELECT * FROM PELRAVEL_Software"))
                        {
                            int i = 0;
                            foreach (ManagementObject mo in q_SCM_Software.Get())
                            {
                                // Only entries 6 through 33 of the PELRAVEL_Software result are used,
                                // one character each, giving at most 28 characters. If the query
                                // fails, an empty string is written.
                                if (i >= 6 && i <= 33)
                                {
                                    EC_version = EC_version + Convert.ToChar(mo["Software"]).ToString();
                                }
                                i++;
                            }
                        }
                    }
                    catch { }
                }
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Wow6432Node\PELRAVEL\PELRAVEL HELP DESK\Live Update", "EC_Version", EC_version);

                // Pauses of 30 ms separate the successive steps that talk to the controller or to
                // WMI.
                Thread.Sleep(30);
                Cfunction.Log("{Init_WMI}Set EC SCM Install.");
                // The install flag is sent to the controller on every start and every resume.
                WMIEvent.SetWMIValue(WMIEvent.ControlType.SCM_Install, true, 0);

                Thread.Sleep(30);
                Cfunction.Log("{Init_WMI}Hook Registry Key.");
                // Starts the registry watchers only on the first run; see bw_RegistryKey.
                Initial_HookRegistryKey();

                Thread.Sleep(30);
                Cfunction.Log("{Init_WMI}Init Endpoints device.");
                // The endpoints are created once, but their mute states are pushed to the
                // controller on every run.
                Initial_EndpointsDevice();

                Thread.Sleep(30);
                Cfunction.Log("{Init_WMI}Init Radio Manager.");
                // Recreates the radio managers and pushes both radio states on every run.
                Initial_RadioManager();

                Cfunction.Log("{Init_WMI}Init Whisper.");
                // A new WhisperMode is constructed on each run and not kept; whatever it does
                // happens in its constructor.
                new WhisperMode();

                if (Is_resume)
                {
                    Cfunction.Log("{Init_WMI}System resume, Set WinFn key status.");
                    // Only after resume is WinFn re-sent from here; on first start
                    // Bw_RegistryKey_DoWork applies it when it hooks the value.
                    WatcherWinFn_EventArrived();
                }
            }).Start();
        }

        /// <summary>
        /// This is raised by the PELRAVEL_Event watcher on a WMI thread. BeginInvoke keeps that thread
        /// from blocking while an indicator is shown.
        /// </summary>
        private void WMIEventWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            ManagementBaseObject mbo = e.NewEvent;
            // The whole event value, code byte plus status byte, is parsed on the WMI thread and
            // passed unchanged to the UI-thread handler.
            int int_WMIEvent = int.Parse(mbo["PELRAVELEvt"].ToString());
            Dispatcher.BeginInvoke(new Action(() =>
            {
                WMIEventMath(int_WMIEvent);
            }));
        }

        /// <summary>
        /// 比對 Wmi 內容，執行相對應的功能
        /// </summary>
        /// <param name="int_WMIEvent">從 WMI 取到的內容</param>
        private void WMIEventMath(int int_WMIEvent)
        {
            // Only the low byte selects the case; the next byte carries extra status, read here
            // only by the webcam case. Codes not listed do nothing.
            switch ((WMIEvent.WMIEventCode)(int_WMIEvent & 0xFF))
            {
                case WMIEvent.WMIEventCode.Bluetooth:
                    {
                        // Toggle: the current state decides the opposite one; the indicator shows
                        // the new state, the radio is set, and the controller is told. Any state
                        // other than ON counts as off. BT_status is left as it was and is brought
                        // in line by the next timer check.
                        RadioManager.GetBTRadioStatus(BluetoothIMediaRadioManager, out radioState);
                        if (radioState == DEVICE_RADIO_STATE.DRS_RADIO_ON)
                        {
                            ShowOSD(WMIEvent.Type_OSD.OSD_Bluetooth_off);
                            RadioManager.SetBTRadioStatus(BluetoothIMediaRadioManager, DEVICE_RADIO_STATE.DRS_SW_RADIO_OFF);
                            WMIEvent.SetWMIValue(WMIEvent.ControlType.BlueTooth, false, 0);
                        }
                        else
                        {
                            ShowOSD(WMIEvent.Type_OSD.OSD_Bluetooth_on);
                            RadioManager.SetBTRadioStatus(BluetoothIMediaRadioManager, DEVICE_RADIO_STATE.DRS_RADIO_ON);
                            WMIEvent.SetWMIValue(WMIEvent.ControlType.BlueTooth, true, 0);
                        }
                    }
                    break;
                case WMIEvent.WMIEventCode.MonitorOff_New:
                    {
                        // The message is sent synchronously to this window's own handle with fixed
                        // arguments, and the call returns once it has been processed.
                        WindowInteropHelper helper = new WindowInteropHelper(Window.GetWindow(this));
                        NativeMethods.SendMessage(helper.Handle, 0x0112, new IntPtr(61808), new IntPtr(2));
                    }
                    break;
                case WMIEvent.WMIEventCode.Webcam:
                    {
                        // The second byte carries the status, and a set bit value 2 in it means
                        // on. For example, status byte 0x02 gives (2 & 2) == 2 and the on
                        // indicator, while status byte 0x01 gives 0 and the off indicator.
                        if ((((int_WMIEvent & 0xFF00) >> 8) & 2) == 2)
                        {
                            ShowOSD(WMIEvent.Type_OSD.OSD_Webcam_on);
                        }
                        else
                        {
                            ShowOSD(WMIEvent.Type_OSD.OSD_Webcam_off);
                        }
                    }
                    break;
                case WMIEvent.WMIEventCode.Wifi:
                    {
                        // Same toggle as Bluetooth, for WLAN; Wifi_status is updated by the next
                        // timer check.
                        RadioManager.GetWlanRadioStatus(WLanIMediaRadioManager, out radioState);
                        if (radioState == DEVICE_RADIO_STATE.DRS_RADIO_ON)
                        {
                            ShowOSD(WMIEvent.Type_OSD.OSD_Wlan_off);
                            RadioManager.SetWlanRadioStatus(WLanIMediaRadioManager, DEVICE_RADIO_STATE.DRS_SW_RADIO_OFF);
                            WMIEvent.SetWMIValue(WMIEvent.ControlType.WLAN, false, 0);
                        }
                        else
                        {
                            ShowOSD(WMIEvent.Type_OSD.OSD_Wlan_on);
                            RadioManager.SetWlanRadioStatus(WLanIMediaRadioManager, DEVICE_RADIO_STATE.DRS_RADIO_ON);
                            WMIEvent.SetWMIValue(WMIEvent.ControlType.WLAN, true, 0);
                        }
                    }
                    break;
                case WMIEvent.WMIEventCode.MicrophoneMute:
                    {
                        // Flips the OS microphone mute and shows the new state; nothing happens
                        // when the capture endpoint could not be created.
                        if (eCapture != null)
                        {
                            if (eCapture.Mute)
                            {
                                eCapture.Mute = false;
                                ShowOSD(WMIEvent.Type_OSD.OSD_Microphone_on);
                            }
                            else
                            {
                                eCapture.Mute = true;
                                ShowOSD(WMIEvent.Type_OSD.OSD_Microphone_off);
                            }
                        }
                    }
                    break;
                case WMIEvent.WMIEventCode.ScreenRotate:
                    {
                        // Only display 0 is used. The orientation flips between the default and
                        // 180 degrees, and any other current orientation goes back to the default.
                        RotationDisplay.RotationDisplay_Mode i_RotationDisplay_Mode = (RotationDisplay.GetNowDisplayMode(0) == RotationDisplay.RotationDisplay_Mode.DMDO_DEFAULT) ? RotationDisplay.RotationDisplay_Mode.DMDO_180 : RotationDisplay.RotationDisplay_Mode.DMDO_DEFAULT;
                        RotationDisplay.RotationDisplayMode(0, i_RotationDisplay_Mode);
                    }
                    break;
                case WMIEvent.WMIEventCode.ShiftingSpeed:
                case WMIEvent.WMIEventCode.DeviceKey:
                case WMIEvent.WMIEventCode.UserDefine:
                case WMIEvent.WMIEventCode.ECO:
                    // These four keys all hand off to Cfunction.LaunchDCv2 with the NB path and
                    // the UWP ID.
                    Cfunction.LaunchDCv2(str__NB_registry, str_UWP_ID);
                    break;
                case WMIEvent.WMIEventCode.FnLock:
                    {
                        // With the new controller path, the Fn-lock state is read back through
                        // _wmiAcpiLib after a 30 ms pause. No indicator is shown when the call
                        // fails or the flag is not 1; bit 1 of the first data byte selects the off
                        // indicator.
                        if (bool_SupportNewEC)
                        {
                            System.Threading.Thread.Sleep(30);
                            WmiAcpiLib2.InvokeResults result = _wmiAcpiLib.InvokeWmiMethod(WmiAcpiLib2.Methods.Get_Data, (byte)0xD9, new byte[] { 0 });
                            if (result.InvokeMethodResult && result.Flag == 1)
                            {
                                if (result.Data[0].GetBit(1))
                                {
                                    ShowOSD(WMIEvent.Type_OSD.OSD_fnlock_off);
                                }
                                else
                                {
                                    ShowOSD(WMIEvent.Type_OSD.OSD_fnlock_on);
                                }
                            }
                        }
                        else
                        {
                            // The older path reads item 2 of the device query and tests the value
                            // 8 in it; when it is set, the off indicator is shown.
                            if ((WMIEvent.LoadWMIValue("PELRAVEL_Device", 2) & 8) == 8)
                            {
                                ShowOSD(WMIEvent.Type_OSD.OSD_fnlock_off);
                            }
                            else
                            {
                                ShowOSD(WMIEvent.Type_OSD.OSD_fnlock_on);
                            }
                        }
                    }
                    break;
                case WMIEvent.WMIEventCode.PD_on:
                    ShowOSD(WMIEvent.Type_OSD.OSD_PD_on);
                    break;
                case WMIEvent.WMIEventCode.MediaPlayer:
                case WMIEvent.WMIEventCode.OnlineBrocasting:
                    {
                        // These keys start the media player only for the series named here; other
                        // series ignore them. UseShellExecute lets the bare file name resolve
                        // through the shell.
                        if (str_Series == "PELRAVEL Center")
                        {
                            Process process = new Process()
                            {
                                StartInfo = {
                                    FileName = "wmplayer.exe",
                                    UseShellExecute = true,
                                    RedirectStandardOutput = false
                                }
                            };
                            process.Start();
                        }
                    }
                    break;
                case WMIEvent.WMIEventCode.Webcam_lock:
                    {
                        ShowOSD(WMIEvent.Type_OSD.OSD_Webcam_lock);
                    }
                    break;
                case WMIEvent.WMIEventCode.TabletMode_off:
                    // The tablet-mode codes are passed straight to Cfunction and show no
                    // indicator.
                    Cfunction.TabletMode_off();
                    break;
                case WMIEvent.WMIEventCode.TabletMode_recover:
                    Cfunction.TabletMode_recover();
                    break;
            }
        }

        private void Initial_RadioManager()
        {
            try
            {
                // A throwing constructor is only logged and leaves the previous manager in place,
                // which is null on the first run; Wi-Fi creation is tried independently.
                var manager = new BluetoothMediaRadioManager();
                if (manager != null)
                {
                    BluetoothIMediaRadioManager = (IMediaRadioManager)manager;
                }
            }
            catch (Exception e)
            { Cfunction.Log("[Error] Init BluetoothCoclass Exception: " + e.Message.ToString()); }
            try
            {
                var manager = new WLanMediaRadioManager();
                if (manager != null)
                {
                    WLanIMediaRadioManager = (IMediaRadioManager)manager;
                }
            }
            catch (Exception e)
            { Cfunction.Log("[Error] init WLanCoclass Exception: " + e.Message.ToString()); }

            // An immediate check with firstStart true pushes both radio states to the controller
            // even when they match the defaults. After that a 3 s timer, made once and kept
            // across resumes, pushes only changes.
            CheckRadioManagerStatus(true);
            if (Timer_CheckRadioManagerStatus == null)
            {
                Timer_CheckRadioManagerStatus = new System.Timers.Timer(3000);
                Timer_CheckRadioManagerStatus.Elapsed += Timer_CheckRadioManagerStatus_Elapsed;
                Timer_CheckRadioManagerStatus.Enabled = true;
            }
        }

        private void Timer_CheckRadioManagerStatus_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread every 3 s, not on the UI thread, and pushes only
            // changes.
            CheckRadioManagerStatus(false);
        }

        private void CheckRadioManagerStatus(bool firstStart)
        {
            try
            {
                DEVICE_RADIO_STATE radioState;
                RadioManager.GetWlanRadioStatus(WLanIMediaRadioManager, out radioState);
                // A state whose text form is "0" is skipped, so neither the mirror nor the
                // controller changes for it. Otherwise ON maps to true and every other state to
                // false; for example, a software-off state while Wifi_status is true sets it false
                // and sends false.
                if (!"0".Equals(radioState.ToString()))
                {
                    if (radioState == DEVICE_RADIO_STATE.DRS_RADIO_ON)
                    {
                        if (Wifi_status == false || firstStart)
                            Wifi_status = true;
                    }
                    else
                    {
                        if (Wifi_status == true || firstStart)
                            Wifi_status = false;
                    }
                }

                // One try covers both radios, so an exception while reading Wi-Fi skips the
                // Bluetooth check for that round.
                Thread.Sleep(30);

                // The local is reset before the Bluetooth read so no Wi-Fi value carries over.
                radioState = DEVICE_RADIO_STATE.DRS_RADIO_ON;
                RadioManager.GetBTRadioStatus(BluetoothIMediaRadioManager, out radioState);
                if (!"0".Equals(radioState.ToString()))
                {
                    if (radioState == DEVICE_RADIO_STATE.DRS_RADIO_ON)
                    {
                        if (BT_status == false || firstStart)
                            BT_status = true;
                    }
                    else
                    {
                        if (BT_status == true || firstStart)
                            BT_status = false;
                    }
                }
            }
            catch (Exception e)
            { Cfunction.Log("[Error] Init RadioManager Exception: " + e.Message.ToString()); }
        }

        private void Initial_HookRegistryKey()
        {
            if (bw_RegistryKey == null)
            {
                bw_RegistryKey = new BackgroundWorker();
                bw_RegistryKey.DoWork += Bw_RegistryKey_DoWork;
                bw_RegistryKey.RunWorkerAsync();
            }
        }

        private static string EscapeWql(string value)
        {
            // Escapes a value for a WQL string literal. Backslashes are doubled first and quotes
            // escaped after, so the backslash added for a quote is not doubled again; for example
            // a\b'c becomes a\\b\'c. Null is returned as null.
            return value == null ? value : value.Replace(@"\", @"\\").Replace("'", @"\'");
        }

        /// <summary>
        /// Runs once on a BackgroundWorker thread; Initial_WMIEventWatcher does not wait for it, so
        /// the setup thread goes on to the endpoints and radios meanwhile.
        /// </summary>
        private void Bw_RegistryKey_DoWork(object sender, DoWorkEventArgs e)
        {
            // Every watcher uses RegistryValueChangeEvent, filtered to one value under one
            // HKEY_LOCAL_MACHINE key. The fixed key paths are written with doubled backslashes for
            // WQL, and only the series is escaped at run time.
            string str__SELECT = "SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE'";
            if (!string.IsNullOrEmpty(str_UWP_ID))
            {
                // Each optional value is hooked only when it already exists. Where the handler is
                // also called right after Start, the current value is applied at once instead of
                // waiting for the first change.
                if (Registry.GetValue(str__GeneralSetting_registry, "WinKey", null) != null)
                {
                    Cfunction.Log("Hook WinKey registry.");
                    // Watchers are locals and are never stopped here; each runs until the process
                    // ends, and its handler runs on a WMI thread.
                    ManagementEventWatcher managementEventWatcher = new ManagementEventWatcher(new WqlEventQuery(str__SELECT + @"AND KeyPath = 'SOFTWARE\\Wow6432Node\\PELRAVEL\\" + EscapeWql(str_Series) + @"\\Component\\Base Module\\GeneralSetting' AND ValueName='WinKey'"));
                    managementEventWatcher.EventArrived += new EventArrivedEventHandler((o_sender, args) =>
                    {
                        WatcherWinKey_EventArrived();
                    });
                    managementEventWatcher.Start();
                    WatcherWinKey_EventArrived();
                }
            }

            // GameON_Status is not applied at start, so the indicator appears only when the value
            // later changes to 1.
            if (Registry.GetValue(str__GameData_registry, "GameON_Status", null) != null)
            {
                Cfunction.Log("Hook GameON_Status registry.");
                ManagementEventWatcher managementEventWatcher = new ManagementEventWatcher(new WqlEventQuery(str__SELECT + @"AND KeyPath = 'SOFTWARE\\Wow6432Node\\PELRAVEL\\" + EscapeWql(str_Series) + @"\\Component\\Base Module\\GameData' AND ValueName='GameON_Status'"));
                managementEventWatcher.EventArrived += new EventArrivedEventHandler((o_sender, args) =>
                {
                    WatcherGamingMode_EventArrived();
                });
                managementEventWatcher.Start();
            }

            if (!string.IsNullOrEmpty(str_UWP_ID))
            {
                Cfunction.Log("Set QC3 registry.");
                bool i_val;
                // The out value is stored as WinFn and the support flag as QC3, both as DWord 1 or
                // 0, before the WinFn hook is made.
                WinAndFnChange.IsSupport_WinAndFnKeyChange_Function(out i_val);
                Registry.SetValue(str__GeneralSetting_registry, "QC3", WinAndFnChange.isSupport_QC3 ? "1" : "0", RegistryValueKind.DWord);

                Cfunction.Log("Hook WinFn registry.");
                Registry.SetValue(str__GeneralSetting_registry, "WinFn", i_val ? "1" : "0", RegistryValueKind.DWord);
                ManagementEventWatcher managementEventWatcher = new ManagementEventWatcher(new WqlEventQuery(str__SELECT + @"AND KeyPath = 'SOFTWARE\\Wow6432Node\\PELRAVEL\\" + EscapeWql(str_Series) + @"\\Component\\Base Module\\GeneralSetting' AND ValueName='WinFn'"));
                managementEventWatcher.EventArrived += new EventArrivedEventHandler((o_sender, args) =>
                {
                    WatcherWinFn_EventArrived();
                });
                managementEventWatcher.Start();
                // Applying right away sends the controller the WinFn value just written from its
                // own report.
                WatcherWinFn_EventArrived();
            }

            // Additions on the enum: because this method runs once, the sum cannot grow past 3.
            // For example, only GPU_Core_Preset present gives 2.
            if (Registry.GetValue(str__Scenario_registry, "CPU_Preset", null) != null) { m_OC_Status += 1; }
            if (Registry.GetValue(str__Scenario_registry, "GPU_Core_Preset", null) != null) { m_OC_Status += 2; }

            // OC is hooked only when at least one preset exists and the OC value itself exists;
            // its current value is applied at once.
            if (m_OC_Status > OC_Status.None)
            {
                if (Registry.GetValue(str__Scenario_registry, "OC", null) != null)
                {
                    Cfunction.Log("Hook OC registry.");
                    ManagementEventWatcher managementEventWatcher = new ManagementEventWatcher(new WqlEventQuery(str__SELECT + @"AND KeyPath = 'SOFTWARE\\Wow6432Node\\PELRAVEL\\" + EscapeWql(str_Series) + @"\\Component\\Base Module\\Scenario' AND ValueName='OC'"));
                    managementEventWatcher.EventArrived += new EventArrivedEventHandler((o_sender, args) =>
                    {
                        WatcherOC_EventArrived();
                    });
                    managementEventWatcher.Start();
                    WatcherOC_EventArrived();
                }
            }

            // Touchpad commands written to this value are applied now and on each later change.
            if (Registry.GetValue(str__GeneralSetting_registry, "OverWolf", null) != null)
            {
                Cfunction.Log("Hook OverWolf registry.");
                ManagementEventWatcher managementEventWatcher = new ManagementEventWatcher(new WqlEventQuery(str__SELECT + @"AND KeyPath = 'SOFTWARE\\Wow6432Node\\PELRAVEL\\" + EscapeWql(str_Series) + @"\\Component\\Base Module\\GeneralSetting' AND ValueName='OverWolf'"));
                managementEventWatcher.EventArrived += new EventArrivedEventHandler((o_sender, args) =>
                {
                    WatcherWolf_EventArrived();
                });
                managementEventWatcher.Start();
                WatcherWolf_EventArrived();
            }

            //AIBattery
            WqlEventQuery wqlEventQuery = null;
            // Only one of the two battery keys is watched, with the Battery Optimizer key taking
            // precedence; AIBattery_EventArrived makes the same choice on each call.
            if (Registry.GetValue(this.str__NB_AIBattery_MCP_registry, "BatteryMode", null) != null)
            {
                Cfunction.Log("Hook PELRAVEL Center Pro BatteryMode registry.");
                wqlEventQuery = new WqlEventQuery(str__SELECT + @"AND KeyPath = 'SOFTWARE\\WOW6432Node\\PELRAVEL\\One Dragon Center\\Component\\Battery Optimizer' AND ValueName='BatteryMode'");
            }
            else if (Registry.GetValue(this.str__NB_AIBattery_BC_registry, "BatteryMode", null) != null)
            {
                Cfunction.Log("Hook Bussiness Center BatteryMode registry.");
                wqlEventQuery = new WqlEventQuery(str__SELECT + @"AND KeyPath = 'SOFTWARE\\WOW6432Node\\PELRAVEL\\One Dragon Center\\Component\\Battery' AND ValueName='BatteryMode'");
            }

            if (wqlEventQuery != null)
            {
                ManagementEventWatcher managementEventWatcher = new ManagementEventWatcher(wqlEventQuery);
                managementEventWatcher.EventArrived += new EventArrivedEventHandler((o_sender, args) =>
                {
                    AIBattery_EventArrived();
                });
                managementEventWatcher.Start();
                AIBattery_EventArrived();
            }

            // The System Diagnosis key is separate from the two above and has its own handler.
            if (Registry.GetValue(this.str__NB_AIBattery_MC_registry, "BatteryMode", null) != null)
            {
                Cfunction.Log("Hook PELRAVEL Center BatteryMode registry.");
                ManagementEventWatcher managementEventWatcher = new ManagementEventWatcher(new WqlEventQuery(str__SELECT + @"AND KeyPath = 'SOFTWARE\\WOW6432Node\\PELRAVEL\\PELRAVEL Center\\Component\\System Diagnosis' AND ValueName='BatteryMode'"));
                managementEventWatcher.EventArrived += new EventArrivedEventHandler((o_sender, args) =>
                {
                    MC_AIBattery_EventArrived();
                });
                managementEventWatcher.Start();
                MC_AIBattery_EventArrived();
            }

            // OSD is created as 1 when missing, so the check below passes and the scenario watcher
            // is always registered. The current value is not applied at start.
            if (Registry.GetValue(str__UserScenario_registry, "OSD", null) == null)
                Registry.SetValue(str__UserScenario_registry, "OSD", "1", RegistryValueKind.DWord);

            Cfunction.Log("Hook OSD registry.");
            if (Registry.GetValue(str__UserScenario_registry, "OSD", null) != null)
            {
                ManagementEventWatcher managementEventWatcher = new ManagementEventWatcher(new WqlEventQuery(str__SELECT + @"AND KeyPath = 'SOFTWARE\\Wow6432Node\\PELRAVEL\\" + EscapeWql(str_Series) + @"\\Component\\Base Module\\User Scenario' AND ValueName='OSD'"));
                managementEventWatcher.EventArrived += new EventArrivedEventHandler((o_sender, args) =>
                {
                    WatcherScenarioMode_EventArrived();
                });
                managementEventWatcher.Start();
            }

            if (str_Series == "PELRAVEL Center" && Registry.GetValue(str__NB_registry, "IsDark", null) != null)
            {
                Cfunction.Log("Hook IsDark registry.");
                ManagementEventWatcher managementEventWatcher = new ManagementEventWatcher(new WqlEventQuery(str__SELECT + @"AND KeyPath = 'SOFTWARE\\Wow6432Node\\PELRAVEL\\" + EscapeWql(str_Series) + @"\\NB' AND ValueName='IsDark'"));
                managementEventWatcher.EventArrived += new EventArrivedEventHandler((o_sender, args) =>
                {
                    WatcherIsDark_EventArrived();
                });
                managementEventWatcher.Start();
            }

            // RegistryValueChangeEvent cannot watch HKEY_CURRENT_USER, so the same key is watched
            // under HKEY_USERS with the process user's SID. The inline Replace doubles backslashes
            // for WQL, giving a key path of the form <sid>\\Software\\Microsoft\\...\\Status.
            if (Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\PrecisionTouchPad\Status", "Enabled", null) != null)
            {
                Cfunction.Log("Hook TouchPad enable status registry from HKEY_CURRENT_USER.");
                var sid = System.Security.Principal.WindowsIdentity.GetCurrent().User.Value;
                ManagementEventWatcher managementEventWatcher = new ManagementEventWatcher(new WqlEventQuery($"SELECT * FROM RegistryValueChangeEvent WHERE Hive='HKEY_USERS' AND KeyPath='{sid}\\\\{@"Software\Microsoft\Windows\CurrentVersion\PrecisionTouchPad\Status".Replace(@"\", @"\\")}' AND ValueName='Enabled'"));
                managementEventWatcher.EventArrived += new EventArrivedEventHandler((o_sender, args) =>
                {
                    WatcherTouchpad_EventArrived();
                });
                managementEventWatcher.Start();
            }

            // Two toasts for the series named here, about 30 ms apart; SpinUntil with a condition
            // that is never true just waits out its timeout.
            if (str_Series == "PELRAVEL Center")
            {
                Toast.ShowBackupToast(str_UWP_ID);
                System.Threading.SpinWait.SpinUntil(() => false, 30);
                Toast.ShowBSMIToast(str_UWP_ID);
            }
        }



        private void WatcherIsDark_EventArrived()
        {
            // Invoke blocks the WMI thread until the theme change has run on the UI thread.
            Dispatcher.Invoke(new Action(() =>
            {
                bool isDark = true;
                // A missing value defaults to True. Text that does not parse leaves isDark false,
                // because TryParse resets its out value.
                bool.TryParse(Registry.GetValue(str__NB_registry, "IsDark", "True").ToString(), out isDark);
                Cfunction.ChangeUI_Color(isDark, this);
                OSD_Userscenario.ChnageUI(isDark);
                OSD.ChnageUI(isDark);
            }));
        }

        private void AIBattery_EventArrived()
        {
            // Picks the same key as the watcher: Battery Optimizer first, then Battery. The flag
            // is set only when BatteryMode is 3 and AIChargerEnableOver2Weeks agrees. The hive
            // prefix is stripped first, so HKEY_LOCAL_MACHINE\SOFTWARE\... becomes SOFTWARE\....
            // This method only ever sets the flag to 1.
            string str_AIBattery_registry = "";
            if (Registry.GetValue(this.str__NB_AIBattery_MCP_registry, "BatteryMode", null) != null)
            {
                str_AIBattery_registry = this.str__NB_AIBattery_MCP_registry;
            }
            else if (Registry.GetValue(this.str__NB_AIBattery_BC_registry, "BatteryMode", null) != null)
            {
                str_AIBattery_registry = this.str__NB_AIBattery_BC_registry;
            }
            if (str_AIBattery_registry != "" && Registry.GetValue(str_AIBattery_registry, "BatteryMode", "0").ToString() == "3" && Cfunction.AIChargerEnableOver2Weeks(str_AIBattery_registry.Replace(@"HKEY_LOCAL_MACHINE\", "")))
            {
                Registry.SetValue(str__NB_registry, "AIChargerEnabledLongerThanThreshhold", "1");
            }
        }

        private void MC_AIBattery_EventArrived()
        {
            // Same rule applied to the System Diagnosis key, writing the same flag in the NB key.
            if (Registry.GetValue(this.str__NB_AIBattery_MC_registry, "BatteryMode", null) != null &&
                Registry.GetValue(this.str__NB_AIBattery_MC_registry, "BatteryMode", "0").ToString() == "3" && Cfunction.AIChargerEnableOver2Weeks(str__NB_AIBattery_MC_registry.Replace(@"HKEY_LOCAL_MACHINE\", "")))
            {
                Registry.SetValue(str__NB_registry, "AIChargerEnabledLongerThanThreshhold", "1");
            }
        }

        private void WatcherTouchpad_EventArrived()
        {
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    // A missing Enabled value counts as 0 and shows the off indicator.
                    if (Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\PrecisionTouchPad\Status", "Enabled", "0").ToString().Equals("0"))
                    {
                        ShowOSD(WMIEvent.Type_OSD.OSD_Touchpad_off);
                    }
                    else
                    {
                        ShowOSD(WMIEvent.Type_OSD.OSD_Touchpad_on);
                    }
                }));
            }
            catch { }
        }

        private void WatcherWolf_EventArrived()
        {
            // status is true when the touchpad is off, that is when Enabled is 0 or missing.
            bool status = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\PrecisionTouchPad\Status", "Enabled", "0").ToString().Equals("0");
            // 21 turns the touchpad off and 22 turns it on, switching only when needed; both then
            // reset the value to 0 as a QWord. That reset raises the watcher again, but 0 matches
            // no case, so the cycle ends. Any other value is left untouched.
            switch (Registry.GetValue(str__GeneralSetting_registry, "OverWolf", "").ToString())
            {
                case "21"://Disable touchpad
                    Cfunction.Log("Value 21, lock touchpad");
                    if (!status) // is enable
                        Cfunction.SwitchTouchpadStatus();
                    Registry.SetValue(str__GeneralSetting_registry, "OverWolf", "0", RegistryValueKind.QWord);
                    break;
                case "22"://Enable touchpad
                    Cfunction.Log("Value 22, unlock touchpad");
                    if (status) // is disable
                        Cfunction.SwitchTouchpadStatus();
                    Registry.SetValue(str__GeneralSetting_registry, "OverWolf", "0", RegistryValueKind.QWord);
                    break;
            }
        }

        private void WatcherScenarioMode_EventArrived()
        {
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    // The value is an index: with a count of 5, indexes 0 to 4 show the indicator
                    // and 5 is ignored. A non-numeric value throws inside Invoke and is discarded
                    // by the catch.
                    int ScenarioMode = Convert.ToInt32(Registry.GetValue(str__UserScenario_registry, "OSD", "0").ToString());
                    if (ScenarioMode < int_UserScenario_Count)
                    {
                        OSD_Userscenario.ShowOSD(ScenarioMode);
                        OSD_Userscenario.Show();
                    }
                }));
            }
            catch { }
        }

        private void WatcherWinKey_EventArrived()
        {
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    // The Windows key is enabled unless WinKey is 0, and a missing value counts as
                    // 0.
                    m_ActHook.IsEnabledWindowsKey = !Registry.GetValue(str__GeneralSetting_registry, "WinKey", "0").ToString().Equals("0");
                    Cfunction.Log("Set Win key enable: " + m_ActHook.IsEnabledWindowsKey.ToString());
                }));
            }
            catch { }
        }

        private void WatcherWinFn_EventArrived()
        {
            try
            {
                // WinFn 1 means true. The raw value goes into the controller memory flag, but the
                // value sent over WMI is inverted when bios_ChangeKey is false; for example, WinFn
                // 1 with bios_ChangeKey false sends false.
                bool bIsFunction = Registry.GetValue(str__GeneralSetting_registry, "WinFn", "0").ToString().Equals("1") ? true : false;
                WinAndFnChange.Set_EC_Mem_Flag_Of_WinAndFnKeyChange(bIsFunction);
                if (!WinAndFnChange.bios_ChangeKey)
                {
                    bIsFunction = !bIsFunction;
                }
                Cfunction.Log("WinFn switch: " + bIsFunction.ToString());
                WMIEvent.SetWMIValue(WMIEvent.ControlType.WinFn, bIsFunction, 0);
            }
            catch { }
        }

        private void WatcherGamingMode_EventArrived()
        {
            try
            {
                // Only a change to 1 shows the indicator; other values do nothing. The window
                // takes the current theme and defaults to dark when IsDark is missing.
                if (Registry.GetValue(str__GameData_registry, "GameON_Status", "0").ToString() == "1")
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (OSD_GamingMode == null)
                        {
                            bool isDark = true;
                            bool.TryParse(Registry.GetValue(str__NB_registry, "IsDark", "True").ToString(), out isDark);

                            OSD_GamingMode = new Wnd_OSD_GamingMode(isDark);
                            OSD_GamingMode.Show();
                            OSD_GamingMode = null;
                        }
                    }));
                }
            }
            catch { }
        }

        private void WatcherOC_EventArrived()
        {
            // 0, 21 and 22 return without writing; this also ends the cycle started by the reset
            // below.
            var mode = Registry.GetValue(str__Scenario_registry, "OC", "").ToString();
            if (mode == "0" || mode == "21" || mode == "22")
            {
                return;
            }

            // Values up to 5 apply the overclock preset using the user scenario Mode, not the OC
            // value; for example, OC 3 with Mode 2 calls setOC with m_OC_Status and "2". Larger
            // values skip the preset. Both then reset OC to 0, which raises the watcher once more
            // and returns above.
            if (int.Parse(mode) <= 5)
            {
                mode = Registry.GetValue(str__UserScenario_registry, "Mode", "").ToString();
                OverClock.setOC((int)m_OC_Status, mode);
            }
            Registry.SetValue(str__Scenario_registry, "OC", "0", RegistryValueKind.DWord);
        }

        private void Initial_EndpointsDevice()
        {
            // Each endpoint is created once; on resume only the mute push at the end runs again.
            if (eRender == null)
            {
                try
                {
                    eRender = new CAudioSettings(true);
                    eRender.OnVolumeNotification += ERender_OnVolumeNotification;
                    eRender.OnChangeVolumeNotification += ERender_OnChangeVolumeNotification;
                }
                catch (Exception e)
                { Cfunction.Log("[Error] Init Vol Exception: " + e.Message.ToString()); }
            }
            if (eCapture == null)
            {
                try
                {
                    eCapture = new CAudioSettings(false);
                    eCapture.OnVolumeNotification += ECapture_OnVolumeNotification;
                    eCapture.OnMicChangeVolumeNotification += ECapture_OnMicChangeVolumeNotification;
                }
                catch (Exception e)
                { Cfunction.Log("[Error] Init Mic Exception: " + e.Message.ToString()); }
            }

            SetEndpointsMuteStatus();
        }

        /// <summary>
        /// Forwards an OS mute change to the controller only when it differs from the mirror. For
        /// example, a render notification with Is_Mute true while Vol_mute is already true sends
        /// nothing.
        /// </summary>
        private void ChangeValueToEC(bool Is_Render, bool Is_Mute)
        {
            if (Is_Render)
            {
                if (Is_Mute == true)
                {
                    if (Vol_mute == false)
                        Vol_mute = true;
                }
                else
                {
                    if (Vol_mute == true)
                        Vol_mute = false;
                }
            }
            else
            {
                if (Is_Mute == true)
                {
                    if (Mic_mute == false)
                        Mic_mute = true;
                }
                else
                {
                    if (Mic_mute == true)
                        Mic_mute = false;
                }
            }
        }


        /// <summary>
        /// A device change carries no mute value, so the current state is read from the endpoint
        /// itself.
        /// </summary>
        private void ECapture_OnMicChangeVolumeNotification(string data)
        {
            Cfunction.Log("Microphone device I/O change.");

            ChangeValueToEC(false, eCapture.Mute);
        }

        /// <summary>
        /// Every volume notification passes its mute flag along, and ChangeValueToEC drops the ones
        /// that match the mirror.
        /// </summary>
        private void ECapture_OnVolumeNotification(AudioVolumeNotificationData data)
        {
            ChangeValueToEC(false, data.Muted);
        }

        private void ERender_OnChangeVolumeNotification(string data)
        {
            Cfunction.Log("Volume device I/O change.");
            ChangeValueToEC(true, eRender.Mute);
        }

        private void ERender_OnVolumeNotification(AudioVolumeNotificationData data)
        {
            ChangeValueToEC(true, data.Muted);
        }

        /// <summary>
        /// This pushes both mute states unconditionally, so the controller matches the OS at start
        /// and after resume. An endpoint that could not be created is skipped.
        /// </summary>
        private void SetEndpointsMuteStatus()
        {
            Cfunction.Log("SetEndpointsMuteStatus().");
            if (eRender != null) Vol_mute = eRender.Mute;
            if (eCapture != null) Mic_mute = eCapture.Mute;
        }

        private void ChangeToSelectedLayout()
        {
            // A stored count overrides the defaults below. A zero or missing count falls back to 5
            // or 4 by series or UWP ID, and stays 0 for an ID not listed.
            if (Registry.GetValue(str__NB_registry, "UserScenario_Count", null) != null)
            {
                int_UserScenario_Count = Convert.ToInt32(Registry.GetValue(str__NB_registry, "UserScenario_Count", "0").ToString());
            }

            // Light theme unless the stored IsDark parses as true or the UWP ID case below sets
            // dark.
            bool isDark = false;
            if (str_Series == "PELRAVEL Center")
            {
                if (Registry.GetValue(str__NB_registry, "IsDark", null) != null)
                {
                    bool.TryParse(Registry.GetValue(str__NB_registry, "IsDark", "false").ToString(), out isDark);
                }
                else
                {
                    Registry.SetValue(str__NB_registry, "IsDark", "True", RegistryValueKind.String);
                }

                if (int_UserScenario_Count == 0) int_UserScenario_Count = 5;
            }
            else if (str_Series == "Feature Manager")
            {
                if (int_UserScenario_Count == 0) int_UserScenario_Count = 4;
            }
            else
            {
                switch (str_UWP_ID)
                {
                    case @"9426SYVANOINTERNATION.DragonCenter_kzh8wxbdkxb8p":
                        isDark = true;
                        if (int_UserScenario_Count == 0) int_UserScenario_Count = 5;
                        break;
                    case @"9426SYVANOINTERNATION.CreatorCenter_kzh8wxbdkxb8p":
                    case @"9426SYVANOINTERNATION.BusinessCenter_kzh8wxbdkxb8p":
                        if (int_UserScenario_Count == 0) int_UserScenario_Count = 4;
                        break;
                }
            }
            // The theme goes to the main window and both indicator windows, and the count to the
            // scenario indicator, before any watcher can show them.
            Cfunction.ChangeUI_Color(isDark, this);
            OSD.ChnageUI(isDark);
            OSD_Userscenario.ChnageUI(isDark);
            OSD_Userscenario.SetUserScenario_Count(int_UserScenario_Count);
        }

        private void ShowOSD(WMIEvent.Type_OSD img_osd)
        {
            // Invoke runs the call directly when already on the UI thread, as from WMIEventMath,
            // and marshals and waits when called from a watcher thread. The same window is reused
            // for every indicator.
            Dispatcher.Invoke(new Action(() =>
            {
                OSD.ShowOSD(img_osd);
                OSD.Show();
            }));
        }
    }
}
