/*
 * IUefiManager checks for a UEFI system and an RstConfig variable, exposes that variable as a
 * MelvoRioConfig, and checks or places Windows Boot Manager at Boot0. MelvoRioConfig has two
 * settable flags and a read-only byte.
 */
namespace Interfaces.Core.Uefi
{
    public interface MelvoRioConfig
    {
        bool ModeSwitch { get; set; }
        bool RemapEnable { get; set; }
        byte Value { get; }
    }

    public interface IUefiManager
    {
        bool CheckIfRstConfigVariablePresent();

        MelvoRioConfig RstConfig { get; set; }

        bool CheckIfUefiBasedSystem();

        bool IsWindowsManagerAtBoot0();

        bool SetWindowsBootManagerAtBoot0();

    }
}
