/*
 * Copies each driver installation log listed in MvaConsts from the INF directory into the output
 * folder. Logs that do not exist are skipped by copyIfExists.
 */
using System.IO;
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    public class DriversInstallationLogsCollector : DumpCollectorBase
    {
        public DriversInstallationLogsCollector(IFileService fileService)
            : base(fileService)
        {
        }

        public override string Name => "Drivers installation logs";

        public override void Collect(string outputDirectoryPath)
        {
            foreach (var fileName in MvaConsts.DriversInstallationLogFileNames)
            {
                copyIfExists(Path.Combine(MvaConsts.InfDirectoryPath, fileName), outputDirectoryPath);
            }
        }
    }
}
