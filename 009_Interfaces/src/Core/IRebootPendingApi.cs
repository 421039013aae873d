/*
 * A single read-write flag for whether a system restart is pending.
 */
namespace Interfaces.Core
{
    public interface IRebootPendingApi
    {
        bool IsRebootPending { get; set; }
    }
}
