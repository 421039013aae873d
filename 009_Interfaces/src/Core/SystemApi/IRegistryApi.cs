/*
 * Reads and writes registry values addressed by root key, subkey and value name, with a default
 * value for reads and a value kind for writes that defaults to String.
 */
using System;

namespace Interfaces.Core.SystemApi
{
    public enum RegistryRootKeyName
    {
        CurrentUser,
        LocalMachine,
        ClassesRoot,
        Users,
        PerformanceData,
        CurrentConfig
    }
    /// <summary>
    /// The numbers match Microsoft.Win32.RegistryValueKind, where String is 1 and DWord is 4, so
    /// casting between the two enums keeps the meaning.
    /// </summary>
    public enum RegistryApiValueKind
    {
        String = 1,
        DWord = 4
    }

    public interface IRegistryApi
    {
        object GetValue(RegistryRootKeyName rootName, string subkeyName, string valueName, object defaultValue = null);

        void SetValue(RegistryRootKeyName rootName, string subkeyName, string valueName, object value, RegistryApiValueKind valueKind = RegistryApiValueKind.String);
    }
}
