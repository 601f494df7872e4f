namespace Core.Performance
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// A new array holding the items of the given one (none when it is null) followed by item.
        /// </summary>
        public static T[] AddItemToArray<T>(this T[] array, T item)
        {
            int length = array == null ? 0 : array.Length;
            T[] result = new T[length + 1];
            if (length > 0)
            {
                System.Array.Copy(array, result, length);
            }
            result[length] = item;
            return result;
        }
    }
}
