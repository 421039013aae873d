using System;
using System.Threading.Tasks;
using Interfaces;
using Interfaces.Core;
using Interfaces.Core.Platform;
using Interfaces.SetupProcedures;
using SetupRST.Tools.SetupProcedures;

namespace SetupRST.Tools
{
    /// <summary>
    /// Runs the procedure of the configured mode: the base installation for VmdComponents and
    /// Default, the extraction for ExtractDrivers. Progress always ends with exactly 100.
    /// </summary>
    public class SetupModel : ISetupModel
    {
        private readonly IBaseSetupProcedure _baseSetupProcedure;
        private readonly IExtractDriversSetupProcedure _extractDriversSetupProcedure;
        private readonly IPlatformConfiguration _platformConfiguration;

        public SetupModel(IBaseSetupProcedure baseSetupProcedure, IExtractDriversSetupProcedure extractDriversSetupProcedure,
            IPlatformConfiguration platformConfiguration)
        {
            _baseSetupProcedure = baseSetupProcedure;
            _extractDriversSetupProcedure = extractDriversSetupProcedure;
            _platformConfiguration = platformConfiguration;
        }

        public event EventHandler<int> ProgressChanged;

        /// <summary>
        /// The minimal condition is the VMD driver's target OS, which detection already checked.
        /// </summary>
        public Task<bool> IsMinimalVersionConditionMet(ISetupConfig config)
        {
            return Task.FromResult(_platformConfiguration.IsPlatformSupported);
        }

        /// <summary>
        /// Async, so that any exception comes back as a faulted task and never from the call
        /// itself (the wizard calls this from an async void command).
        /// </summary>
        public async Task<ISetupResult> RunSetup(ISetupConfig config)
        {
            var progress = new ProgressRelay(value => ProgressChanged?.Invoke(this, value));
            try
            {
                switch(config.ConfiguredMode)
                {
                case SetupMode.VmdComponents:
                case SetupMode.Default:
                    if(!config.IsBaseDriverInstallationScheduled)
                    {
                        return SetupResult.Failure(InternalErrorCode.SetupProcedure_BaseDriverNotSelected);
                    }

                    _baseSetupProcedure.WillInstallHsa = config.IsUiInstallationScheduled;
                    return await _baseSetupProcedure.RunSetup(progress);
                case SetupMode.ExtractDrivers:
                    _extractDriversSetupProcedure.DestinationRootDirectory = config.ExtractDriversRootPath;
                    return await _extractDriversSetupProcedure.RunSetup(progress);
                default:
                    return SetupResult.Failure(InternalErrorCode.SetupProcedure_UnexpectedSetupMode);
                }
            }
            finally
            {
                // The progress step stays subscribed until it sees exactly 100.
                progress.Report(100);
            }
        }
    }
}
