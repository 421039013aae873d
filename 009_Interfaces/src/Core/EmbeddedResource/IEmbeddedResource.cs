/*
 * A handle to an embedded resource, identified only by its name.
 */
namespace Interfaces.Core.EmbeddedResource
{
    public interface IEmbeddedResource
    {
        string Name { get; }
    }
}
