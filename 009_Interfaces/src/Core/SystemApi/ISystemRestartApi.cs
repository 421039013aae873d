/*
 * Requests a system restart and reports whether the request succeeded.
 */
namespace Interfaces.Core.SystemApi
{
    public interface ISystemRestartApi
    {
        bool RestartSystem();
    }
}
