/*
 * Read-only support flags and the version change the install would make, alongside
 * DetectPlatformConfiguration, which detects the configuration, and CheckDeviceSupport, which
 * tests a single INF document.
 */
using Interfaces.Core.Inf;
using Interfaces.Core.Hardware;
using Interfaces.SetupProcedures;

namespace Interfaces.Core.Platform
{
    public interface IPlatformConfiguration
    {
        bool IsVmdSupported { get; }
        bool IsPlatformSupported { get; }
        VersionChange VersionChange { get; }

        void DetectPlatformConfiguration();

        bool CheckDeviceSupport(IInfDocument infDocument);
    }
}
