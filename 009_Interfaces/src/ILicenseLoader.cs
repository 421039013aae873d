/*
 * Loads the license text asynchronously; LicenseContent holds the loaded text.
 */
using System.Threading.Tasks;

namespace Interfaces
{
    public interface ILicenseLoader
    {
        Task LoadLicenseAsync();
        string LicenseContent { get; }
    }
}
