/*
 * Talks to a local service over the named pipe \\.\pipe\simple, sending one ANSI text request per
 * call and reading a text reply of at most 360 bytes. Query requests have the form
 * "root\WMI:Q:PELRAVEL_<Class>:<Class>:<index>" and the reply is parsed as an integer. Set
 * requests use "S" and append ":<value>". LoadDevicePowerState and LoadWMIValue read values, and
 * SetWMIValue reads a value through LoadWMIValue, changes some bits and writes it back. Each
 * request allocates unmanaged in and out buffers and frees them after the pipe call.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace API_Dynamic
{
    class SCM
    {
        /// <summary>
        /// The enum values are not used by the code in this file. SetWMIValue takes string
        /// names instead.
        /// </summary>
        public enum ControlType
        {
            TurboBattery = 0,
            TouchPad = 1,
            WebCam = 2,
            WLAN = 3,
            BlueTooth = 4,
            DeviceKey = 5,
            SCM_Install = 6,
            Graphics_switch = 7,
            S5_Wakeup_time = 8,
            Keyboard_Lock = 9,
            ECO_switch = 10,
            Set_Volume = 11
        };

        static IMediaRadioManager WLanIMediaRadioManager;
        static IMediaRadioManager BluetoothIMediaRadioManager;

        /// <summary>
        /// Win32 CallNamedPipe connects, writes the request, reads one reply and closes in a single
        /// call, and a timeout of 0 uses the pipe's default wait. Every caller passes the string
        /// length plus one, so the terminating null from StringToHGlobalAnsi is sent too.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CallNamedPipe(
        string lpNamedPipeName,
        IntPtr lpInBuffer,
        uint nInBufferSize,
        IntPtr lpOutBuffer,
        uint nOutBufferSize,
        out uint lpBytesRead,
        uint nTimeOut
        );

        /// <summary>
        /// Combines two Device entries into one int: entry 0 as the base and entry 2 shifted left
        /// by 8 and added. For example, replies "5" and "3" give 5 + (3 &lt;&lt; 8) = 773. Returns
        /// -1 when entry 0 can't be read or parsed, or on ManagementException. If only entry 2
        /// fails, entry 0's value is returned alone.
        /// </summary>
        internal static int LoadDevicePowerState()
        {
            int index = 0;
            int DevicePowerState = 0;
            try
            {
                uint bytesRead;
                int iRetryCount = 0;
                bool successResult = false;
                bool success = false;

                index = 0;
                string WMIClass_MethodName_InstanceName_sample = "root\\WMI:Q:PELRAVEL_Device:Device:" + index.ToString();
                IntPtr inBuf = Marshal.StringToHGlobalAnsi(WMIClass_MethodName_InstanceName_sample);
                IntPtr outBuf = Marshal.AllocHGlobal(360);
                iRetryCount = 0;
                // Up to 10 attempts, made back to back with no delay between them.
                while (!success && iRetryCount < 10)
                {
                    iRetryCount++;
                    success = CallNamedPipe("\\\\.\\pipe\\simple", inBuf, (uint)(WMIClass_MethodName_InstanceName_sample.Length + 1), outBuf,
                                       360, out bytesRead, 0);
                }
                // The reply is read only when a call succeeded; otherwise the buffer holds
                // uninitialized memory, and the null string fails TryParse.
                string strOutBuf = success ? Marshal.PtrToStringAnsi(outBuf) : null;
                Marshal.FreeHGlobal(inBuf);
                Marshal.FreeHGlobal(outBuf);

                int PowerState_DedicatedGPU;
                if (successResult = int.TryParse(strOutBuf,
                    out PowerState_DedicatedGPU))
                {
                    DevicePowerState = PowerState_DedicatedGPU;

                    index = 2;
                    WMIClass_MethodName_InstanceName_sample = "root\\WMI:Q:PELRAVEL_Device:Device:" + index.ToString();
                    inBuf = Marshal.StringToHGlobalAnsi(WMIClass_MethodName_InstanceName_sample);
                    outBuf = Marshal.AllocHGlobal(360);
                    iRetryCount = 0;
                    success = false;
                    while (!success && iRetryCount < 10)
                    {
                        iRetryCount++;
                        success = CallNamedPipe("\\\\.\\pipe\\simple", inBuf, (uint)(WMIClass_MethodName_InstanceName_sample.Length + 1), outBuf,
                                           360, out bytesRead, 0);
                    }
                    strOutBuf = success ? Marshal.PtrToStringAnsi(outBuf) : null;
                    Marshal.FreeHGlobal(inBuf);
                    Marshal.FreeHGlobal(outBuf);

                    int PowerState_WMI1;
                    if (successResult = int.TryParse(strOutBuf,
                        out PowerState_WMI1))
                    {
                        DevicePowerState += (PowerState_WMI1 << 8);
                    }
                }
                else
                {
                    return -1;
                }
            }
            catch (System.Management.ManagementException)
            {
                return -1;
            }
            return DevicePowerState;
        }

        /// <summary>
        /// Reads one integer entry of PELRAVEL_Device, PELRAVEL_System or PELRAVEL_Software.
        /// Returns -1 when the pipe never answers, when the reply isn't an integer (result keeps
        /// its initial -1), and on ManagementException.
        /// </summary>
        public static int LoadWMIValue(string WMIClass, int index)
        {
            int result = -1;
            try
            {
                uint bytesRead;
                bool successResult = false;
                string WMIClass_MethodName_InstanceName_sample = "";
                if (WMIClass == "PELRAVEL_Device")
                    WMIClass_MethodName_InstanceName_sample = "root\\WMI:Q:PELRAVEL_Device:Device:" + index.ToString();
                else if (WMIClass == "PELRAVEL_System")
                    WMIClass_MethodName_InstanceName_sample = "root\\WMI:Q:PELRAVEL_System:System:" + index.ToString();
                else if (WMIClass == "PELRAVEL_Software")
                    WMIClass_MethodName_InstanceName_sample = "root\\WMI:Q:PELRAVEL_Software:Software:" + index.ToString();
                IntPtr inBuf = Marshal.StringToHGlobalAnsi(WMIClass_MethodName_InstanceName_sample);
                IntPtr outBuf = Marshal.AllocHGlobal(360);

                bool myResult = CallNamedPipe("\\\\.\\pipe\\simple", inBuf, (uint)(WMIClass_MethodName_InstanceName_sample.Length + 1), outBuf,
                                   360, out bytesRead, 0);
                int count = 0;
                // One call plus up to 6 retries 500 ms apart, so at most 7 attempts and about 3
                // seconds of waiting.
                while (myResult == false && count < 6)
                {
                    Thread.Sleep(500);
                    myResult = CallNamedPipe("\\\\.\\pipe\\simple", inBuf, (uint)(WMIClass_MethodName_InstanceName_sample.Length + 1), outBuf,
                        360, out bytesRead, 0);
                    count++;
                }

                if (myResult == true)//success
                {
                    string strOutBuf = Marshal.PtrToStringAnsi(outBuf);
                    Marshal.FreeHGlobal(inBuf);
                    Marshal.FreeHGlobal(outBuf);

                    int parsedValue;
                    if (successResult = int.TryParse(strOutBuf,
                        out parsedValue))
                        result = parsedValue;
                }
                else
                {
                    Marshal.FreeHGlobal(inBuf);
                    Marshal.FreeHGlobal(outBuf);
                    return -1;
                }
            }
            catch (System.Management.ManagementException)
            {
            }
            return result;
        }

        /// <summary>
        /// Maps a control name to a class entry and a target value, then sends one set request with
        /// no retry. Names other than the three cases leave ObjectName empty, so nothing is sent. A
        /// failed read (-1) returns early, so nothing is sent then either.
        /// </summary>
        internal static void SetWMIValue(string CT, bool OnOff, int int_Volume = 0)
        {
            int targetValue = 0;
            int targetIndex = -1;
            string ObjectName = "";
            switch (CT)
            {
                case "Webcam":
                    targetIndex = 0;
                    ObjectName = "Device";
                    targetValue = LoadWMIValue("PELRAVEL_Device", targetIndex);
                    if (targetValue == -1)
                    {
                        return;
                    }

                    // Sets or clears bit 1. For example, 0x05 with OnOff true becomes 0x07, and
                    // 0x07 with OnOff false becomes 0x05. The 0xFD mask also clears any bits above
                    // bit 7.
                    targetValue = OnOff ? targetValue | 0x02 : targetValue & 0xFD;
                    break;

                case "Graphics_switch":
                    targetIndex = 4;
                    ObjectName = "System";
                    targetValue = LoadWMIValue("PELRAVEL_System", targetIndex);
                    if (targetValue == -1)
                    {
                        return;
                    }

                    // Forces the low two bits to 01 whatever OnOff is: 0x06 becomes 0x04, then
                    // 0x05.
                    targetValue &= 0xFC;
                    targetValue |= 0x01;
                    break;

                case "S5_Wakeup_time":
                    targetIndex = 2;
                    ObjectName = "System";
                    // Written without reading the current value first.
                    targetValue = 2;
                    break;

                default:
                    break;
            }//switch

            try
            {
                if (ObjectName != "")
                {
                    uint bytesRead;

                    // For Graphics_switch with a value of 5 this is
                    // "root\WMI:S:PELRAVEL_System:System:4:5".
                    string WMIClass_MethodName_InstanceName_sample = "root\\WMI:S:PELRAVEL_" + ObjectName + ":" + ObjectName + ":" + targetIndex.ToString() + ":" + targetValue.ToString();
                    IntPtr inBuf = Marshal.StringToHGlobalAnsi(WMIClass_MethodName_InstanceName_sample);
                    IntPtr outBuf = Marshal.AllocHGlobal(360);

                    CallNamedPipe("\\\\.\\pipe\\simple", inBuf, (uint)(WMIClass_MethodName_InstanceName_sample.Length + 1), outBuf,
                                       360, out bytesRead, 0);
                    Marshal.FreeHGlobal(inBuf);
                    Marshal.FreeHGlobal(outBuf);
                }
            }
            catch { }
        }
    }
}
