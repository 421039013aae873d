/*
 * Writes a single line for the AAR service using the shared status formatter from the base class.
 * The line gives the friendly name, service name and status, or "not available" when the service
 * is absent.
 */
using MvaAppNetFrameworkShared.Services.WindowsServices;

namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    public class AarServiceStatusCollector : DumpCollectorBase
    {
        private readonly IAarServiceHandler _aarServiceHandler;

        public AarServiceStatusCollector(IFileService fileService, IAarServiceHandler aarServiceHandler)
            : base(fileService)
        {
            _aarServiceHandler = aarServiceHandler;
        }

        public override string Name => "AAR service status";

        public override void Collect(string outputDirectoryPath) =>
            writeFile(outputDirectoryPath, "AarServiceStatus.txt", getServiceStatusText(_aarServiceHandler));
    }
}
