using Interfaces.Core;
using Interfaces.Core.SystemApi;
using Microsoft.Win32;

namespace SetupRST.Tools.SystemApi
{
    /// <summary>
    /// IRegistryApi over Microsoft.Win32; RegistryApiValueKind has the numbers of RegistryValueKind.
    /// </summary>
    public class RegistryApi : IRegistryApi
    {
        public object GetValue(RegistryRootKeyName rootName, string subkeyName, string valueName, object defaultValue = null)
        {
            // OpenSubKey opens read-only and gives null for a missing subkey, so a missing key
            // returns defaultValue instead of throwing.
            using(var key = GetRootKey(rootName).OpenSubKey(subkeyName))
            {
                return key == null ? defaultValue : key.GetValue(valueName, defaultValue);
            }
        }

        public void SetValue(RegistryRootKeyName rootName, string subkeyName, string valueName, object value, RegistryApiValueKind valueKind = RegistryApiValueKind.String)
        {
            // CreateSubKey opens the key writable when it exists and creates it and any missing
            // parents otherwise.
            using(var key = GetRootKey(rootName).CreateSubKey(subkeyName))
            {
                key.SetValue(valueName, value, (RegistryValueKind)valueKind);
            }
        }

        private static RegistryKey GetRootKey(RegistryRootKeyName rootName)
        {
            switch(rootName)
            {
            case RegistryRootKeyName.CurrentUser:
                return Registry.CurrentUser;
            case RegistryRootKeyName.LocalMachine:
                return Registry.LocalMachine;
            case RegistryRootKeyName.ClassesRoot:
                return Registry.ClassesRoot;
            case RegistryRootKeyName.Users:
                return Registry.Users;
            case RegistryRootKeyName.PerformanceData:
                return Registry.PerformanceData;
            case RegistryRootKeyName.CurrentConfig:
                return Registry.CurrentConfig;
            default:
                // A value outside the six listed names throws rather than falling back to a root.
                throw new SetupException(InternalErrorCode.SystemApi_UnexpectedEnumValue);
            }
        }
    }
}
