/*
 * Wraps CIM queries for the installer: opening a local session, listing Plug and Play devices and
 * signed drivers, finding recovery partitions, assigning, reading or removing their drive letters,
 * and restarting the machine. Each listing comes in blocking and asynchronous forms, except
 * recovery partitions, which are asynchronous only.
 */
using Microsoft.Management.Infrastructure;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Interfaces.Core.Cim
{
    public interface ICimHelper
    {
        CimSession CreateLocalSession();
        IEnumerable<CimInstance> EnumeratePnPEntity();
        Task<IEnumerable<CimInstance>> EnumeratePnPEntityAsync();
        IEnumerable<CimInstance> EnumerablePnPSignedDrivers();
        Task<IEnumerable<CimInstance>> EnumerablePnPSignedDriversAsync();
        Task<IEnumerable<CimInstance>> EnumerateRecoveryPartitionsAsync();
        bool AssignDriveLetter(CimInstance partition);
        char GetPartitionLetter(CimInstance partition, out bool driveLetterToRemove);
        bool RemoveDriveLetter(CimInstance partition, char driveLetter);
        bool SetPartitionsNoDefaultDriveLetter(CimInstance partition, bool newValue);
        void RestartSystem();
    }
}
