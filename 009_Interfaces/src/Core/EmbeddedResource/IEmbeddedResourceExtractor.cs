/*
 * Works with embedded resources: writes one to a file, blocking or asynchronously, reads one as
 * text by name, and lists the available names. ExtractToString is asynchronous without an Async
 * suffix.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Interfaces.Core.EmbeddedResource
{
    public interface IEmbeddedResourceExtractor
    {
        void ExtractToFile(IEmbeddedResource resource, string filePath);
        Task ExtractToFileAsync(IEmbeddedResource resource, string filePath);

        Task<string> ExtractToString(string resourceName);

        IEnumerable<string> GetEnumerableResources();
    }
}
