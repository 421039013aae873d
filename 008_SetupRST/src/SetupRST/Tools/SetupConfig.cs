using Interfaces;
using Interfaces.Core;

namespace SetupRST.Tools
{
    /// <summary>
    /// The wizard's choices; the base driver is scheduled unless the caller turns it off.
    /// </summary>
    public class SetupConfig : ISetupConfig
    {
        public SetupMode ConfiguredMode { get; set; }
        public bool IsUiInstallationScheduled { get; set; }
        public bool IsBaseDriverInstallationScheduled { get; set; } = true;
        public string ExtractDriversRootPath { get; set; }
        public bool ShowPinningRemovalWarning { get; set; }
        public bool ShowNGSADetectedWarning { get; set; }
    }
}
