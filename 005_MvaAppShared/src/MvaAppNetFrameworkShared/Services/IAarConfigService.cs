using System.Collections.Generic;
using MvaAppApiShared.Settings;

namespace MvaAppNetFrameworkShared.Services
{
    public interface IAarConfigService
    {
        /// <summary>
        /// The ForceUseAarConfig registry value: AAR uses the config file instead of the
        /// production apps while it is 1.
        /// </summary>
        bool IsAarConfigUseForced { get; set; }

        string AarConfigFilePath { get; }

        /// <summary>
        /// The apps in the AAR config file; null when there is no file. Entries whose app is not
        /// known are left out.
        /// </summary>
        IEnumerable<MvaAppConfiguration> ReadAarConfig();

        void WriteAarConfig(IEnumerable<MvaAppConfiguration> appsConfiguration);
    }
}
