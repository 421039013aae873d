using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Interfaces.Core.Hardware;

namespace Pelravel.Tests.SetupRST
{
    /// <summary>
    /// Stands in for the PnP device list, which comes from CIM (Microsoft.Management.Infrastructure,
    /// Windows only): a machine without devices.
    /// </summary>
    internal class NoPnpDevices : IHardwareChecker
    {
        public Task<IEnumerable<IDevice>> GetDevicesAsync() => Task.FromResult(Enumerable.Empty<IDevice>());
        public Task<IEnumerable<IDevice>> GetMatchedDevicesAsync(IEnumerable<string> deviceIds) => GetDevicesAsync();
        public IEnumerable<IDevice> GetMatchedDevices(IEnumerable<string> deviceIds) => Enumerable.Empty<IDevice>();
        public bool IsNgsaM10Detected() => false;
    }
}
