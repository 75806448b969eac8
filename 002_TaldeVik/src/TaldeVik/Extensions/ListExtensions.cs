/*
 * List helpers: ReplaceOrAppend puts an item in place of the first one that matches, or at the end.
 */
using System;
using System.Collections.Generic;

namespace TaldeVik.Extensions
{
    public static class ListExtensions
    {
        public static void ReplaceOrAppend<T>(this IList<T> list, Func<T, bool> match, T item)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (match(list[i]))
                {
                    list[i] = item;
                    return;
                }
            }
            list.Add(item);
        }
    }
}
