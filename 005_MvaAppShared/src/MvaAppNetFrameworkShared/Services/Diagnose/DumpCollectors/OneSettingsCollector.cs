/*
 * Points the registry dump base at the OneSettings key, so Collect exports that HKLM subtree to
 * "OneSettings.reg" in the output folder.
 */
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    public class OneSettingsCollector : RegistryDumpCollectorBase
    {
        public OneSettingsCollector(IFileService fileService, IRegistryService registryService)
            : base(fileService, registryService)
        {
        }

        public override string Name => "OneSettings";

        protected override string keyPath => MvaConsts.OneSettingsKeyPath;
    }
}
