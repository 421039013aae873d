using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;

namespace OmApSvcBroker.CS
{
    /// <summary>
    /// Helpers shared by the broker. Every member is static and may be called from the UI thread,
    /// timer threads, WMI callbacks and workers.
    /// </summary>
    public static class Cfunction
    {
        private const string PelravelKey = @"SOFTWARE\WOW6432Node\PELRAVEL\";
        private const string PackagesKey = @"Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppModel\Repository\Packages";
        private const string TabletModeKey = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\ImmersiveShell";
        private const string TaskName = "OmApSvcBroker";
        private static readonly object LogLock = new object();
        private static object tabletModeBefore = null;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessageTimeout(IntPtr hWnd, int Msg, IntPtr wParam, string lParam, int fuFlags, int uTimeout, out IntPtr lpdwResult);

        /// <summary>
        /// The series whose "Component\Base Module" key exists, in the order the broker compares
        /// them. Returns "" when none is installed; it never throws, because it runs in a static
        /// initializer.
        /// </summary>
        public static string CheckUWPSeriesFromRegistry()
        {
            foreach (string series in new[] { "PELRAVEL Center", "Feature Manager", "One Dragon Center" })
            {
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(PelravelKey + series + @"\Component\Base Module"))
                    {
                        if (key != null) return series;
                    }
                }
                catch { }
            }
            return "";
        }

        /// <summary>
        /// The package family name (name_publisherId) of the first installed companion app of the
        /// maker's store publisher, or "" when none is installed. It never throws.
        /// </summary>
        public static string CheckUWPExists()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(PackagesKey))
                {
                    // A package full name is name_version_architecture_resourceId_publisherId.
                    string fullName = key == null ? null : key.GetSubKeyNames().FirstOrDefault(n => n.StartsWith("9426SYVANOINTERNATION.", StringComparison.OrdinalIgnoreCase));
                    if (fullName != null)
                    {
                        string[] parts = fullName.Split('_');
                        return parts[0] + "_" + parts[parts.Length - 1];
                    }
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Appends a time-stamped line to OmApSvcBroker.log beside the broker. It never throws.
        /// </summary>
        public static void Log(string message)
        {
            lock (LogLock)
            {
                try
                {
                    File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OmApSvcBroker.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + message + Environment.NewLine);
                }
                catch { }
            }
        }

        /// <summary>
        /// Registers the logon task that starts this broker, or points it at this executable again
        /// when it was registered from another path.
        /// </summary>
        public static void CheckUpdateForTaskScheduler()
        {
            try
            {
                string exe = Process.GetCurrentProcess().MainModule.FileName;
                if (!RunSchtasks("/Query /TN \"" + TaskName + "\" /XML").Contains(exe))
                {
                    Log("Update task scheduler: " + RunSchtasks("/Create /F /TN \"" + TaskName + "\" /SC ONLOGON /RL HIGHEST /IT /TR \"\\\"" + exe + "\\\"\""));
                }
            }
            catch (Exception ex)
            {
                Log("[Error] Task scheduler: " + ex.Message);
            }
        }

        private static string RunSchtasks(string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo("schtasks.exe", arguments) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true }))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Starts the SSD reminder that ships beside the broker, when it is there.
        /// </summary>
        public static void LaunchRemindSSD()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RemindSSD.exe");
            try
            {
                if (File.Exists(exe))
                {
                    Log("Launch Remind SSD.");
                    Process.Start(exe);
                }
            }
            catch { }
        }

        /// <summary>
        /// Deletes the AI-battery log that is kept beside the broker.
        /// </summary>
        public static void DeleteAIBatteryLog()
        {
            try
            {
                File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AIBattery.log"));
            }
            catch { }
        }

        public static bool IsConnectedToInternet()
        {
            return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// The product serial number from the BIOS, or "" when it cannot be read.
        /// </summary>
        public static string GetProductSN()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BIOS"))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        return Convert.ToString(mo["SerialNumber"]).Trim();
                    }
                }
            }
            catch (Exception ex)
            {
                Log("[Error] Get SN: " + ex.Message);
            }
            return "";
        }

        /// <summary>
        /// Adds WS_EX_TRANSPARENT and WS_EX_TOOLWINDOW, so the window lets input through and stays
        /// out of Alt+Tab.
        /// </summary>
        public static void SetWindowExTransparent(IntPtr hwnd)
        {
            SetWindowLong(hwnd, -20, GetWindowLong(hwnd, -20) | 0x20 | 0x80);
        }

        /// <summary>
        /// Opens the companion app through its application user model id. Nothing happens when no
        /// app is installed.
        /// </summary>
        public static void LaunchDCv2(string nbRegistryKey, string packageFamilyName)
        {
            if (string.IsNullOrEmpty(packageFamilyName)) return;
            try
            {
                Process.Start("explorer.exe", @"shell:AppsFolder\" + packageFamilyName + "!App");
            }
            catch (Exception ex)
            {
                Log("[Error] Launch DC: " + ex.Message);
            }
        }

        /// <summary>
        /// Leaves tablet mode and remembers the mode it left, for TabletMode_recover.
        /// </summary>
        public static void TabletMode_off()
        {
            tabletModeBefore = Registry.GetValue(TabletModeKey, "TabletMode", 0);
            SetTabletMode(0);
        }

        public static void TabletMode_recover()
        {
            if (tabletModeBefore != null)
            {
                SetTabletMode(Convert.ToInt32(tabletModeBefore));
                tabletModeBefore = null;
            }
        }

        private static void SetTabletMode(int mode)
        {
            Log("Tablet mode: " + mode);
            Registry.SetValue(TabletModeKey, "TabletMode", mode, RegistryValueKind.DWord);
            IntPtr result;
            // WM_SETTINGCHANGE "UserInteractionMode" to every top-level window, skipping hung ones.
            SendMessageTimeout(new IntPtr(0xFFFF), 0x001A, IntPtr.Zero, "UserInteractionMode", 0x0002, 1000, out result);
        }

        /// <summary>
        /// Puts the dark or light OSD brushes into the window's resources, which its content uses
        /// as dynamic resources.
        /// </summary>
        public static void ChangeUI_Color(bool isDark, Window window)
        {
            window.Resources["OSD_Background"] = new SolidColorBrush(isDark ? Color.FromArgb(0xE6, 0x1E, 0x1E, 0x1E) : Color.FromArgb(0xE6, 0xF2, 0xF2, 0xF2));
            window.Resources["OSD_Foreground"] = isDark ? Brushes.White : Brushes.Black;
        }

        /// <summary>
        /// True when AI charging has been on at the HKLM key for more than two weeks. The first
        /// call for a key stores the time it was first seen in AIChargerEnabledTime.
        /// </summary>
        public static bool AIChargerEnableOver2Weeks(string hklmRelativeKeyPath)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(hklmRelativeKeyPath, true))
                {
                    if (key == null) return false;
                    object since = key.GetValue("AIChargerEnabledTime");
                    if (since == null)
                    {
                        key.SetValue("AIChargerEnabledTime", DateTime.Now.ToString("o"));
                        return false;
                    }
                    return DateTime.Now - DateTime.Parse(since.ToString(), null, System.Globalization.DateTimeStyles.RoundtripKind) > TimeSpan.FromDays(14);
                }
            }
            catch (Exception ex)
            {
                Log("[Error] AI charger: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Presses Ctrl+Win+F24, the Windows shortcut that toggles the precision touchpad. The
        /// keyboard hook lets injected Win keys through.
        /// </summary>
        public static void SwitchTouchpadStatus()
        {
            byte[] keys = { 0xA2, 0x5B, 0x87 };
            foreach (byte vk in keys) keybd_event(vk, 0, 0, UIntPtr.Zero);
            foreach (byte vk in keys.Reverse()) keybd_event(vk, 0, 2, UIntPtr.Zero);
        }
    }
}
