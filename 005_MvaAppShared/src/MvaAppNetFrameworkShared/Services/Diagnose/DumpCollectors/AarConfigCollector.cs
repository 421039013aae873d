/*
 * Writes whether use of the AAR config is forced into a text file, and copies the AAR config file
 * itself when it exists. The dump then shows both the flag and the config it selects.
 */
namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    public class AarConfigCollector : DumpCollectorBase
    {
        private readonly IAarConfigService _aarConfigService;

        public AarConfigCollector(IFileService fileService, IAarConfigService aarConfigService)
            : base(fileService)
        {
            _aarConfigService = aarConfigService;
        }

        public override string Name => "AAR config";

        public override void Collect(string outputDirectoryPath)
        {
            writeFile(outputDirectoryPath, "ForceUseAarConfig.txt", $"ForceUseAarConfig: {_aarConfigService.IsAarConfigUseForced}");
            copyIfExists(_aarConfigService.AarConfigFilePath, outputDirectoryPath);
        }
    }
}
