/*
 * Copies named manifest resources of one assembly to files or reads them into a string, and lists
 * the names it holds. Every read goes through OpenResource, which turns a missing resource into a
 * SetupException. EmbeddedResourceEntry is the name-only value that callers pass in.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Interfaces.Core;
using Interfaces.Core.EmbeddedResource;

namespace SetupRST.Tools.EmbeddedResource
{
    /// <summary>
    /// Reads the manifest resources of the assembly it is given (for the wizard, the entry assembly).
    /// </summary>
    public class EmbeddedResourceExtractor : IEmbeddedResourceExtractor
    {
        private readonly Assembly _assembly;

        /// <summary>
        /// Fails at construction, so the methods can rely on a non-null assembly.
        /// </summary>
        public EmbeddedResourceExtractor(Assembly assembly)
        {
            // Assembly.GetEntryAssembly() is null when started from unmanaged code.
            if(assembly == null)
            {
                throw new SetupException(InternalErrorCode.EmbeddedResourceExtractor_UnableToGetEntryAssembly);
            }

            _assembly = assembly;
        }

        /// <summary>
        /// The resource is opened before the target file is created, so a missing resource throws
        /// without leaving an empty file; an existing file at filePath is overwritten.
        /// </summary>
        public void ExtractToFile(IEmbeddedResource resource, string filePath)
        {
            using(var source = OpenResource(resource.Name))
            using(var target = File.Create(filePath))
            {
                source.CopyTo(target);
            }
        }

        /// <summary>
        /// Same order and overwrite rule as ExtractToFile, with the copy done asynchronously.
        /// </summary>
        public async Task ExtractToFileAsync(IEmbeddedResource resource, string filePath)
        {
            using(var source = OpenResource(resource.Name))
            using(var target = File.Create(filePath))
            {
                await source.CopyToAsync(target);
            }
        }

        /// <summary>
        /// StreamReader decodes as UTF-8 unless a byte order mark says otherwise, and disposing it
        /// also closes the resource stream.
        /// </summary>
        public async Task<string> ExtractToString(string resourceName)
        {
            using(var reader = new StreamReader(OpenResource(resourceName)))
            {
                return await reader.ReadToEndAsync();
            }
        }

        public IEnumerable<string> GetEnumerableResources()
        {
            return _assembly.GetManifestResourceNames();
        }

        /// <summary>
        /// GetManifestResourceStream returns null for an unknown name; names are compared
        /// case-sensitively.
        /// </summary>
        private Stream OpenResource(string resourceName)
        {
            var stream = _assembly.GetManifestResourceStream(resourceName);
            if(stream == null)
            {
                throw new SetupException(InternalErrorCode.EmbeddedResourceExtractor_ExtractingEmbeddedResourceFailed);
            }

            return stream;
        }
    }

    public class EmbeddedResourceEntry : IEmbeddedResource
    {
        public EmbeddedResourceEntry(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
