/*
 * Reads, writes, lists, deletes and exports registry keys under a hive in the default registry
 * view. Read methods open the key read-only through openKey and treat a missing key as empty: a
 * null value, an empty dictionary or an empty name list. SetValue creates the key path as needed.
 * ExportKey walks the key tree depth first and writes it in the .reg text layout, with formatValue
 * turning each value into its text form.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using MvaAppShared.Exceptions;

namespace MvaAppNetFrameworkShared.Services
{
    public class RegistryService : IRegistryService
    {
        #region IRegistryService members

        public object GetValue(RegistryHive hive, string keyPath, string valueName)
        {
            using (var key = openKey(hive, keyPath))
            {
                return key?.GetValue(valueName);
            }
        }

        public IDictionary<string, object> GetValues(RegistryHive hive, string keyPath)
        {
            using (var key = openKey(hive, keyPath))
            {
                // Each value is read while the key is still open, because ToDictionary runs at
                // once and the key is not used after disposal.
                return key?.GetValueNames().ToDictionary(x => x, x => key.GetValue(x)) ?? new Dictionary<string, object>();
            }
        }

        public void SetValue(RegistryHive hive, string keyPath, string valueName, object value, RegistryValueKind valueKind)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (var key = baseKey.CreateSubKey(keyPath))
            {
                // CreateSubKey opens the key if it exists, or creates every missing level of the
                // path, and returns it writable.
                if (key == null)
                {
                    throw new RegistryException($"Cannot create registry key {keyPath}");
                }

                key.SetValue(valueName, value, valueKind);
            }
        }

        public IEnumerable<string> GetSubKeyNames(RegistryHive hive, string keyPath)
        {
            using (var key = openKey(hive, keyPath))
            {
                return key?.GetSubKeyNames() ?? new string[0];
            }
        }

        public void DeleteKey(RegistryHive hive, string keyPath)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            {
                // With false, a missing key is not an error, so deleting twice does no harm; the
                // whole subtree goes with the key.
                baseKey.DeleteSubKeyTree(keyPath, false);
            }
        }

        public string ExportKey(RegistryHive hive, string keyPath)
        {
            using (var key = openKey(hive, keyPath))
            {
                if (key == null)
                {
                    throw new RegistryException($"Registry key {keyPath} does not exist");
                }

                var result = new StringBuilder();
                // exportKey appends this key, then every subkey below it that can be opened.
                exportKey(key, result);
                return result.ToString();
            }
        }

        #endregion

        #region Private methods

        private static RegistryKey openKey(RegistryHive hive, string keyPath)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            {
                return baseKey.OpenSubKey(keyPath);
            }
        }

        private static void exportKey(RegistryKey key, StringBuilder result)
        {
            result.AppendLine($"[{key.Name}]");
            foreach (var valueName in key.GetValueNames())
            {
                // The unnamed default value is written as @ and others as quoted names; e.g. the
                // name Path gives "Path"=...
                var name = valueName == string.Empty ? "@" : $"\"{valueName}\"";
                // DoNotExpandEnvironmentNames keeps %VAR% text in expandable strings as stored
                // instead of expanding it.
                result.AppendLine($"{name}={formatValue(key.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames), key.GetValueKind(valueName))}");
            }

            // A blank line ends each key's block before its subkeys follow.
            result.AppendLine();
            foreach (var subKeyName in key.GetSubKeyNames())
            {
                using (var subKey = key.OpenSubKey(subKeyName))
                {
                    // A subkey that cannot be opened gives null and is left out of the export.
                    if (subKey != null)
                    {
                        exportKey(subKey, result);
                    }
                }
            }
        }

        private static string formatValue(object value, RegistryValueKind valueKind)
        {
            switch (valueKind)
            {
                case RegistryValueKind.DWord:
                    // Eight zero-padded hex digits; e.g. 255 gives dword:000000ff.
                    return $"dword:{(int)value:x8}";
                case RegistryValueKind.QWord:
                    return $"qword:{(long)value:x16}";
                case RegistryValueKind.Binary:
                    // Each byte becomes two hex digits joined by commas; e.g. {1, 171} gives
                    // hex:01,ab.
                    return "hex:" + string.Join(",", ((byte[])value).Select(x => x.ToString("x2")));
                case RegistryValueKind.MultiString:
                    // The strings are joined by a literal backslash-zero pair inside one quoted
                    // string; e.g. {a, b} gives "a\0b".
                    return $"\"{string.Join("\\0", (string[])value)}\"";
                default:
                    // Backslashes are doubled before quotes are escaped, so the backslashes added
                    // for quotes are not doubled again; e.g. C:\x gives "C:\\x".
                    return $"\"{value.ToString().Replace("\\", "\\\\").Replace("\"", "\\\"")}\"";
            }
        }

        #endregion
    }
}
