/*
 * Binds the registry logging switch base to the Intel keyword detector adapter's key, value name,
 * display name and logs folder.
 */
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services.Logging
{
    public class IntelKeywordDetectorAdapterHandler : RegistryLogsHandlerBase, IIntelKeywordDetectorAdapterHandler
    {
        public IntelKeywordDetectorAdapterHandler(IRegistryService registryService)
            : base(registryService, RegistryConsts.IntelKeywordDetectorAdapter, MvaConsts.IntelKeywordDetectorAdapterLoggingValueName,
                  "Intel Keyword Detector Adapter", MvaConsts.IntelKeywordDetectorAdapterLogsDirectoryPath)
        {
        }
    }
}
