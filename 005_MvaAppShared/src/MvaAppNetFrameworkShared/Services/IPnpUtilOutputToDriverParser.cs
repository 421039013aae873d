using System.Collections.Generic;
using MvaAppNetFrameworkShared.Models;

namespace MvaAppNetFrameworkShared.Services
{
    public interface IPnpUtilOutputToDriverParser
    {
        /// <summary>
        /// Reads the blocks of "Key: value" lines that pnputil /enum-drivers prints. A block
        /// without a published name is skipped.
        /// </summary>
        IEnumerable<Driver> Parse(string pnpUtilOutput);
    }
}
