/*
 * Reports display panel features by scanning the subkey names of the DISPLAY device enumeration
 * under HKLM for hard-coded model substrings. Both checks read the registry again on every call
 * and share no state. Only the first also requires a Windows ReleaseId of at least 1809, and a
 * name containing "auo278e" can satisfy both.
 */
using System;
using System.Linq;
using Microsoft.Win32;

namespace API_Dynamic
{
    class HDR
    {
        internal static bool Check_True_Color_AdobeRGB()
        {
            // ReleaseId is read as text. A missing value gives the empty default, which fails the
            // IsNullOrWhiteSpace test below, so no subkey can then return true.
            String _win_version_id = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "ReleaseId", "").ToString();
            string basekeypath = @"SYSTEM\CurrentControlSet\Enum\DISPLAY";
            RegistryKey loadkeys = Registry.LocalMachine.OpenSubKey(basekeypath);
            string[] subkeyNames = loadkeys.GetSubKeyNames();  //SW50811_H
            loadkeys.Close();
            int subKeyCount = subkeyNames.Length;
            bool myResult = false;
            for (int i = 0; i < subKeyCount; i++)
            {
                try
                {
                    // Names are lower-cased before matching, so registry casing doesn't matter. A
                    // ReleaseId that double.Parse rejects throws inside this try and is swallowed,
                    // and the scan moves on to the next subkey.
                    if (subkeyNames[i].ToLowerInvariant().Contains("auo42eb") || subkeyNames[i].ToLowerInvariant().Contains("auo41eb") || subkeyNames[i].ToLowerInvariant().Contains("auo278e"))
                    {
                        if (!String.IsNullOrWhiteSpace(_win_version_id) && double.Parse(_win_version_id) >= 1809)
                        {
                            return true;
                        }

                    }
                }
                catch { }
            }
            return myResult;
        }
        internal static bool Check_MiniLED()
        {
            String _win_version_id = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "ReleaseId", "").ToString();
            string basekeypath = @"SYSTEM\CurrentControlSet\Enum\DISPLAY";
            RegistryKey loadkeys = Registry.LocalMachine.OpenSubKey(basekeypath);
            string[] subkeyNames = loadkeys.GetSubKeyNames();  //SW50811_H
            loadkeys.Close();
            int subKeyCount = subkeyNames.Length;
            bool myResult = false;
            for (int i = 0; i < subKeyCount; i++)
            {
                try
                {
                    // There is no Windows version check here, and the first matching subkey ends
                    // the scan.
                    if (subkeyNames[i].ToLowerInvariant().Contains("auo278e"))
                    {
                        return true;
                    }
                }
                catch { }
            }
            return myResult;
        }
    }
}
