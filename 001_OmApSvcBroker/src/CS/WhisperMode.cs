/*
 * Wraps the whisper-mode functions of the native GInf2.dll. The constructor first tears down any
 * earlier native session and watcher, then registers the native callback, waits one second and
 * reads a WM2Data status. When that status reports platform support, it mirrors WM2splenable into
 * the GeneralSetting registry value WhisperModeEnable as "1" or "0" and starts a WMI watcher on
 * the WhisperMode registry value. Each watcher event reads IsWhisperMode, whose getter queries the
 * status again and rewrites the registry only when the flag changed. The watcher field is static,
 * so it is shared by all instances.
 */
using Microsoft.Win32;
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;

namespace OmApSvcBroker.CS
{
    internal class WhisperMode
    {
        /// <summary>
        /// The sequential layout with Pack = 1 fixes the field order and offsets that
        /// GetWhisperModeStatus fills in. A bool field in a struct marshals by default as a 4-byte
        /// BOOL.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct WM2Data
        {
            public bool WM2splenable;
            public UInt32 WM2splLimit;
            public UInt32 WM2MiniFPS;
            public bool WM2jppEnable;
            public UInt32 WM2jppLimit;
            public bool splEnablePlatform;
        }
        WM2Data wm2DataInfo;
        static ManagementEventWatcher watcherSilverMode;
        bool isWhisperMode = false;
        bool WhisperModeEnable = false;

        [DllImport("GInf2.dll")]
        private static extern bool Unload2();

        [DllImport("GInf2.dll")]
        private static extern bool SetWhisperModeStatus(bool onoff, int mode, int fps);

        [DllImport("GInf2.dll")]
        private static extern bool RegistrWhisperModeCallback(bool status);

        [DllImport("GInf2.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool GetWhisperModeStatus([MarshalAs(UnmanagedType.Struct)]ref WM2Data wm2Info);

        /// <summary>
        /// The getter refreshes wm2DataInfo and the registry mirror as a side effect. The value it
        /// returns is the field set through the setter, not WM2splenable.
        /// </summary>
        public bool IsWhisperMode
        {
            get
            {
                GetWhisperModeStatus(ref wm2DataInfo);
                // The registry is written only on a change. For example, a native enabled flag of
                // true while the cache holds false writes "1" and caches true.
                if (wm2DataInfo.WM2splenable != WhisperModeEnable)
                {
                    WhisperModeEnable = wm2DataInfo.WM2splenable;

                if (WhisperModeEnable)
                {
                        Registry.SetValue(MainWindow.str__GeneralSetting_registry, "WhisperModeEnable", "1", RegistryValueKind.String);
                }
                else
                {
                        Registry.SetValue(MainWindow.str__GeneralSetting_registry, "WhisperModeEnable", "0", RegistryValueKind.String);
                }
                }
                return isWhisperMode;
            }
            set
            {
                isWhisperMode = value;
            }

        }


        public WhisperMode()
        {
            try
            {
                // Release runs first so an earlier watcher and native registration are stopped
                // before new ones are created.
                Release();
                RegisterCallback();
            }
            catch(Exception ex)
            {
                Cfunction.Log("[Error] WhisperMode Exception: " + ex.Message.ToString());
            }
        }

        private void RegisterCallback()
        {
            RegistrWhisperModeCallback(true);
            // The predicate is always false, so SpinUntil just waits out its full 1000 ms timeout
            // before the first status read.
            SpinWait.SpinUntil(() => false, 1000);
            GetWhisperModeStatus(ref wm2DataInfo);

            // When the platform flag is false, neither the registry value nor the watcher is set
            // up, and watcherSilverMode stays null.
            if (wm2DataInfo.splEnablePlatform)
            {
                GetWhisperModeStatus(ref wm2DataInfo);
                WhisperModeEnable = wm2DataInfo.WM2splenable;

                if (WhisperModeEnable)
                {
                    Registry.SetValue(MainWindow.str__GeneralSetting_registry, "WhisperModeEnable", "1", RegistryValueKind.String);
                }
                else
                {
                    Registry.SetValue(MainWindow.str__GeneralSetting_registry, "WhisperModeEnable", "0", RegistryValueKind.String);
                }

            // Listens in HKEY_LOCAL_MACHINE under the Wow6432Node path built from
            // MainWindow.str_Series. It fires on any change to the value named WhisperMode.
            WqlEventQuery query = new WqlEventQuery(@"SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE'AND KeyPath = 'SOFTWARE\\Wow6432Node\\PELRAVEL\\" + MainWindow.str_Series + @"\\Component\\Base Module\\GeneralSetting' AND ValueName='WhisperMode'");
            watcherSilverMode = new ManagementEventWatcher(query);
            watcherSilverMode.EventArrived += new EventArrivedEventHandler(WatcherWhisperMode_EventArrived);
            watcherSilverMode.Start();

            }
        }

        private void WatcherWhisperMode_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // Read only for the getter's side effects; the local is discarded. The handler runs on
            // a WMI event thread.
            bool isWhispermode = IsWhisperMode; 
        }

        /// <summary>
        /// Also stops the watcher of the previous instance, which would otherwise call into the
        /// unloaded library.
        /// </summary>
        public void Release()
        {
            try
            {
                if (watcherSilverMode != null)
                {
                    watcherSilverMode.Stop();
                    watcherSilverMode.Dispose();
                    watcherSilverMode = null;
                }
                RegistrWhisperModeCallback(false);
                Unload2();
            }
            catch { }
        }
    }
}
