/*
 * IsEmpty counts the sequence, so a sequence that is not a collection is enumerated in full.
 */
using System.Collections.Generic;
using System.Linq;

namespace Tools
{
    public static class EnumerableExtension
    {
        public static bool IsEmpty<T>(this IEnumerable<T> source) => source.Count() == 0;
    }
}
