/*
 * Parses INF content into a caller-supplied IInfDocument, either from lines already read plus
 * their file path or from the file path alone, blocking or asynchronously, and returns a document.
 */
using System.Threading.Tasks;

namespace Interfaces.Core.Inf
{
    public interface IInfParser
    {
        IInfDocument Parse(string[] text, string filePath, IInfDocument doc);
        IInfDocument Parse(string filePath, IInfDocument doc);

        Task<IInfDocument> ParseAsync(string[] text, string filePath, IInfDocument doc);
        Task<IInfDocument> ParseAsync(string filePath, IInfDocument doc);
    }
}
