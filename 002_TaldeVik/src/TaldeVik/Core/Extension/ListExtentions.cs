using System.Collections.Generic;

namespace TaldeVik.Core.Extension
{
    public static class ListExtentions
    {
        /// <summary>
        /// Takes a range from the list and returns a new list.  Ceils out the upper value of the getrange
        /// if the index + count value exceeds the list count
        /// </summary>
        public static List<T> GetRangeWithCeil<T>(this List<T> list, int index, int count)
        {
            if (index < 0)
            {
                throw new System.ArgumentOutOfRangeException("index");
            }
            if (count < 0)
            {
                throw new System.ArgumentOutOfRangeException("count");
            }
            if (list.Count - index < count)
            {
                count = list.Count - index;
            }
            return list.GetRange(index, count);
        }
    }
}
