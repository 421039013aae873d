using System.Collections.Generic;
using MvaAppApiShared.Settings;

namespace MvaAppNetFrameworkShared.Models
{
    public class AppConfigurationContext
    {
        public bool UseProductionApps { get; set; }

        /// <summary>
        /// The test apps' configuration; null when UseProductionApps is set.
        /// </summary>
        public IEnumerable<MvaAppConfiguration> AppsConfiguration { get; set; }
    }
}
