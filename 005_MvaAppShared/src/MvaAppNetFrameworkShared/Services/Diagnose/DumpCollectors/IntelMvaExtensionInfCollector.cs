/*
 * Finds the drivers whose original INF name matches the MVA extension INF name, ignoring case. It
 * copies each one's published INF from the INF directory into the output folder.
 */
using System;
using System.IO;
using System.Linq;
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    /// <summary>
    /// Copies the installed Intel MVA extension INF (oemNN.inf) that pnputil lists.
    /// </summary>
    public class IntelMvaExtensionInfCollector : DumpCollectorBase
    {
        private readonly IDriversService _driversService;

        public IntelMvaExtensionInfCollector(IFileService fileService, IDriversService driversService)
            : base(fileService)
        {
            _driversService = driversService;
        }

        public override string Name => "Intel MVA extension INF";

        public override void Collect(string outputDirectoryPath)
        {
            foreach (var driver in _driversService.GetDrivers().Where(x => string.Equals(x.OriginalName, MvaConsts.IntelMvaExtensionInfName, StringComparison.OrdinalIgnoreCase)))
            {
                // Each match is copied under its published name, so several installed copies
                // produce several files. With no match, nothing is copied.
                copyIfExists(Path.Combine(MvaConsts.InfDirectoryPath, driver.PublishedName), outputDirectoryPath);
            }
        }
    }
}
