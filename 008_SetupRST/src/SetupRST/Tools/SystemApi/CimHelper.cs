using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Interfaces.Core;
using Interfaces.Core.Cim;
using Microsoft.Management.Infrastructure;

namespace SetupRST.Tools.SystemApi
{
    /// <summary>
    /// CIM queries on the local machine (root\cimv2). The recovery-partition members belong to the
    /// driver injection, which this setup does not run.
    /// </summary>
    public class CimHelper : ICimHelper
    {
        private const string _namespace = @"root\cimv2";
        private const string _dialect = "WQL";

        public CimSession CreateLocalSession()
        {
            try
            {
                // A null computer name opens a session on the local machine.
                return CimSession.Create(null);
            }
            catch(CimException ex)
            {
                throw new SetupException(InternalErrorCode.CimHelper_CreatingCimSessionFailed, ex);
            }
        }

        /// <summary>
        /// Each query opens and disposes its own session.
        /// </summary>
        public IEnumerable<CimInstance> EnumeratePnPEntity()
        {
            return Query("SELECT * FROM Win32_PnPEntity");
        }

        public Task<IEnumerable<CimInstance>> EnumeratePnPEntityAsync()
        {
            return Task.Run(() => EnumeratePnPEntity());
        }

        public IEnumerable<CimInstance> EnumerablePnPSignedDrivers()
        {
            return Query("SELECT * FROM Win32_PnPSignedDriver");
        }

        public Task<IEnumerable<CimInstance>> EnumerablePnPSignedDriversAsync()
        {
            return Task.Run(() => EnumerablePnPSignedDrivers());
        }

        /// <summary>
        /// This member and the partition members below throw on every call.
        /// </summary>
        public Task<IEnumerable<CimInstance>> EnumerateRecoveryPartitionsAsync()
        {
            throw new NotSupportedException("Recovery partitions are used only by the driver injection.");
        }

        public bool AssignDriveLetter(CimInstance partition)
        {
            throw new NotSupportedException("Recovery partitions are used only by the driver injection.");
        }

        public char GetPartitionLetter(CimInstance partition, out bool driveLetterToRemove)
        {
            throw new NotSupportedException("Recovery partitions are used only by the driver injection.");
        }

        public bool RemoveDriveLetter(CimInstance partition, char driveLetter)
        {
            throw new NotSupportedException("Recovery partitions are used only by the driver injection.");
        }

        public bool SetPartitionsNoDefaultDriveLetter(CimInstance partition, bool newValue)
        {
            throw new NotSupportedException("Recovery partitions are used only by the driver injection.");
        }

        /// <summary>
        /// Win32_OperatingSystem.Reboot; a non-zero return value or a CIM error is CimHelper_RestartFailed.
        /// </summary>
        public void RestartSystem()
        {
            try
            {
                using(var session = CreateLocalSession())
                {
                    // First() throws InvalidOperationException when no instance comes back, and
                    // the CimException catch does not cover that.
                    var os = session.QueryInstances(_namespace, _dialect, "SELECT * FROM Win32_OperatingSystem").First();
                    var result = session.InvokeMethod(os, "Reboot", new CimMethodParametersCollection());
                    // Reboot returns an unsigned status, and only 0 counts as accepted.
                    if(Convert.ToUInt32(result.ReturnValue.Value) != 0)
                    {
                        throw new SetupException(InternalErrorCode.CimHelper_RestartFailed);
                    }
                }
            }
            catch(CimException ex)
            {
                throw new SetupException(InternalErrorCode.CimHelper_RestartFailed, ex);
            }
        }

        private IEnumerable<CimInstance> Query(string query)
        {
            try
            {
                using(var session = CreateLocalSession())
                {
                    // ToList runs the query while the session is open. A lazy sequence would be
                    // enumerated after the session had been disposed.
                    return session.QueryInstances(_namespace, _dialect, query).ToList();
                }
            }
            catch(CimException ex)
            {
                // Only CimException is wrapped. A failed session creation already arrives as
                // CreatingCimSessionFailed and passes through unchanged.
                throw new SetupException(InternalErrorCode.CimHelper_EnumerationFailed, ex);
            }
        }
    }
}
