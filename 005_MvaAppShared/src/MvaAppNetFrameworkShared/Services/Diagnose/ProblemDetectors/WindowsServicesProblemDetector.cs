/*
 * Checks every injected Windows service handler and reports services that are missing or not
 * running. Repair starts the ones that exist and are stopped, then leaves any that still fail to
 * the next error check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using MvaAppNetFrameworkShared.Services.WindowsServices;

namespace MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors
{
    public class WindowsServicesProblemDetector : ProblemDetectorBase
    {
        private readonly IEnumerable<IWindowsServiceHandler> _windowsServiceHandlers;

        public WindowsServicesProblemDetector(IEnumerable<IWindowsServiceHandler> windowsServiceHandlers)
        {
            _windowsServiceHandlers = windowsServiceHandlers;
        }

        public override string Name => "AAR and Intel Audio services";

        /// <summary>
        /// Availability is tested first, so the service status is read only for services that
        /// exist; an unavailable one yields "not available" and a non-running one "not running".
        /// </summary>
        public override string[] GetErrors(ProblemDetectionContext context) =>
            _windowsServiceHandlers
                .Where(x => !x.IsServiceAvailable || x.Service.Status != ServiceControllerStatus.Running)
                .Select(x => x.IsServiceAvailable ? $"{x.ServiceFriendlyName} is not running" : $"{x.ServiceFriendlyName} is not available")
                .ToArray();

        public override void TryResolveProblem(ProblemDetectionContext context)
        {
            // Only Stopped services are started; services that are pending or paused are reported
            // but left alone.
            foreach (var handler in _windowsServiceHandlers.Where(x => x.IsServiceAvailable && x.Service.Status == ServiceControllerStatus.Stopped))
            {
                try
                {
                    // Exceptions other than the two kinds caught below propagate and end the
                    // repair loop.
                    handler.Service.Start(TimeSpan.FromSeconds(15));
                }
                catch (Exception exception) when (exception is InvalidOperationException || exception is System.ServiceProcess.TimeoutException)
                {
                    // A disabled service or a failed start: it stays in the errors found after the repair.
                }
            }
        }
    }
}
