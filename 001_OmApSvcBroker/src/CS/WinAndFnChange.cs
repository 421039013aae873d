/*
 * Reads and changes a Win/Fn key swap setting kept in two places. One is a UEFI variable: byte 0
 * holds the swap flag, byte 1 is set to 1, and a nonzero byte 2 marks QC3 support. The other is
 * bit 4 of an EC memory word, read through the WMI ACPI Get_Data method on new-EC machines or
 * through a named-pipe ReadMemory/WriteMemory service. IsSupport_WinAndFnKeyChange_Function has to
 * run before Set_EC_Mem_Flag_Of_WinAndFnKeyChange, because it sets the static
 * isNewWinFnKeyFunction and bios_ChangeKey that pick Set's branch. Set_QC_Function decrements a
 * separate EC counter word.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using IXTERIO;
using NamedPipeClientLib;
using System.Threading;
using Microsoft.Win32;

namespace OmApSvcBroker.CS
{
    internal class WinAndFnChange
    {
        [DllImport("UEFIVaribleDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetUEFIVariableEx(String name, String guid, Byte[] box);

        [DllImport("UEFIVaribleDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetUEFIVariableEx(string name, string guid, Byte[] box, int len);

        /// <summary>
        /// EC memory address of the word whose bit 4 the getter reads and the setter masks with
        /// 0x10 or 0xEF.
        /// </summary>
        private const uint Flag_Of_WinAndFnKeyChange = 0xFC0008BF;
        private static bool isChangeKey = false;
        private static bool isNewWinFnKeyFunction = true;
        public static bool bios_ChangeKey = false;
        internal static bool isSupport_QC3 = false;

        /// <summary>
        /// The result is the UEFI byte 0 inverted: a nonzero byte gives false and 0 gives true.
        /// bios_ChangeKey is set when that result differs from the inverted EC bit. For example,
        /// byte 0 = 1 with EC bit 4 = 0 gives false against true, so bios_ChangeKey becomes true.
        /// It is never cleared here.
        /// </summary>
        internal static bool IsSupport_WinAndFnKeyChange_Function(out bool currentValue)
        {
            try
            {
                Byte[] data = new Byte[4096];
                int ByteSize = GetUEFIVariableEx("PelravelDCVarData", "{DD96BAAF-145E-4F56-B1CF-193256298E99}", data);
                // A length of 0 means the variable could not be read. The inverted EC bit is used
                // instead, and Set switches to its old-board branch.
                if (ByteSize == 0)
                {
                    currentValue = !Get_EC_Mem_Flag_Of_WinAndFnKeyChange();
                    isNewWinFnKeyFunction = false;
                    return currentValue;
                }

                if (data[0] != 0)
                {
                    currentValue = false;
                    if (currentValue != !Get_EC_Mem_Flag_Of_WinAndFnKeyChange())
                        bios_ChangeKey = true;
                }
                else
                {
                    currentValue = true;
                    if (currentValue != !Get_EC_Mem_Flag_Of_WinAndFnKeyChange())
                        bios_ChangeKey = true;
                }

                if (data[1] == 0)
                {
                    // The byte is written back using the length that was read, so the rest of the
                    // variable keeps its read contents.
                    data[1] = 1;
                    SetUEFIVariableEx("PelravelDCVarData", "{DD96BAAF-145E-4F56-B1CF-193256298E99}", data, ByteSize);
                }

                if (data[2] != 0)
                {
                    isSupport_QC3 = true;
                }


                if (isChangeKey)
                    currentValue = !currentValue;
            }
            catch
            {
                // Any exception, for example from loading the UEFI DLL, falls back to the EC bit
                // the same way as an empty read.
                currentValue = !Get_EC_Mem_Flag_Of_WinAndFnKeyChange();
                isNewWinFnKeyFunction = false;
                return currentValue;
            }
            return currentValue;
        }

        /// <summary>
        /// Returns bit 4 of the low EC byte. On new-EC machines this comes from the WMI result when
        /// the call succeeds with Flag 1. Otherwise, including when that WMI call fails, it falls
        /// back to the named-pipe read.
        /// </summary>
        internal static bool Get_EC_Mem_Flag_Of_WinAndFnKeyChange()
        {
            if (MainWindow.bool_SupportNewEC)
            {
                WmiAcpiLib2.InvokeResults result = MainWindow._wmiAcpiLib.InvokeWmiMethod(WmiAcpiLib2.Methods.Get_Data, 0xE8, new byte[1]);
                if (result.InvokeMethodResult && result.Flag == 1)
                {
                    return result.Data[0].GetBit(4);
                }
            }

            BitArray ecBits = new BitArray(PELRAVEL_App_Service_ReadMemory(Flag_Of_WinAndFnKeyChange));
            BitArray ecFnWinSwap = new BitArray(PELRAVEL_App_Service_ReadMemory(Flag_Of_WinAndFnKeyChange));
            // BitArray numbers bits from the lowest bit of byte 0, so index 4 is the 0x10 bit. A
            // failed pipe read yields 0, which reads as false.
            return ecFnWinSwap[4];
        }

        /// <summary>
        /// isChangeLoacation picks which branch runs. Only the lowest EC byte is changed: | 0x10
        /// sets bit 4 and &amp; 0xEF clears it. For example, 0x05 | 0x10 = 0x15 and 0x3F &amp; 0xEF
        /// = 0x2F.
        /// </summary>
        internal static void Set_EC_Mem_Flag_Of_WinAndFnKeyChange(bool isChangeLoacation = false)
        {
            bool isReadSuccess;
            Byte[] ecBits = BitConverter.GetBytes(PELRAVEL_App_Service_ReadMemoryEC(Flag_Of_WinAndFnKeyChange, out isReadSuccess));
            // Without the new EC the UEFI flag and the EC bit go together, so neither is written
            // when the EC word could not be read.
            if (!isReadSuccess && !MainWindow.bool_SupportNewEC)
            {
                return;
            }
            if (isNewWinFnKeyFunction)
            {
                Byte[] data = new Byte[4096];
                // ByteSize is reused as the write length. If the read returned 0, nothing is
                // written.
                int ByteSize = GetUEFIVariableEx("PelravelDCVarData", "{DD96BAAF-145E-4F56-B1CF-193256298E99}", data);
                // The upper three bytes of ecBits are written back unchanged with the new low
                // byte.
                var ecCurrectByte = ecBits[0];
                var newBiosData = 0;

                if (!isChangeLoacation)//win fn key
                {
                    if (isChangeKey)
                    {
                        data[0] = 0;//Variable flag
                        newBiosData = ecCurrectByte & 0xEF;
                    }
                    else
                    {
                        data[0] = 1;//Variable flag
                        if (bios_ChangeKey)
                            newBiosData = ecCurrectByte & 0xEF;
                        else
                            newBiosData = ecCurrectByte | 0x10;
                    }
                    data[1] = 1;
                    if (ByteSize > 0)
                        SetUEFIVariableEx("PelravelDCVarData", "{DD96BAAF-145E-4F56-B1CF-193256298E99}", data, ByteSize);
                }
                else//changeLocation
                {
                    if (isChangeKey)
                    {
                        data[0] = 1;//Variable flag
                        newBiosData = ecCurrectByte | 0x10;
                    }
                    else
                    {
                        data[0] = 0;//Variable flag
                        if (bios_ChangeKey)
                            newBiosData = ecCurrectByte | 0x10;
                        else
                            newBiosData = ecCurrectByte & 0xEF;
                    }

                    data[1] = 1;
                    if (ByteSize > 0)
                        SetUEFIVariableEx("PelravelDCVarData", "{DD96BAAF-145E-4F56-B1CF-193256298E99}", data, ByteSize);
                }

                // On new-EC machines nothing is written to the EC here; only the UEFI variable
                // changes.
                if (!MainWindow.bool_SupportNewEC)
                {
                    // GetBytes(int)[0] takes the low byte of newBiosData. ToUInt32 then joins it
                    // with the three untouched upper bytes.
                    ecBits[0] = BitConverter.GetBytes(newBiosData)[0];
                    PELRAVEL_App_Service_WriteMemory(Flag_Of_WinAndFnKeyChange, BitConverter.ToUInt32(ecBits, 0));
                }
            }
            else//old MB
            {
                int newECByte = ecBits[0];
                int newBiosData = 0;
                if (!isChangeLoacation)
                {
                    newBiosData = newECByte | 0x10;
                }
                else
                {
                    newBiosData = newECByte & 0xEF;
                }
                // With the new EC, the old-board branch writes nothing at all.
                if (!MainWindow.bool_SupportNewEC)
                {
                    ecBits[0] = BitConverter.GetBytes(newBiosData)[0];
                    PELRAVEL_App_Service_WriteMemory(Flag_Of_WinAndFnKeyChange, BitConverter.ToUInt32(ecBits, 0));
                }

            }
        }

        /// <summary>
        /// Connects on each call. wait++ &lt; 3 allows three retries one second apart, so there are
        /// at most four reads taking about 3 s. If every read fails, the value from the last failed
        /// read is returned. An exception gives 0.
        /// </summary>
        private static Byte[] PELRAVEL_App_Service_ReadMemory(ulong EcRamAddress)
        {
            uint ret;
            bool result = false;
            NativeNamedPipeClient.ConnectNamedPipeServer(IntPtr.Zero);
            try
            {
                ret = NativeNamedPipeClient.ReadMemory(EcRamAddress, out result);
                var wait = 0;
                while (!result && wait++ < 3)
                {
                    Thread.Sleep(1000);
                    ret = NativeNamedPipeClient.ReadMemory(EcRamAddress, out result);
                }
            }
            catch
            {
                ret = 0;
            }
            return BitConverter.GetBytes(ret);
        }

        /// <summary>
        /// Uses the same up-to-three-retry loop as the read. A write that still fails, or throws,
        /// is dropped without any report to the caller.
        /// </summary>
        public static void PELRAVEL_App_Service_WriteMemory(ulong EcRamAddress, uint value)
        {
            NativeNamedPipeClient.ConnectNamedPipeServer(IntPtr.Zero);
            try {
                bool result = NativeNamedPipeClient.WriteMemory(EcRamAddress, value);
                var wait = 0;
                while (!result && wait++ < 3)
                {
                    Thread.Sleep(1000);
                    result = NativeNamedPipeClient.WriteMemory(EcRamAddress, value);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Retries once after 1 s on failure, or after 2 s on an exception. It returns 0 only when
        /// the retry itself throws. result is false when no read succeeded.
        /// </summary>
        public static uint PELRAVEL_App_Service_ReadMemoryEC(ulong ECRam, out bool result)
        {
            result = false;

            NativeNamedPipeClient.ConnectNamedPipeServer(IntPtr.Zero);
            try
            {
                uint ECRamValues = NativeNamedPipeClient.ReadMemory(ECRam, out result);

                if (result == false)
                {
                    System.Threading.Thread.Sleep(1000);
                    return NativeNamedPipeClient.ReadMemory(ECRam, out result);
            }
            else
            { 
                    return ECRamValues;
                }
            }
            catch
            {
                try
                {
                    System.Threading.Thread.Sleep(2000);
                    return NativeNamedPipeClient.ReadMemory(ECRam, out result);
                }
                catch { }
            }

            return 0;

        }

        /// <summary>
        /// isChangeValue is not used, so every call decrements the value at 0xFC00082C by one. A
        /// stored 0 wraps to 0xFFFFFFFF. Nothing is written when the read fails.
        /// </summary>
        internal static void Set_QC_Function(bool isChangeValue)
        {
            bool isReadSuccess;
            uint QCNum = PELRAVEL_App_Service_ReadMemoryEC(0xFC00082C, out isReadSuccess);
            if (!isReadSuccess)
            {
                return;
            }
            QCNum--;
            PELRAVEL_App_Service_WriteMemory(0xFC00082C, QCNum);
        }
    }
}
