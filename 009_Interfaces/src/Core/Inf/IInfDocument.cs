/*
 * The metadata of a parsed INF file: device IDs, driver version and date, class, optional
 * extension ID, path, driver files, catalog file and target OS. Every property is read-only, and
 * InitDocument takes a value for each data property except Name in a single call, while IsLoaded
 * reports whether the document holds data.
 */
using System;
using System.Collections.Generic;

namespace Interfaces.Core.Inf
{
    public interface IInfDocument
    {
        string Name { get; }
        bool IsLoaded { get; }
        IEnumerable<string> DeviceIds { get; }
        Version DriverVersion { get; }
        DateTime DriverDate { get; }
        string ClassName { get; }
        Guid? ExtensionId { get; }
        string Path { get; }
        IEnumerable<string> DriverFiles { get; }
        string CatFile { get; }
        IInfTargetOsVersion TargetOsVersion { get; }
        void InitDocument(IEnumerable<string> deviceIds, Version driverVersion, DateTime driverDate, string className, Guid? extensionId, string path, IEnumerable<string> driverFiles, string catFile, IInfTargetOsVersion targetOsVersion);
    }
}
