/*
 * Points the registry dump base at the capture MMDevices key, the key whose endpoint subkeys the
 * APO verificator reads. The export goes to "MMDevices capture registry.reg".
 */
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    public class MMDevicesAudioRegsCollector : RegistryDumpCollectorBase
    {
        public MMDevicesAudioRegsCollector(IFileService fileService, IRegistryService registryService)
            : base(fileService, registryService)
        {
        }

        public override string Name => "MMDevices capture registry";

        protected override string keyPath => RegistryConsts.CaptureMMDevices;
    }
}
