/*
 * Writes the machine name, user name and OS version from the OS info service into SystemInfo.txt,
 * one labelled value per line.
 */
namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    public class SystemInfoCollector : DumpCollectorBase
    {
        private readonly IOsInfo _osInfo;

        public SystemInfoCollector(IFileService fileService, IOsInfo osInfo)
            : base(fileService)
        {
            _osInfo = osInfo;
        }

        public override string Name => "System info";

        public override void Collect(string outputDirectoryPath) =>
            writeFile(outputDirectoryPath, "SystemInfo.txt",
                $"Machine name: {_osInfo.MachineName}\r\nUser name: {_osInfo.UserName}\r\nOS version: {_osInfo.OsVersion}");
    }
}
