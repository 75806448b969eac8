using System;
using System.Collections.Generic;

namespace TaldeVik
{
    /// <summary>
    /// Helper class for filtering content based on a predicate,
    /// </summary>
    /// <typeparam name="T">The type of the content</typeparam>
    public class ContentFilter<T>
    {
        private List<Func<T, bool>> filters = new List<Func<T, bool>>();

        /// <summary>
        /// Apply a predicate to filter objects of type T
        /// </summary>
        /// <param name="predicate"></param>
        public void AddPredicate(Func<T, bool> predicate)
        {
            filters.Add(predicate);
        }

        /// <summary>
        /// Returns whether the object passes all filter predicates
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool PassesFilter(T value)
        {
            foreach (var filter in filters)
            {
                if (!filter.Invoke(value))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Takes a list of items and returns an enumerator with items that pass the filters
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public IEnumerable<T> GetFiltered(IEnumerable<T> values)
        {
            foreach (var value in values)
            {
                if (PassesFilter(value))
                {
                    yield return value;
                }
            }
        }
    }
}
