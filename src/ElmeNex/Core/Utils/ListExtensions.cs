using System;
using System.Collections.Generic;
using System.Reflection;

namespace ElmeNex.Core.Utils
{
    public static class ListExtensions
    {
        private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// A new list whose items are copies: ICloneable items are cloned, other objects are copied
        /// field by field, values and strings are taken as they are. Null gives null.
        /// </summary>
        public static List<T> CloneList<T>(IList<T> list)
        {
            if (list == null)
            {
                return null;
            }
            List<T> clone = new List<T>(list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                clone.Add(CloneItem(list[i]));
            }
            return clone;
        }

        private static T CloneItem<T>(T item)
        {
            if (item == null || item is string || item.GetType().IsValueType)
            {
                return item;
            }
            ICloneable cloneable = item as ICloneable;
            if (cloneable != null)
            {
                return (T)cloneable.Clone();
            }
            return (T)memberwiseClone.Invoke(item, null);
        }
    }
}
