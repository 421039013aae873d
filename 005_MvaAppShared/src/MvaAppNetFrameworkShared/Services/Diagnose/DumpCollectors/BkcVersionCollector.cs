/*
 * Writes the BKC version value read from HKLM into BkcVersion.txt. Any non-null value is written
 * through its ToString form. When the registry service returns null, "UNKNOWN" is written instead.
 */
using Microsoft.Win32;
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    public class BkcVersionCollector : DumpCollectorBase
    {
        private readonly IRegistryService _registryService;

        public BkcVersionCollector(IFileService fileService, IRegistryService registryService)
            : base(fileService)
        {
            _registryService = registryService;
        }

        public override string Name => "BKC version";

        public override void Collect(string outputDirectoryPath) =>
            writeFile(outputDirectoryPath, "BkcVersion.txt",
                $"BKC version: {_registryService.GetValue(RegistryHive.LocalMachine, MvaConsts.BkcKeyPath, MvaConsts.BkcVersionValueName) ?? "UNKNOWN"}");
    }
}
