/*
 * Writes every driver that the drivers service reports into Drivers.txt as a block of seven
 * labelled lines. Each block already ends in a line break and the blocks are joined by another, so
 * a blank line separates consecutive drivers.
 */
using System.Linq;

namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    public class DriversListCollector : DumpCollectorBase
    {
        private readonly IDriversService _driversService;

        public DriversListCollector(IFileService fileService, IDriversService driversService)
            : base(fileService)
        {
            _driversService = driversService;
        }

        public override string Name => "Drivers list";

        public override void Collect(string outputDirectoryPath) =>
            writeFile(outputDirectoryPath, "Drivers.txt", string.Join("\r\n", _driversService.GetDrivers().Select(x =>
                $"Published Name: {x.PublishedName}\r\nOriginal Name: {x.OriginalName}\r\nProvider Name: {x.ProviderName}\r\n" +
                $"Class Name: {x.ClassName}\r\nClass GUID: {x.ClassGuid}\r\nDriver Version: {x.DriverVersion}\r\nSigner Name: {x.SignerName}\r\n")));
    }
}
