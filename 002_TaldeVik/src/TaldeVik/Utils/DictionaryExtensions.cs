/*
 * Dictionary helpers: AddAllKVPFrom copies every entry of another dictionary, replacing equal keys.
 */
using System.Collections.Generic;

namespace TaldeVik.Utils
{
    public static class DictionaryExtensions
    {
        public static void AddAllKVPFrom<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IDictionary<TKey, TValue> other)
        {
            if (other == null)
                return;
            foreach (var pair in other)
            {
                dictionary[pair.Key] = pair.Value;
            }
        }
    }
}
