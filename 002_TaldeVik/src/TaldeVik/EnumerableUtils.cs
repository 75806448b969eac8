/*
 * Sequence helpers: ToCommaSeparateList joins the items for log lines.
 */
using System.Collections.Generic;

namespace TaldeVik
{
    public static class EnumerableUtils
    {
        public static string ToCommaSeparateList<T>(this IEnumerable<T> items)
        {
            return items == null ? string.Empty : string.Join(", ", items);
        }
    }
}
