using System.Collections.Generic;
using System.Threading.Tasks;

namespace MvaAppNetFrameworkShared.Services.Diagnose
{
    public interface IDumpCollectorService
    {
        IEnumerable<string> DumpCollectorsNames { get; }

        /// <summary>
        /// Runs every dump collector and zips what they collected into the given file.
        /// </summary>
        Task CollectDumpsAsync(string zipFilePath);
    }
}
