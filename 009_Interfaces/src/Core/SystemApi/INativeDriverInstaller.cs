/*
 * Installs a driver from a path, returning an integer status and setting needReboot to say whether
 * a restart is needed.
 */
namespace Interfaces.Core.SystemApi
{
    public interface INativeDriverInstaller
    {
        int InstallDriver(string path, bool forceOnDevice, out bool needReboot);
    }
}
