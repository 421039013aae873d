/*
 * Lists present PnP devices through the CIM helper and filters them by device ids. ToDevice turns
 * each CIM instance into a Device with non-null id lists, and GetMatchedDevices keeps those whose
 * hardware or compatible ids meet the wanted set. IsNgsaM10Detected reuses that filter with the
 * ids given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Interfaces.Core.Cim;
using Interfaces.Core.Hardware;
using Microsoft.Management.Infrastructure;

namespace SetupRST.Tools.Hardware
{
    /// <summary>
    /// Present PnP devices from CIM Win32_PnPEntity; a device matches when one of its hardware or
    /// compatible ids is in the list (case-insensitive). The NGSA M10's device ids are given by the
    /// caller.
    /// </summary>
    public class HardwareChecker : IHardwareChecker
    {
        private readonly ICimHelper _cimHelper;
        private readonly IEnumerable<string> _ngsaM10DeviceIds;

        public HardwareChecker(ICimHelper cimHelper, IEnumerable<string> ngsaM10DeviceIds)
        {
            _cimHelper = cimHelper;
            _ngsaM10DeviceIds = ngsaM10DeviceIds;
        }

        /// <summary>
        /// Returns every enumerated device unfiltered.
        /// </summary>
        public async Task<IEnumerable<IDevice>> GetDevicesAsync()
        {
            return (await _cimHelper.EnumeratePnPEntityAsync()).Select(ToDevice).ToList();
        }

        public Task<IEnumerable<IDevice>> GetMatchedDevicesAsync(IEnumerable<string> deviceIds)
        {
            // Runs the synchronous enumeration on a pool thread.
            return Task.Run(() => GetMatchedDevices(deviceIds));
        }

        public IEnumerable<IDevice> GetMatchedDevices(IEnumerable<string> deviceIds)
        {
            // An empty list of ids gives an empty set, so nothing matches.
            var wanted = new HashSet<string>(deviceIds, StringComparer.OrdinalIgnoreCase);
            return _cimHelper.EnumeratePnPEntity().Select(ToDevice)
                .Where(device => device.HardwareIds.Concat(device.CompatibleIds).Any(wanted.Contains)).ToList();
        }

        /// <summary>
        /// True when at least one present device matches the ids given at construction.
        /// </summary>
        public bool IsNgsaM10Detected()
        {
            return GetMatchedDevices(_ngsaM10DeviceIds).Any();
        }

        /// <summary>
        /// A missing property, or a value of another type, becomes null for DeviceId and Name and
        /// an empty array for the id lists, so matching never meets a null list. Driver is left
        /// unset.
        /// </summary>
        private static IDevice ToDevice(CimInstance entity)
        {
            return new Device
            {
                DeviceId = entity.CimInstanceProperties["DeviceID"]?.Value as string,
                Name = entity.CimInstanceProperties["Name"]?.Value as string,
                HardwareIds = entity.CimInstanceProperties["HardwareID"]?.Value as string[] ?? new string[0],
                CompatibleIds = entity.CimInstanceProperties["CompatibleID"]?.Value as string[] ?? new string[0]
            };
        }
    }

    public class Device : IDevice
    {
        public IEnumerable<string> CompatibleIds { get; set; }
        public string DeviceId { get; set; }
        public IEnumerable<string> HardwareIds { get; set; }
        public string Name { get; set; }
        public IDriver Driver { get; set; }
        /// <summary>
        /// False until a caller assigns Driver.
        /// </summary>
        public bool HasDriver => Driver != null;
    }
}
