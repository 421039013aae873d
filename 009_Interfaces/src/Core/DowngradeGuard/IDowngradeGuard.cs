/*
 * Decides whether installing over a given installed version is allowed, in blocking and
 * asynchronous forms. The flags enum's only member is None, equal to 0, so it defines no feature
 * bits.
 */
using System;
using System.Threading.Tasks;

namespace Interfaces.Core.DowngradeGuard
{
    [Flags]
    public enum DowngradeRequiredFeatures
    {
        None = 0,
    }

    public interface IDowngradeGuard
    {
        void Install();
        Task InstallAsync();
        bool IsAllowed(Version installedVersion);
        Task<bool> IsAllowedAsync(Version installedVersion);
    }
}
