/*
 * Points the registry dump base at the IOCTL interface parameters key. Collect then writes that
 * HKLM subtree to "IOCTL interface parameters registry.reg".
 */
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    public class IoctlInterfaceParametersCollector : RegistryDumpCollectorBase
    {
        public IoctlInterfaceParametersCollector(IFileService fileService, IRegistryService registryService)
            : base(fileService, registryService)
        {
        }

        public override string Name => "IOCTL interface parameters registry";

        protected override string keyPath => RegistryConsts.IoctlInterfaceParameters;
    }
}
