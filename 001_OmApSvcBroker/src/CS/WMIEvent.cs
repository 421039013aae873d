using System;
using System.Runtime.InteropServices;
using IXTERIO;

namespace OmApSvcBroker.CS
{
    /// <summary>
    /// The firmware hotkey codes, the OSD pictures, and the controller bits the broker mirrors. On
    /// the old EC the bits are read and written through the service's pipe as WMI rows; on the new
    /// EC through WmiAcpiLib2 as EC bytes.
    /// </summary>
    public class WMIEvent
    {
        public enum ControlType
        {
            VolumeMute = 0,
            Microphone = 1,
            BlueTooth = 2,
            WLAN = 3,
            SCM_Install = 4,
            WinFn = 5
        }

        /// <summary>
        /// The low byte of PELRAVEL_Event.PELRAVELEvt.
        /// </summary>
        public enum WMIEventCode
        {
            Bluetooth = 0x01,
            MonitorOff_New = 0x02,
            Wifi = 0x03,
            MicrophoneMute = 0x04,
            Webcam = 0x05,
            ScreenRotate = 0x06,
            ShiftingSpeed = 0x07,
            DeviceKey = 0x08,
            UserDefine = 0x09,
            ECO = 0x0A,
            FnLock = 0x0B,
            PD_on = 0x0C,
            MediaPlayer = 0x0D,
            OnlineBrocasting = 0x0E,
            Webcam_lock = 0x0F,
            TabletMode_off = 0x10,
            TabletMode_recover = 0x11
        }

        public enum Type_OSD
        {
            OSD_Bluetooth_on,
            OSD_Bluetooth_off,
            OSD_Wlan_on,
            OSD_Wlan_off,
            OSD_Webcam_on,
            OSD_Webcam_off,
            OSD_Webcam_lock,
            OSD_Microphone_on,
            OSD_Microphone_off,
            OSD_fnlock_on,
            OSD_fnlock_off,
            OSD_PD_on,
            OSD_Touchpad_on,
            OSD_Touchpad_off
        }

        private struct Target
        {
            public readonly string WmiClass;
            public readonly int Row;
            public readonly byte EcAddress;
            public readonly int Bit;

            public Target(string wmiClass, int row, byte ecAddress, int bit)
            {
                WmiClass = wmiClass;
                Row = row;
                EcAddress = ecAddress;
                Bit = bit;
            }
        }

        /// <summary>
        /// Where each ControlType lives, in ControlType order: the WMI class and row (old EC), the
        /// EC address (new EC), and the bit, which is the same on both.
        /// </summary>
        private static readonly Target[] Targets =
        {
            new Target("PELRAVEL_Device", 1, 0xD8, 0),
            new Target("PELRAVEL_Device", 1, 0xD8, 1),
            new Target("PELRAVEL_Device", 0, 0xD8, 4),
            new Target("PELRAVEL_Device", 0, 0xD8, 3),
            new Target("PELRAVEL_Software", 0, 0xD9, 0),
            new Target("PELRAVEL_Device", 2, 0xE8, 4)
        };

        private static readonly object Sync = new object();

        /// <summary>
        /// The new-EC library while MainWindow runs on the new EC, otherwise null. Kept behind a
        /// delegate so that this class loads without the WPF window.
        /// </summary>
        internal static Func<WmiAcpiLib2> NewEC = () => MainWindow.bool_SupportNewEC ? MainWindow._wmiAcpiLib : null;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CallNamedPipe(string lpNamedPipeName, IntPtr lpInBuffer, uint nInBufferSize, IntPtr lpOutBuffer, uint nOutBufferSize, out uint lpBytesRead, uint nTimeOut);

        /// <summary>
        /// Sets (on) or clears the control's bit in the controller, keeping the other bits. Nothing
        /// is written when the current value cannot be read. value is not used.
        /// </summary>
        public static void SetWMIValue(ControlType type, bool on, int value)
        {
            Target target = Targets[(int)type];
            lock (Sync)
            {
                WmiAcpiLib2 lib = NewEC();
                if (lib != null)
                {
                    WmiAcpiLib2.InvokeResults result = lib.InvokeWmiMethod(WmiAcpiLib2.Methods.Get_Data, target.EcAddress, new byte[1]);
                    if (result.InvokeMethodResult && result.Flag == 1)
                    {
                        lib.InvokeWmiMethod(WmiAcpiLib2.Methods.PlatformEcInfoWrite, target.EcAddress, new byte[] { result.Data[0].SetBit(target.Bit, on) });
                    }
                }
                else
                {
                    int current;
                    if (Request("Q:" + target.WmiClass + ":" + Property(target.WmiClass) + ":" + target.Row, out current))
                    {
                        int mask = 1 << target.Bit;
                        Request("S:" + target.WmiClass + ":" + Property(target.WmiClass) + ":" + target.Row + ":" + (on ? current | mask : current & ~mask), out current);
                    }
                }
            }
        }

        /// <summary>
        /// The value of row index of the root\WMI class, or 0 when it cannot be read.
        /// </summary>
        public static int LoadWMIValue(string WMIClass, int index)
        {
            int value;
            return Request("Q:" + WMIClass + ":" + Property(WMIClass) + ":" + index, out value) ? value : 0;
        }

        private static string Property(string wmiClass)
        {
            return wmiClass.Substring(wmiClass.IndexOf('_') + 1);
        }

        private static bool Request(string request, out int value)
        {
            request = "root\\WMI:" + request;
            value = 0;
            IntPtr inBuf = Marshal.StringToHGlobalAnsi(request);
            IntPtr outBuf = Marshal.AllocHGlobal(360);
            try
            {
                uint bytesRead;
                return CallNamedPipe("\\\\.\\pipe\\simple", inBuf, (uint)(request.Length + 1), outBuf, 360, out bytesRead, 0)
                    && int.TryParse(Marshal.PtrToStringAnsi(outBuf), out value);
            }
            finally
            {
                Marshal.FreeHGlobal(inBuf);
                Marshal.FreeHGlobal(outBuf);
            }
        }
    }
}
