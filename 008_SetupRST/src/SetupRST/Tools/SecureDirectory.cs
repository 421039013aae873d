using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Interfaces.Core;
using Interfaces.Core.SystemApi;

namespace SetupRST.Tools
{
    /// <summary>
    /// Creates the directory at the given path; on Windows only SYSTEM and the administrators keep
    /// access to it. Dispose deletes it; there is no finalizer, so an undisposed directory stays.
    /// </summary>
    public class SecureDirectory : ISecureDirectory
    {
        private readonly IFileSystem _fileSystem;

        public SecureDirectory(string path, IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
            SecurePath = path;
            try
            {
                if(Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    var security = CreateSecurity();
                    DirectoryInfo = _fileSystem.Directory.CreateDirectory(path, security);
                    // An existing directory keeps its old ACL on creation, so it is set again.
                    _fileSystem.Directory.SetAccessControl(path, security);
                }
                else
                {
                    DirectoryInfo = _fileSystem.Directory.CreateDirectory(path);
                }
            }
            catch(Exception ex)
            {
                throw new SetupException(InternalErrorCode.SecureDirectory_CreatingSecureDirFailed, ex);
            }
        }

        public string SecurePath { get; }

        public DirectoryInfo DirectoryInfo { get; }

        public void Dispose()
        {
            if(_fileSystem.Directory.Exists(SecurePath))
            {
                _fileSystem.Directory.Delete(SecurePath, true);
            }
        }

        private static DirectorySecurity CreateSecurity()
        {
            var security = new DirectorySecurity();
            security.SetAccessRuleProtection(true, false);
            var inheritance = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
            foreach(var sid in new[] { WellKnownSidType.LocalSystemSid, WellKnownSidType.BuiltinAdministratorsSid })
            {
                security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(sid, null),
                    FileSystemRights.FullControl, inheritance, PropagationFlags.None, AccessControlType.Allow));
            }

            return security;
        }
    }
}
