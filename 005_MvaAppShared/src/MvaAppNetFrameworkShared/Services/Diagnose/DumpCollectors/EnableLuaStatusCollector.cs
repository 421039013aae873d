/*
 * Writes the EnableLUA flag from the known registry handler into a text file as 1 or 0. This
 * matches the "set to 1" wording used by the EnableLUA problem detector, rather than the
 * True/False that a bool would print.
 */
namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    public class EnableLuaStatusCollector : DumpCollectorBase
    {
        private readonly IKnownRegsHandler _knownRegsHandler;

        public EnableLuaStatusCollector(IFileService fileService, IKnownRegsHandler knownRegsHandler)
            : base(fileService)
        {
            _knownRegsHandler = knownRegsHandler;
        }

        public override string Name => "EnableLUA status";

        public override void Collect(string outputDirectoryPath) =>
            writeFile(outputDirectoryPath, "EnableLUA.txt", $"EnableLUA: {(_knownRegsHandler.EnableLUA ? 1 : 0)}");
    }
}
