/*
 * Holds what was parsed from one INF file, with its decoded target OS version. A document has only
 * its name until InitDocument fills every other property at once and marks it loaded.
 */
using System;
using System.Collections.Generic;
using Interfaces.Core.Inf;

namespace SetupRST.Tools.Inf
{
    public class InfDocument : IInfDocument
    {
        /// <summary>
        /// Until InitDocument runs, IsLoaded is false, references are null and DriverDate is
        /// DateTime.MinValue.
        /// </summary>
        public InfDocument(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public bool IsLoaded { get; private set; }
        public IEnumerable<string> DeviceIds { get; private set; }
        public Version DriverVersion { get; private set; }
        public DateTime DriverDate { get; private set; }
        public string ClassName { get; private set; }
        public Guid? ExtensionId { get; private set; }
        public string Path { get; private set; }
        public IEnumerable<string> DriverFiles { get; private set; }
        public string CatFile { get; private set; }
        public IInfTargetOsVersion TargetOsVersion { get; private set; }

        /// <summary>
        /// Stores the sequences by reference and sets IsLoaded last; a second call overwrites every
        /// value.
        /// </summary>
        public void InitDocument(IEnumerable<string> deviceIds, Version driverVersion, DateTime driverDate, string className, Guid? extensionId, string path, IEnumerable<string> driverFiles, string catFile, IInfTargetOsVersion targetOsVersion)
        {
            DeviceIds = deviceIds;
            DriverVersion = driverVersion;
            DriverDate = driverDate;
            ClassName = className;
            ExtensionId = extensionId;
            Path = path;
            DriverFiles = driverFiles;
            CatFile = catFile;
            TargetOsVersion = targetOsVersion;
            IsLoaded = true;
        }
    }

    /// <summary>
    /// A null number means that field was absent from the decoration; Architecture any means none
    /// was given.
    /// </summary>
    public class InfTargetOsVersion : IInfTargetOsVersion
    {
        public InfTargetOsArch Architecture { get; set; }
        public int? BuildNumber { get; set; }
        public int? MajorVersion { get; set; }
        public int? MinorVersion { get; set; }
        public int? ProductType { get; set; }
        public int? SuiteMask { get; set; }
    }
}
