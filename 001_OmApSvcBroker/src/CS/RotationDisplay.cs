using System;
using System.Runtime.InteropServices;

namespace OmApSvcBroker.CS
{
    /// <summary>
    /// Reads and sets the orientation of a display, numbered as EnumDisplayDevices numbers them.
    /// </summary>
    public static class RotationDisplay
    {
        /// <summary>
        /// The values match the native DMDO constants, so dmDisplayOrientation is cast straight to
        /// and from this enum.
        /// </summary>
        public enum RotationDisplay_Mode
        {
            DMDO_DEFAULT = 0,
            DMDO_90 = 1,
            DMDO_180 = 2,
            DMDO_270 = 3
        }

        /// <summary>
        /// EnumDisplayDevices fills this and reads cb to know its size. Field order and sizes must
        /// match the ANSI native layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct DISPLAY_DEVICE
        {
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        /// <summary>
        /// This follows the display layout of the ANSI native DEVMODE. dmSize is taken from
        /// Marshal.SizeOf, so adding, removing or reordering a field changes what the API reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public int dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        private static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        private static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        private static extern int ChangeDisplaySettingsEx(string lpszDeviceName, ref DEVMODE lpDevMode, IntPtr hwnd, uint dwflags, IntPtr lParam);

        /// <summary>
        /// Asks EnumDisplaySettings for the mode in use now rather than a mode by index.
        /// </summary>
        private const int ENUM_CURRENT_SETTINGS = -1;
        private const int DM_DISPLAYORIENTATION = 0x80;
        private const int DM_PELSWIDTH = 0x80000;
        private const int DM_PELSHEIGHT = 0x100000;

        /// <summary>
        /// Reads the current mode of display number display. deviceName is null when there is no
        /// display at that index.
        /// </summary>
        private static DEVMODE CurrentMode(int display, out string deviceName)
        {
            DISPLAY_DEVICE device = new DISPLAY_DEVICE();
            // cb must hold the struct size before the call.
            device.cb = Marshal.SizeOf(device);
            // With a null name, EnumDisplaySettings below reads the display the calling thread
            // runs on.
            deviceName = EnumDisplayDevices(null, (uint)display, ref device, 0) ? device.DeviceName : null;
            DEVMODE mode = new DEVMODE();
            // dmDriverExtra stays 0, so no driver-private bytes are expected after the struct.
            mode.dmSize = (short)Marshal.SizeOf(mode);
            EnumDisplaySettings(deviceName, ENUM_CURRENT_SETTINGS, ref mode);
            return mode;
        }

        public static RotationDisplay_Mode GetNowDisplayMode(int display)
        {
            string deviceName;
            return (RotationDisplay_Mode)CurrentMode(display, out deviceName).dmDisplayOrientation;
        }

        /// <summary>
        /// Width and height are swapped when the new orientation turns the display by 90 or 270
        /// degrees from the current one.
        /// </summary>
        public static void RotationDisplayMode(int display, RotationDisplay_Mode orientation)
        {
            string deviceName;
            DEVMODE mode = CurrentMode(display, out deviceName);
            // Odd sum means a quarter turn. From default (0) to 90 (1): 1 % 2 = 1, and 1920x1080
            // becomes 1080x1920. From 90 (1) to 270 (3): 4 % 2 = 0, and the size is kept.
            if ((mode.dmDisplayOrientation + (int)orientation) % 2 == 1)
            {
                int width = mode.dmPelsWidth;
                mode.dmPelsWidth = mode.dmPelsHeight;
                mode.dmPelsHeight = width;
            }
            mode.dmDisplayOrientation = (int)orientation;
            // Only the fields named here are applied. The other fields read above are passed back
            // unchanged.
            mode.dmFields = DM_DISPLAYORIENTATION | DM_PELSWIDTH | DM_PELSHEIGHT;
            // Flags 0 change the mode dynamically, without saving it to the registry.
            ChangeDisplaySettingsEx(deviceName, ref mode, IntPtr.Zero, 0, IntPtr.Zero);
        }
    }
}
