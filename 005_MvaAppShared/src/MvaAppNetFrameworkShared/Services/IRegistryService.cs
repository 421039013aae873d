using System.Collections.Generic;
using Microsoft.Win32;

namespace MvaAppNetFrameworkShared.Services
{
    /// <summary>
    /// Key paths are relative to the hive, as in RegistryConsts.
    /// </summary>
    public interface IRegistryService
    {
        /// <summary>
        /// Null when the key or the value does not exist.
        /// </summary>
        object GetValue(RegistryHive hive, string keyPath, string valueName);

        /// <summary>
        /// Value names and data of the key; empty when the key does not exist.
        /// </summary>
        IDictionary<string, object> GetValues(RegistryHive hive, string keyPath);

        /// <summary>
        /// Creates the key when it does not exist.
        /// </summary>
        void SetValue(RegistryHive hive, string keyPath, string valueName, object value, RegistryValueKind valueKind);

        /// <summary>
        /// Empty when the key does not exist.
        /// </summary>
        IEnumerable<string> GetSubKeyNames(RegistryHive hive, string keyPath);

        /// <summary>
        /// Deletes the key with all its subkeys; does nothing when it does not exist.
        /// </summary>
        void DeleteKey(RegistryHive hive, string keyPath);

        /// <summary>
        /// The key and its subtree as text in the .reg file layout. Throws RegistryException when
        /// the key does not exist.
        /// </summary>
        string ExportKey(RegistryHive hive, string keyPath);
    }
}
