/*
 * Tells whether a parsed INF document's driver can be installed, in blocking and asynchronous
 * forms.
 */
using System.Threading.Tasks;

namespace Interfaces.Core.Inf
{
    public interface IInfChecker
    {
        Task<bool> CanBeInstalledAsync(IInfDocument document);
        bool CanBeInstalled(IInfDocument document);
    }
}
