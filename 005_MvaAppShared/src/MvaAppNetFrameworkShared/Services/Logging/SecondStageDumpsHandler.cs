/*
 * Binds the registry logging switch base to the second stage raw dumps value under the
 * RegistryConsts.OedParameters key, with its dumps folder.
 */
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services.Logging
{
    public class SecondStageDumpsHandler : RegistryLogsHandlerBase, ISecondStageDumpsHandler
    {
        public SecondStageDumpsHandler(IRegistryService registryService)
            : base(registryService, RegistryConsts.OedParameters, MvaConsts.SecondStageRawDumpsValueName,
                  "Second Stage Raw Dumps", MvaConsts.SecondStageRawDumpsDirectoryPath)
        {
        }
    }
}
