/*
 * The contract for writing one LogMessage to a destination asynchronously.
 */
using System.Threading.Tasks;

namespace MvaAppShared.Logging
{
    public interface ILogger
    {
        Task LogAsync(LogMessage message);
    }
}
