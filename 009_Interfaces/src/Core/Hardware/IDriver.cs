/*
 * The driver found on a device: version, provider name and a read-only flag computed by the
 * implementation.
 */
using System;

namespace Interfaces.Core.Hardware
{
    public interface IDriver
    {
        Version Version { get; set; }
        string DriverProviderName { get; set; }
        bool IsIntel { get; }
    }
}
