/*
 * Tests WMIEvent's control writes and reads against a simulated notebook whose pipe server runs on
 * a background thread. The xUnit class fixture builds that notebook once and shares it across
 * every test in the class. WMIEvent.NewEC is static shared state: with it returning null, the
 * tests check values through LoadWMIValue, and with it returning a WmiAcpiLib2 they check the EC
 * bytes. Each test's Dispose sets it back to null so the next test starts from the same setting.
 */
using System;
using System.Threading;
using IXTERIO;
using OmApSvcBroker.CS;
using Xunit;

namespace Pelravel.Tests.OmApSvcBroker
{
    /// <summary>
    /// A private simulated notebook with the service's pipe server running on a thread, as the
    /// broker finds it on a notebook.
    /// </summary>
    public sealed class NotebookWithPipeServer : IDisposable
    {
        /// <summary>
        /// The folder holding the simulated machine's state; the fixture's Dispose releases it.
        /// </summary>
        public readonly MachineFolder Machine = new MachineFolder();

        public NotebookWithPipeServer()
        {
            // A background thread does not keep the test process alive, and nothing here stops or
            // joins it.
            new Thread(NativeNamedPipeServer.Run) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            Machine.Dispose();
        }
    }

    /// <summary>
    /// IClassFixture gives one shared notebook for the class, while IDisposable runs after each
    /// test on its own instance.
    /// </summary>
    public class WMIEventTests : IClassFixture<NotebookWithPipeServer>, IDisposable
    {
        readonly NotebookWithPipeServer notebook;

        public WMIEventTests(NotebookWithPipeServer notebook)
        {
            this.notebook = notebook;
        }

        public void Dispose()
        {
            // Resets the static factory so a WmiAcpiLib2 set by one test does not carry into the
            // next.
            WMIEvent.NewEC = () => null;
        }

        [Fact]
        public void EachControlSetsAndClearsItsBitThroughThePipe()
        {
            // Set here as well, so this test does not depend on an earlier test's Dispose having
            // run.
            WMIEvent.NewEC = () => null;
            // Each tuple is (control, WMI class, row, bit). For example, Microphone should move
            // bit 1 of PELRAVEL_Device row 1.
            var bits = new[]
            {
                Tuple.Create(WMIEvent.ControlType.VolumeMute, "PELRAVEL_Device", 1, 0),
                Tuple.Create(WMIEvent.ControlType.Microphone, "PELRAVEL_Device", 1, 1),
                Tuple.Create(WMIEvent.ControlType.BlueTooth, "PELRAVEL_Device", 0, 4),
                Tuple.Create(WMIEvent.ControlType.WLAN, "PELRAVEL_Device", 0, 3),
                Tuple.Create(WMIEvent.ControlType.SCM_Install, "PELRAVEL_Software", 0, 0),
                Tuple.Create(WMIEvent.ControlType.WinFn, "PELRAVEL_Device", 2, 4)
            };
            foreach (var bit in bits)
            {
                // The row is read first, so the check proves only the control's own bit changed.
                int before = WMIEvent.LoadWMIValue(bit.Item2, bit.Item3);
                WMIEvent.SetWMIValue(bit.Item1, true, 0);
                // With before = 4 and bit 0, setting the control should read back 4 | 1 = 5.
                Assert.Equal(before | 1 << bit.Item4, WMIEvent.LoadWMIValue(bit.Item2, bit.Item3));
                WMIEvent.SetWMIValue(bit.Item1, false, 0);
                // Clearing with before = 5 and bit 0 gives 5 & ~1 = 4, so the other bits survive.
                Assert.Equal(before & ~(1 << bit.Item4), WMIEvent.LoadWMIValue(bit.Item2, bit.Item3));
            }
            // Row 0 keeps the webcam bits the notebook starts with.
            Assert.Equal(3, WMIEvent.LoadWMIValue("PELRAVEL_Device", 0));
        }

        [Fact]
        public void TheNewECIsWrittenThroughWmiAcpiLib2()
        {
            WmiAcpiLib2 lib = new WmiAcpiLib2();
            WMIEvent.NewEC = () => lib;
            WMIEvent.SetWMIValue(WMIEvent.ControlType.WinFn, true, 0);
            // 0x10 is bit 4 of EC byte 0xE8; masking ignores the byte's other bits.
            Assert.Equal(0x10, notebook.Machine.Ec[0xE8] & 0x10);
            WMIEvent.SetWMIValue(WMIEvent.ControlType.WinFn, false, 0);
            Assert.Equal(0, notebook.Machine.Ec[0xE8] & 0x10);
        }

        [Fact]
        public void AFailedReadGivesZeroSoFnLockIsNotReportedOff()
        {
            // Row 9 of PELRAVEL_Device is expected to read as 0 rather than as an error code.
            Assert.Equal(0, WMIEvent.LoadWMIValue("PELRAVEL_Device", 9));
        }
    }
}
