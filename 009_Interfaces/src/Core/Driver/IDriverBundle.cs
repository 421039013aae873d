/*
 * A driver package held as an embedded resource, with a name, zip file name and path; IsExtracted
 * is read-only, so only the implementation decides it.
 */
using Interfaces.Core.EmbeddedResource;

namespace Interfaces.Core.Driver
{
    public interface IDriverBundle
    {
        IEmbeddedResource EmbeddedResource { get; }
        string Name { get; set; }
        string ZipFileName { get; set; }
        string Path { get; set; }
        bool IsExtracted { get; }
    }
}
