/*
 * Choices the setup wizard works with: the mode, which installations are scheduled, the extraction
 * path, and whether two warnings are shown.
 */
using Interfaces.Core;

namespace Interfaces
{
    public interface ISetupConfig
    {
        SetupMode ConfiguredMode { get; set; }

        bool IsUiInstallationScheduled { get; set; }
        bool IsBaseDriverInstallationScheduled { get; set; }

        string ExtractDriversRootPath { get; set; }

        bool ShowPinningRemovalWarning { get; set; }

        bool ShowNGSADetectedWarning { get; set; }
    }
}
