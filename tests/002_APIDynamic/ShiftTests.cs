using Dragon_Center.Controls.TuneMgr.SetFunction;
using IXTERIO;
using Xunit;

namespace Pelravel.Tests.APIDynamic
{
    /// <summary>
    /// Shift keeps its byte in EC 0xD2 through WMI-ACPI on interface version 2, and in
    /// PELRAVEL_System row 7 through the pipe on version 1. Both start at 0xC1.
    /// </summary>
    public class ShiftTests : ServedMachine
    {
        [Theory]
        [InlineData(2)]
        [InlineData(1)]
        public void ChosenShiftTypeAndDeactivationReachTheShiftByte(int version)
        {
            byte[] ec = machine.Ec;
            ec[0x60] = (byte)version;
            machine.Ec = ec;
            Shift shift = new Shift(new WmiAcpiLib2());
            shift.InitiateShiftMode();
            Assert.Equal(0xC0, ShiftByte(version));

            shift.CurrentShiftType = Shift.ShiftType.SportMode;
            Assert.Equal(0xC4, ShiftByte(version));
            shift.CurrentShiftType = Shift.ShiftType.ECO;
            Assert.Equal(0xC2, ShiftByte(version));
            shift.IsShiftModeActivated = false;
            Assert.Equal(0x82, ShiftByte(version));
            Assert.Equal(Shift.ShiftType.None, shift.CurrentShiftType);
        }

        int ShiftByte(int version)
        {
            return version >= 2 ? machine.Ec[0xD2] : Row("PELRAVEL_System", 7);
        }
    }
}
