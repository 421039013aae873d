/*
 * Extension methods on strings that count space-separated words, compare and search ignoring case,
 * and split with empty pieces dropped. Each one returns a fixed value (-1, false or an empty
 * array) for a null receiver instead of calling into it. The contains checks build on
 * IgnoreCaseIndexOf.
 */
using System;

namespace TorvoLor
{
    public static class StringExtensions
    {
        public static int WordCount(this string str)
        {

            // Null gives -1, so it can be told apart from an empty or all-space string, which
            // gives 0. Example: "a  b " splits into ["a","b"], count 2. Only spaces separate
            // words.
            if (str == null)
            {
                return -1;
            }
            return str.SplitRemoveEmptyEntries(' ').Length;
        }

        public static bool IgnoreCaseEquals(this string str, string strToCompare)
        {
            if (str == null)
            {
                return false;
            }
            return str.Equals(strToCompare, StringComparison.OrdinalIgnoreCase);
        }

        public static int IgnoreCaseIndexOf(this string str, string strToSearch)
        {
            if (str == null)
            {
                return -1;
            }
            // This uses invariant-culture rules, while IgnoreCaseEquals compares ordinally.
            return str.IndexOf(strToSearch, StringComparison.InvariantCultureIgnoreCase);

        }

        public static string[] SplitRemoveEmptyEntries(this string str, params char[] separators)
        {
            if (str == null)
            {
                return (new string[] { });
            }
            return str.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        }

        public static bool IgnoreCaseContains(this string str, string[] strToSearch)
        {
            if (str == null)
            {
                return false;
            }
            // Starting at true makes an empty array return true. Every term must be found, and the
            // loop keeps checking after a miss.
            bool bFound = true;
            foreach (string strToSch in strToSearch)
            {
                if (str.IgnoreCaseIndexOf(strToSch) < 0)
                {
                    bFound = false;
                }
            }
            return bFound;
        }

        public static bool IgnoreCaseContains(this string str, string strToSearch)
        {
            if (str == null)
            {
                return false;
            }
            if (str.IgnoreCaseIndexOf(strToSearch) >= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
