/*
 * Random selection helpers for arrays, plus a helper that collects a Transform's direct children.
 * RandomItem does the picking for both RandomArray overloads, and they allow or forbid repeats
 * depending on how many distinct values the source holds.
 */
using System;
using System.Linq;
using UnityEngine;

public static class ArrayExtensions
{
    /// <summary>
    /// Picks uniformly because the int overload of Random.Range excludes its upper bound, so
    /// indices run from 0 to Length-1. An empty array gets index 0, which throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static T RandomItem<T>(this T[] array)
    {
        return array[UnityEngine.Random.Range(0, array.Length)];
    }
    public static T[] RandomArray<T>(this T[] array, int count)
    {
        T[] result = new T[count];
        bool unique = count < array.Distinct().Count();
        for (int i = 0; i < count; i++)
        {
            // Unique picks only when count is under the number of distinct values; otherwise
            // repeats are allowed so the loop always ends. Only the slots filled so far count.
            if (unique)
            {
                T t = array.RandomItem();
                while (Array.IndexOf(result, t, 0, i) >= 0)
                    t = array.RandomItem();
                result[i] = t;
            }
            else
            {
                result[i] = array.RandomItem();
            }
        }

        return result;
    }
    public static T[] RandomArray<T>(this T[] array, int count, bool canRepeat)
    {
        T[] result = new T[count];
        bool unique = count < array.Distinct().Count();
        for (int i = 0; i < count; i++)
        {
            if (unique)
            {
                T t = array.RandomItem();
                // canRepeat only matters when unique picks are possible. With false this overload
                // behaves like the two-argument one; with true every slot is an independent pick.
                if (!canRepeat)
                    while (Array.IndexOf(result, t, 0, i) >= 0)
                        t = array.RandomItem();
                result[i] = t;
            }
            else
            {
                result[i] = array.RandomItem();
            }
        }

        return result;
    }

    public static bool Contains<T>(this T[] array,T obj)
    {
        foreach (T v in array)
        {
            // Null elements are skipped, so searching for null returns false even when the array
            // holds nulls.
            if (v!=null && v.Equals(obj))
                return true;
        }
        return false;
    }

    public static Transform[] Childs(this Transform transform)
    {
        Transform[] t = new Transform[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            t[i] = transform.GetChild(i);
        }
        return t;
    }
}
