namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    public interface IDumpCollector
    {
        string Name { get; }

        /// <summary>
        /// Writes what the collector gathers into the given folder, creating it when needed.
        /// </summary>
        void Collect(string outputDirectoryPath);
    }
}
