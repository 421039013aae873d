/*
 * Turns pnputil's text listing into Driver objects. It splits the listing into blocks separated by
 * blank lines, reads each block's lines as key/value pairs and keeps only blocks that have a
 * published name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MvaAppNetFrameworkShared.Models;

namespace MvaAppNetFrameworkShared.Services
{
    public class PnpUtilOutputToDriverParser : IPnpUtilOutputToDriverParser
    {
        #region IPnpUtilOutputToDriverParser members

        /// <summary>
        /// The split pattern allows whitespace on the blank line and accepts both CRLF and LF line
        /// endings.
        /// </summary>
        public IEnumerable<Driver> Parse(string pnpUtilOutput)
        {
            // Blocks are separated by blank lines; the first one is pnputil's title.
            return Regex.Split(pnpUtilOutput, @"\r?\n\s*\r?\n")
                .Select(parseBlock)
                .Where(x => x != null)
                .ToArray();
        }

        #endregion

        #region Private methods

        private static Driver parseBlock(string block)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Splitting on LF alone leaves CR at line ends; the Trim calls below remove it.
            foreach (var line in block.Split('\n'))
            {
                // Split at the first colon only, so a value keeps any colons it has.
                var parts = line.Split(new[] { ':' }, 2);
                if (parts.Length == 2)
                {
                    // Keys are case-insensitive and a repeated key keeps its last value; for
                    // example "Original Name:  foo.inf" stores "foo.inf" under "Original Name".
                    values[parts[0].Trim()] = parts[1].Trim();
                }
            }

            string get(string key) => values.TryGetValue(key, out var value) ? value : null;

            if (string.IsNullOrEmpty(get("Published Name")))
            {
                // Drops blocks such as the title and any trailing text that carry no published
                // name.
                return null;
            }

            return new Driver()
            {
                PublishedName = get("Published Name"),
                OriginalName = get("Original Name"),
                ProviderName = get("Provider Name"),
                ClassName = get("Class Name"),
                ClassGuid = get("Class GUID"),
                DriverVersion = get("Driver Version"),
                SignerName = get("Signer Name")
            };
        }

        #endregion
    }
}
