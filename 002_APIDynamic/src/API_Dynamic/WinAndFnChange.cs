/*
 * Reads and writes embedded-controller (EC) memory, mostly to set or clear bit 4 of the byte at
 * the Flag_Of_WinAndFnKeyChange address. Raw memory access goes through NativeNamedPipeClient with
 * short retry loops. Set_EC_Mem_Flag_Of_WinAndFnKeyChange instead uses the shared WmiAcpiLib2
 * instance when its WmiMajorVersion is 2 or more. When isNewWinFnKeyFunction is true, that method
 * first updates the first two bytes of the UEFI variable PelravelDCVarData and then writes the EC
 * byte. SetValueInEC and GetWMI_ValueInEC use the same text protocol over \\.\pipe\simple as the
 * SCM class, and the static fields steer which branches run.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using IXTERIO;
using NamedPipeClientLib;

namespace API_Dynamic
{
    class WinAndFnChange
    {
        /// <summary>
        /// EC address passed to the read and write helpers for the flag. Bit 4 of its lowest byte
        /// is the one read and changed below.
        /// </summary>
        private const uint Flag_Of_WinAndFnKeyChange = 0xFC0008BF;
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool CallNamedPipe(
        string lpNamedPipeName,
        IntPtr lpInBuffer,
        uint nInBufferSize,
        IntPtr lpOutBuffer,
        uint nOutBufferSize,
        out uint lpBytesRead,
        uint nTimeOut);

        /// <summary>
        /// Native UEFI variable helpers that take the variable name and vendor GUID as strings.
        /// </summary>
        [DllImport("UEFIVaribleDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetUEFIVariableEx(string name, string guid, byte[] box);

        [DllImport("UEFIVaribleDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetUEFIVariableEx(string name, string guid, byte[] box, Int32 len);

        #region SCM WMI Code

        /// <summary>
        /// Sends one set request and retries up to 10 more times, 500 ms apart. Whether any attempt
        /// succeeded is not reported to the caller, and every exception is swallowed.
        /// </summary>
        internal static void SetValueInEC(string Name, int index, int value)
        {
            try
            {
                uint bytesRead;

                // Request format is "root\WMI:S:PELRAVEL_<Name>:<Name>:<index>:<value>". For example,
                // Name "Device", index 0, value 3 gives "root\WMI:S:PELRAVEL_Device:Device:0:3".
                string WMIClass_MethodName_InstanceName_sample = "root\\WMI:S:PELRAVEL_" + Name + ":" + Name + ":" + index.ToString() + ":" + value.ToString();
                IntPtr inBuf = Marshal.StringToHGlobalAnsi(WMIClass_MethodName_InstanceName_sample);
                IntPtr outBuf = Marshal.AllocHGlobal(360);

                bool myResult = CallNamedPipe("\\\\.\\pipe\\simple", inBuf, (uint)(WMIClass_MethodName_InstanceName_sample.Length + 1), outBuf,
                                   360, out bytesRead, 0);

                int count = 0;
                while (myResult == false && count < 10)
                {
                    Thread.Sleep(500);
                    myResult = CallNamedPipe("\\\\.\\pipe\\simple", inBuf, (uint)(WMIClass_MethodName_InstanceName_sample.Length + 1), outBuf,
                               360, out bytesRead, 0);
                    count++;
                }

                Marshal.FreeHGlobal(inBuf);
                Marshal.FreeHGlobal(outBuf);
            }
            catch (Exception)
            {
            }
        }//SetValueInEC

        /// <summary>
        /// WMIClass is the whole request prefix, and index is appended with no separator, so for
        /// the query form used in SCM the prefix must end with ':'. Waits 500 ms first, then makes
        /// up to 7 attempts as SCM.LoadWMIValue does, parsing the reply with invariant culture.
        /// Every failure returns 0, the same as a stored 0.
        /// </summary>
        internal static int GetWMI_ValueInEC(string WMIClass, int index)
        {
            int result = 0;
            try
            {
                Thread.Sleep(500);
                uint bytesRead;
                bool myResult = false;

                string WMIClass_MethodName_InstanceName_sample = WMIClass + index.ToString();
                IntPtr inBuf = Marshal.StringToHGlobalAnsi(WMIClass_MethodName_InstanceName_sample);
                IntPtr outBuf = Marshal.AllocHGlobal(360);

                myResult = CallNamedPipe("\\\\.\\pipe\\simple", inBuf, (uint)(WMIClass_MethodName_InstanceName_sample.Length + 1), outBuf,
                                   360, out bytesRead, 0);
                int count = 0;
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
                    if (myResult = int.TryParse(strOutBuf,
                        System.Globalization.NumberStyles.Integer,
                        System.Globalization.CultureInfo.InvariantCulture,
                        out parsedValue))
                    {
                        result = parsedValue;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    Marshal.FreeHGlobal(inBuf);
                    Marshal.FreeHGlobal(outBuf);
                    return 0;
                }
                return result;
            }
            catch (System.Management.ManagementException)
            {
                return 0;
            }
        }
        #endregion SCM WMI Code

        /// <summary>
        /// Adds or subtracts 1 on the whole 32-bit value at 0xFC00082C and writes it back, and
        /// writes nothing if the read fails. For example, 3 becomes 4 when isChangeValue is true. 0
        /// minus 1 wraps to 0xFFFFFFFF, since uint arithmetic is unchecked by default.
        /// </summary>
        internal static void Set_QC_Function(bool isChangeValue)
        {
            bool isUpdateSuccess = false;
            uint _tmp = PELRAVEL_App_Service_ReadMemoryEC(0xFC00082C, out isUpdateSuccess);
            if (isUpdateSuccess == false)
            {
            }
            else
            {
                //389.201.12 , Revert back: Modify [Shift+F3/F4] KSC for QC switch 
                if (isChangeValue)
                {
                    _tmp += 1;
                }
                else
                {
                    _tmp -= 1;
                }
                PELRAVEL_App_Service_WriteMemory(0xFC00082C, _tmp);
            }
        }

        internal static bool Get_EC_Mem_Flag_Of_WinAndFnKeyChange()
        {
            // ReadMemory returns the 32-bit value as bytes in machine order (little-endian on
            // Windows), so BitArray index 4 is bit 4 (0x10) of the lowest byte. A read that throws
            // gives 0, and so false.
            BitArray myReadBA = new BitArray(PELRAVEL_App_Service_ReadMemory(Flag_Of_WinAndFnKeyChange));
            return myReadBA[4];
        }

        /// <summary>
        /// Recomputes bit 4 of the flag byte and writes the byte back. The old byte comes from
        /// WmiAcpiLib2 PlatformEcInfoPollingRead with argument 0x01 when WmiMajorVersion is 2 or
        /// more, and otherwise from ReadMemoryEC at Flag_Of_WinAndFnKeyChange.
        /// </summary>
        internal static void Set_EC_Mem_Flag_Of_WinAndFnKeyChange(bool isChangeLoacation = false)
        {
            // Nothing is written, neither the variable nor the byte, if the read fails.
            byte[] targetdata = new byte[1] { 0xFF };
            bool isReadSuccess = false;
            if (_wmiAcpiLib2.WmiMajorVersion >= 2)
            {
                WmiAcpiLib2.InvokeResults WMIResults = _wmiAcpiLib2.InvokeWmiMethod(WmiAcpiLib2.Methods.PlatformEcInfoPollingRead, 0x01, new byte[8]);
                // A read counts as successful only when InvokeMethodResult is true and Flag is
                // above 0, and only then is the first returned byte used.
                isReadSuccess = WMIResults.InvokeMethodResult && WMIResults.Flag > 0;
                if (isReadSuccess)
                {
                    targetdata = new byte[1] { WMIResults.Data[0] };
                }
            }
            else
            {
                targetdata = BitConverter.GetBytes(PELRAVEL_App_Service_ReadMemoryEC(Flag_Of_WinAndFnKeyChange, out isReadSuccess));
            }
            if (!isReadSuccess)
            {
                return;
            }

            // With the starting field values (isChangeKey and bios_ChangeKey false),
            // isChangeLoacation false sets bit 4 and stores 0x01 in dc_value[0], and true clears
            // bit 4 and stores 0x00. A true isChangeKey inverts both. A true bios_ChangeKey with
            // isChangeKey false flips the bit result, while dc_value[0] stays as in the default
            // case.
            if (isNewWinFnKeyFunction)
            {
                byte[] dc_value = new byte[4096];
                // dc_size is the length the firmware reports. It is passed back on write, so the
                // variable keeps its size. Only the first two bytes change. A variable that could
                // not be read is not written.
                Int32 dc_size = GetUEFIVariableEx("PelravelDCVarData", "{DD96BAAF-145E-4F56-B1CF-193256298E99}", dc_value);

                // Only the low byte is used. For 0x2F, OR 0x10 gives 0x3F, and AND 0xEF turns 0x3F
                // back into 0x2F.
                Int32 _data = targetdata[0];
                int final_value = 0;
                if (!isChangeLoacation)
                {
                    if (isChangeKey)
                    {
                        dc_value[0] = 0x00;
                        //Set [bit 4] into 0 to change back right control.
                        final_value = _data & 0xef;
                    }
                    else
                    {
                        dc_value[0] = 0x01;
                        if (bios_ChangeKey)
                        {
                            //Coming here means original value in first field will be 0x00.
                            //prevent second change location.
                            final_value = _data & 0xef;
                        }
                        else
                        {
                            final_value = _data | 0x10;
                        }
                    }
                    //Change the data has been set 
                    dc_value[1] = 0x01;
                    // The UEFI variable is written before the EC byte, so a later failed EC write
                    // leaves the variable already changed.
                    if (dc_size > 0)
                        SetUEFIVariableEx("PelravelDCVarData", "{DD96BAAF-145E-4F56-B1CF-193256298E99}", dc_value, dc_size);
                }
                else
                {
                    if (isChangeKey)
                    {
                        dc_value[0] = 0x01;
                        final_value = _data | 0x10;
                    }
                    else
                    {
                        dc_value[0] = 0x00;
                        if (bios_ChangeKey)
                        {
                            //Coming here means original value in first field will be 0x01.
                            //prevent second change location.
                            final_value = _data | 0x10;
                        }
                        else
                        {
                            final_value = _data & 0xef;
                        }
                    }
                    //Change the data has been set 
                    dc_value[1] = 0x01;
                    if (dc_size > 0)
                        SetUEFIVariableEx("PelravelDCVarData", "{DD96BAAF-145E-4F56-B1CF-193256298E99}", dc_value, dc_size);
                }

                // final_value comes from one byte with only bit 4 changed, so it fits in the low
                // byte taken here.
                targetdata[0] = BitConverter.GetBytes(final_value)[0];

                if (_wmiAcpiLib2.WmiMajorVersion >= 2)
                {
                    // The version 2 path writes the single byte to EC address 0xE8. A failure is
                    // only logged to the console, and the UEFI variable stays written.
                    WmiAcpiLib2.InvokeResults WMIResults = _wmiAcpiLib2.InvokeWmiMethod(WmiAcpiLib2.Methods.PlatformEcInfoWrite, 0xE8, new byte[1] { (byte)final_value });
                    if (WMIResults.InvokeMethodResult && WMIResults.Flag > 0)
                    {
                    }
                    else
                    {
                        Console.WriteLine($"Failed to write data {final_value} into EC address 0xE8. " + WMIResults.Message);
                    }
                }
                else
                {
                    // ToUInt32 needs at least 4 bytes. In this path targetdata comes from
                    // ReadMemoryEC, 4 bytes, so bytes 1 to 3 are written back as they were read.
                    PELRAVEL_App_Service_WriteMemory(Flag_Of_WinAndFnKeyChange, BitConverter.ToUInt32(targetdata, 0));
                }
            }
            else
            {
                // Without the new function, no UEFI variable is touched: isChangeLoacation false
                // sets bit 4 and true clears it.
                Int32 _data = targetdata[0];
                int final_value = 0;
                if (!isChangeLoacation)
                {
                    final_value = _data | 0x10;
                }
                else
                {
                    final_value = _data & 0xef;
                }

                targetdata[0] = BitConverter.GetBytes(final_value)[0];
                if (_wmiAcpiLib2.WmiMajorVersion >= 2)
                {
                    WmiAcpiLib2.InvokeResults WMIResults = _wmiAcpiLib2.InvokeWmiMethod(WmiAcpiLib2.Methods.PlatformEcInfoWrite, 0xE8, new byte[1] { (byte)final_value });
                    if (WMIResults.InvokeMethodResult && WMIResults.Flag > 0)
                    {
                    }
                    else
                    {
                        Console.WriteLine($"Failed to write data {final_value} into EC address 0xE8. " + WMIResults.Message);
                    }
                }
                else
                {
                    PELRAVEL_App_Service_WriteMemory(Flag_Of_WinAndFnKeyChange, BitConverter.ToUInt32(targetdata, 0));
                }
            }
        }

        /// <summary>
        /// One WmiAcpiLib2 instance, created with the type and shared by every call here. Its
        /// WmiMajorVersion picks the EC access path.
        /// </summary>
        private static WmiAcpiLib2 _wmiAcpiLib2 = new WmiAcpiLib2();
        /// <summary>
        /// Starting values that select branches in Set_EC_Mem_Flag_Of_WinAndFnKeyChange; see the
        /// example there.
        /// </summary>
        private static bool isChangeKey = false;
        private static bool isNewWinFnKeyFunction = true;
        private static bool bios_ChangeKey = false;
        internal static bool isSupport_QC3 = false;


        /// <summary>
        /// Returns the 32-bit value at ECRam and reports through success whether it was read. A
        /// failed first read is retried once after 1 second on a fresh connection, and success
        /// follows that second read. If the first attempt throws, it waits 2 seconds and reads once
        /// more without reconnecting. If that also throws, success is false and 0 is returned. On a
        /// failed read the returned value is whatever ReadMemory gave, so callers must check
        /// success.
        /// </summary>
        public static uint PELRAVEL_App_Service_ReadMemoryEC(ulong ECRam, out bool success)
        {
            #region New code
            success = true;
            /**
                       * Read ar0
                       */
            bool isReadSuccess = false;
            bool connection = NativeNamedPipeClient.ConnectNamedPipeServer(IntPtr.Zero);
            try
            {
                UInt32 readResult = NativeNamedPipeClient.ReadMemory(ECRam, out isReadSuccess);
                if (!isReadSuccess)
                {
                    //1st read might be failed. Retry.
                    success = false;
                    System.Threading.Thread.Sleep(1000);
                    connection = NativeNamedPipeClient.ConnectNamedPipeServer(IntPtr.Zero);
                    readResult = NativeNamedPipeClient.ReadMemory(ECRam, out isReadSuccess);
                    if (isReadSuccess)
                    {
                        success = true;
                    }
                }
                return readResult;
            }
            catch
            {
                try
                {
                    System.Threading.Thread.Sleep(2000);
                    UInt32 readResult = NativeNamedPipeClient.ReadMemory(ECRam, out isReadSuccess);
                    if (!isReadSuccess)
                    {
                        success = false;
                    }
                    return readResult;
                }
                catch { }
            }
            #endregion New code

            success = false;
            return 0;
        }

        public static byte[] PELRAVEL_App_Service_ReadMemory(ulong EcRamAddress)
        {
            UInt32 result;

            #region New code
            bool isReadSuccess = false;
            /**
             * Read ar0 at first
             */
            bool connection = NativeNamedPipeClient.ConnectNamedPipeServer(IntPtr.Zero);
            try
            {
                result = NativeNamedPipeClient.ReadMemory(EcRamAddress, out isReadSuccess);
                int iRetryCount = 0;
                // iRetryCount++ < 3 passes for counts 0, 1 and 2, so there are at most 3 retries 1
                // second apart, 4 reads in all. No success flag leaves this method, and a thrown
                // exception gives 0.
                while (!isReadSuccess && iRetryCount++ < 3)
                {
                    System.Threading.Thread.Sleep(1000);
                    result = NativeNamedPipeClient.ReadMemory(EcRamAddress, out isReadSuccess);
                }
            }
            catch
            {
                result = 0;
            }
            #endregion New code

            return BitConverter.GetBytes(result);
        }

        /// <summary>
        /// Writes value with the same 4-attempt, 1-second retry pattern as ReadMemory. The outcome
        /// isn't returned, and exceptions are swallowed.
        /// </summary>
        public static void PELRAVEL_App_Service_WriteMemory(ulong EcRamAddress, UInt32 value)
        {
            #region New code
            bool connection = NativeNamedPipeClient.ConnectNamedPipeServer(IntPtr.Zero);
            try
            {
                bool isWriteSuccess = NativeNamedPipeClient.WriteMemory(EcRamAddress, value);
                int iRetryCount = 0;
                while (!isWriteSuccess && iRetryCount++ < 3)
                {
                    System.Threading.Thread.Sleep(1000);
                    isWriteSuccess = NativeNamedPipeClient.WriteMemory(EcRamAddress, value);
                }
            }
            catch { }
            #endregion New code
        }
    }
}
