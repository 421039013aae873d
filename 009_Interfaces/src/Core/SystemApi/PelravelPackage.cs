/*
 * Holds an installed package's name, product code, local package path and version, set once in the
 * constructor, and formats them as multi-line text.
 */
using System;

namespace Interfaces.Core.SystemApi
{
    /// <summary>
    /// Read-only description of an installed PELRAVEL product.
    /// </summary>
    public class PelravelPackage
    {
        public PelravelPackage(string name, string productCode, string localPackage, Version version)
        {
            this.Name = name;
            this.ProductCode = productCode;
            this.LocalPackage = localPackage;
            this.Version = version;
        }

        public string Name { get; }
        public string ProductCode { get; }
        public string UpgradeCode { get; }
        public string LocalPackage { get; }
        public Version Version { get; }

        /// <summary>
        /// Each value goes on its own line after a leading newline, and string.Format prints a null
        /// value as empty, so a missing Version prints as "Version: " with nothing after it.
        /// </summary>
        public override string ToString()
        {
            return string.Format("\nName: {0}\nProduct code: {1}\nUpgrade code: {2}\nLocal package: {3}\nVersion: {4}", this.Name, this.ProductCode, this.UpgradeCode, this.LocalPackage, this.Version);
        }
    }
}
