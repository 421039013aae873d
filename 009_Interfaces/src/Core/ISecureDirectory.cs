/*
 * A directory exposed as a path and DirectoryInfo; it is IDisposable, so its owner must dispose
 * it.
 */
using System;
using System.IO;

namespace Interfaces.Core
{
    public interface ISecureDirectory : IDisposable
    {
        string SecurePath { get; }
        DirectoryInfo DirectoryInfo { get; }
    }
}
