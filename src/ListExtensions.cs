/*
 * Extension helpers on List<T> for picking a random element, stripping nulls in place and reading
 * the last element.
 */
using System.Collections.Generic;
using UnityEngine;


public static class ListExtensions
{
    public static T RandomItem<T>(this List<T> list)
    {
        if (list.Count == 0)
            return default;

        return list[Random.Range(0, list.Count)];
    }

    public static int CheckEmptyItems<T>(this List<T> list)
    {
        int emptyCount = 0;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null)
            {
                list.RemoveAt(i);
                // Stepping back rechecks index i, which now holds the element that followed the
                // removed one.
                i--;
                emptyCount++;
            }
        }

        return emptyCount;
    }

    public static T LastItem<T>(this List<T> list)
    {
        return list[list.Count - 1];
    }
}
