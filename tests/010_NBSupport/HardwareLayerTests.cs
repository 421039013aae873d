/*
 * Tests the hardware-access layer against a per-test copy of the simulated notebook folder:
 * WMI/ACPI calls, the TSV-backed WMI tables, physical-memory access through WinIO and the video
 * controller query. Each test opens a MachineFolder first, so EC bytes and table files it changes
 * are thrown away on dispose. The CPU-dependent tests also wrap their work in WithCpu, which
 * temporarily replaces the processor identifier in the registry.
 */
using System;
using System.IO;
using System.Linq;
using IXTERIO;
using Microsoft.Win32;
using NB_Support;
using Xunit;

namespace Pelravel.Tests.NBSupport
{
    /// <summary>
    /// IXTERIO's hardware layer on the stand-ins and a private copy of the simulated notebook.
    /// </summary>
    public class HardwareLayerTests
    {
        /// <summary>
        /// Registry key whose Identifier value WithCpu swaps; the tests expect WmiAcpiLib2 to read
        /// the CPU model from it.
        /// </summary>
        const string CPU_KEY = @"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\CentralProcessor\0";

        /// <summary>
        /// Runs the test with the given CPU identifier and always puts the old value back, even
        /// when an assertion throws.
        /// </summary>
        static void WithCpu(string identifier, Action test)
        {
            // Registry.GetValue returns the default, null, when the value is missing; the restore
            // then writes an empty string instead of deleting the value.
            object previous = Registry.GetValue(CPU_KEY, "Identifier", null);
            Registry.SetValue(CPU_KEY, "Identifier", identifier);
            try { test(); }
            finally { Registry.SetValue(CPU_KEY, "Identifier", previous ?? ""); }
        }

        [Fact]
        public void InterfaceVersion2MachineReadsAndSetsTheEc()
        {
            // The folder must exist before WithCpu, because the library reads the machine's state
            // while the changed identifier is in place.
            using (MachineFolder machine = new MachineFolder())
            {
                WithCpu("Intel64 Family 6 Model 140 Stepping 1", () =>
                {
                    WmiAcpiLib2 lib = new WmiAcpiLib2();
                    Assert.Equal(2, lib.WmiMajorVersion);
                    Assert.True(lib.IsTigerLake);
                    // The expected string is the EC firmware version and date held in the copied
                    // machine folder.
                    Assert.Equal("1582EMS1.108 10/15/2022 0930", lib.EcFwVersionAndDate);

                    foreach (byte address in new byte[] { 0xD9, 0xE8 })
                    {
                        // A one-byte buffer is enough for a single-address read; a Flag of 1
                        // counts as success.
                        WmiAcpiLib2.InvokeResults read = lib.InvokeWmiMethod(WmiAcpiLib2.Methods.Get_Data, address, new byte[1]);
                        Assert.True(read.InvokeMethodResult && read.Flag == 1);
                        Assert.Equal(machine.Ec[address], read.Data[0]);
                    }
                    // Set writes 0x42 at EC address 0xD2, and the EC image on disk must show it
                    // right after.
                    Assert.Equal(1, lib.InvokeWmiMethod(WmiAcpiLib2.Methods.Set, 0xD2, new byte[] { 0x42 }).Flag);
                    Assert.Equal(0x42, machine.Ec[0xD2]);
                });
            }
        }

        [Fact]
        public void InterfaceVersion1MachineIsNotTigerLake()
        {
            using (MachineFolder machine = new MachineFolder())
            {
                // Ec returns a fresh array from ReadAllBytes, so the bytes are edited in a local
                // copy and the whole image is written back; indexing machine.Ec directly would
                // change nothing.
                byte[] ec = machine.Ec;
                ec[0x60] = 1;
                ec[0xD9] = 0x06;
                machine.Ec = ec;
                WithCpu("Intel64 Family 6 Model 165 Stepping 2", () =>
                {
                    WmiAcpiLib2 lib = new WmiAcpiLib2();
                    // With these EC bytes and a Model 165 CPU, the library is expected to report
                    // interface version 1.
                    Assert.Equal(1, lib.WmiMajorVersion);
                    Assert.False(lib.IsTigerLake);
                    Assert.Equal(0x06, lib.InvokeWmiMethod(WmiAcpiLib2.Methods.PELRAVEL_GET_Obj_Request, 0xD9, new byte[1]).Data[0]);
                });
            }
        }

        [Fact]
        public void WithoutTheAcpiClassNothingThrowsAndCallsFail()
        {
            using (MachineFolder machine = new MachineFolder())
            {
                // With the ACPI class table deleted, every call must fail softly instead of
                // throwing.
                File.Delete(machine.Table("root/wmi", "PELRAVEL_ACPI"));
                WmiAcpiLib2 lib = new WmiAcpiLib2();
                Assert.Equal(0, lib.WmiMajorVersion);
                Assert.Equal("", lib.EcFwVersionAndDate);
                WmiAcpiLib2.InvokeResults results = lib.InvokeWmiMethod(WmiAcpiLib2.Methods.PELRAVEL_GET_Fan_Request, 1, new byte[3]);
                Assert.False(results.InvokeMethodResult);
                Assert.Equal(0, results.Flag);
                // Even on failure, the results carry a data buffer of at least 8 bytes and a
                // nonempty message.
                Assert.True(results.Data.Length >= 8 && results.Message.Length > 0);
            }
        }

        [Fact]
        public void WriteWmiSetsRowZeroAndLeavesTheOtherRows()
        {
            using (MachineFolder machine = new MachineFolder())
            {
                string[] before = File.ReadAllLines(machine.Table("root/wmi", "PELRAVEL_Software"));
                Assert.True(WMI.writeWMI("root\\WMI", "PELRAVEL_Software", "Software", 0, "1"));
                string[] after = File.ReadAllLines(machine.Table("root/wmi", "PELRAVEL_Software"));

                Assert.Equal("1", WMI.readWMI("root\\WMI", "PELRAVEL_Software", "Software", 0));
                Assert.NotEqual(before[1], after[1]);
                Assert.Equal(before.Skip(2), after.Skip(2));
                // Writing to a class with no table file returns false.
                Assert.False(WMI.writeWMI("root\\WMI", "PELRAVEL_Unknown", "Software", 0, "1"));
            }
        }

        [Fact]
        public void WinIOReadsAndWritesTheEcThroughThePhysicalWindow()
        {
            using (MachineFolder machine = new MachineFolder())
            {
                uint flag, counter;
                // freeWinIO is called before any access, so the reads below must still work after
                // it.
                WinIO.freeWinIO();
                Assert.True(WinIO.ReadPhysLong(0xFC0008BF, out flag));
                // The test expects this physical address to read the four EC bytes starting at
                // offset 0xBF, little-endian.
                Assert.Equal(BitConverter.ToUInt32(machine.Ec, 0xBF), flag);
                Assert.True(WinIO.WritePhysLong(0xFC0008BF, flag | 0x10));
                // OR-ing in 0x10 yields 0x15 in the low byte, so the copied image holds 0x05 or
                // 0x15 there.
                Assert.Equal(0x15, machine.Ec[0xBF]);

                Assert.True(WinIO.ReadPhysLong(0xFC00082C, out counter));
                Assert.True(WinIO.WritePhysLong(0xFC00082C, counter + 1));
                // Calling freeWinIO twice must not throw, and the counter is checked only after
                // both calls. 5 + 1 = 6 is expected at offset 0x2C.
                WinIO.freeWinIO();
                WinIO.freeWinIO();
                Assert.Equal(6u, BitConverter.ToUInt32(machine.Ec, 0x2C));
                // At this address ReadPhysLong must return false rather than throw.
                Assert.False(WinIO.ReadPhysLong(0xFC0008FE, out counter));
            }
        }

        [Fact]
        public void VideoControllerNamesAreJoinedByLines()
        {
            using (new MachineFolder())
            {
                // Names of several video controllers are joined with Environment.NewLine, in the
                // order they are listed.
                Assert.Equal("Intel(R) Iris(R) Xe Graphics" + Environment.NewLine + "NVIDIA GeForce RTX 3060 Laptop GPU", Features.GetVideoControllerName());
            }
        }
    }
}
