/*
 * Points the registry dump base at the HKLM audio processing objects key, the same key the APO
 * data supplier scans for MVA CLSIDs. Collect then exports it to "Audio processing objects
 * registry.reg".
 */
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    public class AudioProcessingObjectsRegsCollector : RegistryDumpCollectorBase
    {
        public AudioProcessingObjectsRegsCollector(IFileService fileService, IRegistryService registryService)
            : base(fileService, registryService)
        {
        }

        public override string Name => "Audio processing objects registry";

        protected override string keyPath => MvaConsts.AudioProcessingObjectsKeyPath;
    }
}
