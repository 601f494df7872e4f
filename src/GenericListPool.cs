using System.Collections.Generic;

/// <summary>
/// Reusable lists for hot paths: GetList hands out an empty list (a recycled one when there is
/// one), RecycleList clears a list and keeps it for the next GetList.
/// </summary>
public static class GenericListPool<T>
{
    private static readonly Stack<List<T>> pool = new Stack<List<T>>();

    public static List<T> GetList()
    {
        return pool.Count > 0 ? pool.Pop() : new List<T>();
    }

    public static void RecycleList(List<T> list)
    {
        if (list == null || pool.Contains(list))
        {
            return;
        }
        list.Clear();
        pool.Push(list);
    }
}
