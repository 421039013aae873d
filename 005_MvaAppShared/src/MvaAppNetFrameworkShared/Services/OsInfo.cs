/*
 * Reads the user name, machine name and OS version string from System.Environment on every access.
 */
using System;

namespace MvaAppNetFrameworkShared.Services
{
    public class OsInfo : IOsInfo
    {
        public string UserName => Environment.UserName;

        public string MachineName => Environment.MachineName;

        public string OsVersion => Environment.OSVersion.VersionString;
    }
}
