/*
 * Handles the service whose name starts with a fixed prefix; the service object and status polling
 * come from WindowsServiceHandlerBase.
 */
using System.Linq;
using MvaAppShared;
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services.WindowsServices
{
    public class AarServiceHandler : WindowsServiceHandlerBase, IAarServiceHandler
    {
        public AarServiceHandler(IWindowsServiceController windowsServiceController, ITaskService taskService)
            : base(windowsServiceController, taskService)
        {
        }

        public override string ServiceFriendlyName => MvaConsts.AarServiceFriendlyName;

        /// <summary>
        /// When several names share the prefix, the first in enumeration order wins; null when none
        /// matches.
        /// </summary>
        protected override string findServiceName() =>
            _windowsServiceController.GetServiceNames().FirstOrDefault(x => x.StartsWith(MvaConsts.AarServiceNamePrefix));
    }
}
