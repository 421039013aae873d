using Microsoft.Win32;

namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    /// <summary>
    /// Exports one HKLM key with its subtree into a .reg file named after the collector.
    /// </summary>
    public abstract class RegistryDumpCollectorBase : DumpCollectorBase
    {
        private readonly IRegistryService _registryService;

        protected RegistryDumpCollectorBase(IFileService fileService, IRegistryService registryService)
            : base(fileService)
        {
            _registryService = registryService;
        }

        protected abstract string keyPath { get; }

        public override void Collect(string outputDirectoryPath) =>
            writeFile(outputDirectoryPath, Name + ".reg",
                "Windows Registry Editor Version 5.00\r\n\r\n" + _registryService.ExportKey(RegistryHive.LocalMachine, keyPath));
    }
}
