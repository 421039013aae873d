/*
 * Writes the audio service's status line from the shared formatter, then its version as four
 * components, for example 1.2.3.4. A null version prints "UNKNOWN". The version is read even when
 * the status says "not available".
 */
using MvaAppNetFrameworkShared.Services.WindowsServices;

namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    public class IntelAudioServiceStatusCollector : DumpCollectorBase
    {
        private readonly IIntelAudioServiceHandler _intelAudioServiceHandler;

        public IntelAudioServiceStatusCollector(IFileService fileService, IIntelAudioServiceHandler intelAudioServiceHandler)
            : base(fileService)
        {
            _intelAudioServiceHandler = intelAudioServiceHandler;
        }

        public override string Name => "Intel Audio Service status";

        public override void Collect(string outputDirectoryPath) =>
            writeFile(outputDirectoryPath, "IntelAudioServiceStatus.txt",
                $"{getServiceStatusText(_intelAudioServiceHandler)}\r\nVersion: {_intelAudioServiceHandler.Version?.ToString(4) ?? "UNKNOWN"}");
    }
}
