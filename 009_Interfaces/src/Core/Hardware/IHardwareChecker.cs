/*
 * Lists the machine's devices, either all or only those matching given device IDs, and checks for
 * particular hardware; IDiscreteNgsaChecker is a separate single check. SataControllerMode has two
 * modes, with Ahci as 0, the default value.
 */
using System.Collections.Generic;
using Interfaces.Core.Inf;
using Interfaces.Core.Driver;
using Interfaces.Core.DriverInjection;
using System.Threading.Tasks;

namespace Interfaces.Core.Hardware
{
    public interface IHardwareChecker
    {
        Task<IEnumerable<IDevice>> GetDevicesAsync();
        Task<IEnumerable<IDevice>> GetMatchedDevicesAsync(IEnumerable<string> deviceIds);
        IEnumerable<IDevice> GetMatchedDevices(IEnumerable<string> deviceIds);
        bool IsNgsaM10Detected();
    }

    public interface IDiscreteNgsaChecker
    {
        bool IsDiscreteNgsaPresent();
    }

    public enum SataControllerMode
    {
        Ahci,
        Raid
    }
}
