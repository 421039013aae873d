/*
 * Copies each MVA test app's logs folder, found in its package directory by package family name,
 * into an output subfolder named after the app.
 */
using System.IO;
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    public class MvaAppsLogsCollector : DumpCollectorBase
    {
        private readonly IMvaAppInfoCollection _mvaAppInfoCollection;

        public MvaAppsLogsCollector(IFileService fileService, IMvaAppInfoCollection mvaAppInfoCollection)
            : base(fileService)
        {
            _mvaAppInfoCollection = mvaAppInfoCollection;
        }

        public override string Name => "MVA apps logs";

        public override void Collect(string outputDirectoryPath)
        {
            foreach (var mvaAppInfo in _mvaAppInfoCollection.MvaAppsInfo)
            {
                // Every app's logs folder has the same name, so without the per-app subfolder all
                // of them would target one destination path.
                copyIfExists(
                    Path.Combine(MvaConsts.AppPackagesDirectoryPath, mvaAppInfo.PackageFamilyName, MvaConsts.AppLogsFolderName),
                    Path.Combine(outputDirectoryPath, mvaAppInfo.ApplicationName));
            }
        }
    }
}
