/*
 * A detected hardware device with its identifiers, name and bound driver; HasDriver is read-only,
 * so the implementation decides when a driver counts as present.
 */
using System.Collections.Generic;

namespace Interfaces.Core.Hardware
{
    public interface IDevice
    {
        IEnumerable<string> CompatibleIds { get; set; }

        string DeviceId { get; set; }

        IEnumerable<string> HardwareIds { get; set; }
        string Name { get; set; }

        IDriver Driver { get; set; }

        bool HasDriver { get; }
    }
}
