/*
 * Points the registry dump base at the voice activation access key, so Collect exports that HKLM
 * subtree to "Speech OneCore registry.reg" in the output folder.
 */
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    public class SpeechOneCoreRegsCollector : RegistryDumpCollectorBase
    {
        public SpeechOneCoreRegsCollector(IFileService fileService, IRegistryService registryService)
            : base(fileService, registryService)
        {
        }

        public override string Name => "Speech OneCore registry";

        protected override string keyPath => RegistryConsts.VoiceActivationAccessKeyPath;
    }
}
