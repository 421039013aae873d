using System.Collections.Generic;
using MvaAppApiShared.Settings;

namespace MvaAppApiShared.Services
{
    public interface IModelsConfigValidator
    {
        /// <summary>
        /// True when there is at least one entry, every entry has an app and a model with a GUID
        /// and a language, and all entries share one language. With logErrors each reason for
        /// rejecting is logged.
        /// </summary>
        bool ValidateModelsConfiguration(IEnumerable<MvaAppConfiguration> appsConfiguration, bool logErrors);
    }
}
