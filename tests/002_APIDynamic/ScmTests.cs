/*
 * Tests SCM and WinAndFnChange reads and writes through the pipe. The server comes from
 * ServedMachine, whose constructor gives each test a fresh notebook. Results are checked with the
 * same API, with Row reading the table file directly, or with the raw EC bytes of the machine.
 */
using System;
using System.IO;
using System.Linq;
using API_Dynamic;
using Xunit;

namespace Pelravel.Tests.APIDynamic
{
    /// <summary>
    /// SCM and WinAndFnChange over the pipe, served by the service's server on the simulated notebook.
    /// </summary>
    public class ScmTests : ServedMachine
    {
        [Fact]
        public void WebcamSwitchChangesOnlyBitOneOfDeviceRowZero()
        {
            // Row 0 starts at 3, with bits 0 and 1 set.
            Assert.Equal(3, SCM.LoadWMIValue("PELRAVEL_Device", 0));
            // Turning the webcam off clears bit 1, so 3 becomes 1; the file is read directly to
            // confirm the write landed.
            SCM.SetWMIValue("Webcam", false);
            Assert.Equal(1, Row("PELRAVEL_Device", 0));
            SCM.SetWMIValue("Webcam", true);
            Assert.Equal(3, SCM.LoadWMIValue("PELRAVEL_Device", 0));
        }

        [Fact]
        public void GraphicsSwitchWritesModeOneIntoTheLowBitsOfSystemRowFour()
        {
            // Row 4 is preset to 0x06 (binary 110) so the write's effect on the low bits is
            // visible.
            WinAndFnChange.SetValueInEC("System", 4, 0x06);
            // The low two bits become mode 1: (0x06 & ~3) | 1 = 0x05, and the higher bit 2 is
            // kept.
            SCM.SetWMIValue("Graphics_switch", true);
            Assert.Equal(0x05, Row("PELRAVEL_System", 4));
        }

        [Fact]
        public void DevicePowerStateCombinesDeviceRowsZeroAndTwo()
        {
            // Row 0 is 3 from the start, so with row 2 set to 1 the combined value is row 2 in the
            // high byte and row 0 in the low byte: 0x0103.
            WinAndFnChange.SetValueInEC("Device", 2, 1);
            Assert.Equal(0x0103, SCM.LoadDevicePowerState());
        }

        [Fact]
        public void UnknownClassGivesMinusOne()
        {
            // An unrecognised class name yields -1 instead of throwing.
            Assert.Equal(-1, SCM.LoadWMIValue("PELRAVEL_Unknown", 0));
        }

        [Fact]
        public void WinFnSwapTogglesBitFourOfEcE8AndRecordsItInTheFirmwareVariable()
        {
            // The firmware variable is a file in the machine's uefi folder.
            string variable = Path.Combine(machine.Folder, "uefi", "PelravelDCVarData-{DD96BAAF-145E-4F56-B1CF-193256298E99}");
            // Passing false sets bit 4 of EC 0xE8, so 0x05 becomes 0x15, and the variable's first
            // two bytes are written as 1, 1.
            WinAndFnChange.Set_EC_Mem_Flag_Of_WinAndFnKeyChange(false);
            Assert.Equal(0x15, machine.Ec[0xE8]);
            Assert.Equal(new byte[] { 1, 1 }, File.ReadAllBytes(variable).Take(2));
            // Passing true clears bit 4 again, so 0x15 returns to 0x05.
            WinAndFnChange.Set_EC_Mem_Flag_Of_WinAndFnKeyChange(true);
            Assert.Equal(0x05, machine.Ec[0xE8]);

            // Firmware without the polling read: the flag byte is left as it is.
            string methods = machine.Table("root/wmi", "PELRAVEL_ACPI").Replace(".tsv", ".methods");
            // Removes the PlatformEcInfoPollingRead method from the class's methods file.
            File.WriteAllLines(methods, File.ReadAllLines(methods).Where(l => !l.StartsWith("PlatformEcInfoPollingRead")));
            WinAndFnChange.Set_EC_Mem_Flag_Of_WinAndFnKeyChange(false);
            Assert.Equal(0x05, machine.Ec[0xE8]);
        }

        [Fact]
        public void QuickChargeStepMovesTheCounterUpAndDown()
        {
            // The counter is the four bytes at EC offset 0x2C, read as a 32-bit value that starts
            // at 5.
            Assert.Equal(5u, BitConverter.ToUInt32(machine.Ec, 0x2C));
            WinAndFnChange.Set_QC_Function(true);
            Assert.Equal(6u, BitConverter.ToUInt32(machine.Ec, 0x2C));
            WinAndFnChange.Set_QC_Function(false);
            Assert.Equal(5u, BitConverter.ToUInt32(machine.Ec, 0x2C));
        }
    }
}
