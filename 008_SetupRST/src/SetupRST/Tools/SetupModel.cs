using System;
using System.Threading.Tasks;
using Interfaces;
using Interfaces.Core;
using Interfaces.Core.Platform;
using Interfaces.Logging;
using Interfaces.SetupProcedures;
using SetupRST.Tools.SetupProcedures;

namespace SetupRST.Tools
{
    /// <summary>
    /// Runs the procedure of the configured mode: the base installation for VmdComponents and
    /// Default, the extraction for ExtractDrivers. Progress always ends with exactly 100. The log
    /// gets the mode and each error code of the result.
    /// </summary>
    public class SetupModel : ISetupModel
    {
        private readonly IBaseSetupProcedure _baseSetupProcedure;
        private readonly IExtractDriversSetupProcedure _extractDriversSetupProcedure;
        private readonly IPlatformConfiguration _platformConfiguration;
        private readonly ILogger _logger;

        public SetupModel(IBaseSetupProcedure baseSetupProcedure, IExtractDriversSetupProcedure extractDriversSetupProcedure,
            IPlatformConfiguration platformConfiguration, ILogger logger)
        {
            _baseSetupProcedure = baseSetupProcedure;
            _extractDriversSetupProcedure = extractDriversSetupProcedure;
            _platformConfiguration = platformConfiguration;
            _logger = logger;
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
            _logger.Info("Setup mode {value1}", config.ConfiguredMode);
            var result = await RunConfiguredMode(config);
            foreach(var code in result.Errors)
            {
                _logger.Error("Setup error code " + code);
            }

            return result;
        }

        private async Task<ISetupResult> RunConfiguredMode(ISetupConfig config)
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
                    // The folder is the argument of the command line's -extractdrivers.
                    if(config.ExtractDriversRootPath == null)
                    {
                        return SetupResult.Failure(InternalErrorCode.CommandLineParser_MissingArgument);
                    }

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
