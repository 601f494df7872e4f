using System.Collections.Generic;

namespace ElmeNex.Core.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// True when both lists hold the same items the same number of times, in any order.
        /// </summary>
        public static bool ContainsTheSame<T>(this List<T> list, List<T> other)
        {
            if (list == null || other == null)
            {
                return list == other;
            }
            if (list.Count != other.Count)
            {
                return false;
            }
            List<T> remaining = new List<T>(other);
            foreach (T item in list)
            {
                if (!remaining.Remove(item))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
