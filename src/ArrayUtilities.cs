/*
 * Extension helpers that fill every slot of an array with one value, or flatten a jagged array
 * into one array in row order.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ArrayUtilities
{
	public static void Populate<T> (this T[] arr, T value)
	{
		for (int i = 0; i < arr.Length; i++)
		{
			arr[i] = value;
		}
	}

    /// <summary>
    /// For example, {{1,2},{},{3}} becomes {1,2,3}, and empty inner arrays add nothing.
    /// </summary>
    public static T[] FlattenArray<T>(this T[][] array)
    {
        List<T> list = new List<T>();
        foreach (var innerArray in array)
        {
            foreach (var item in innerArray)
                list.Add(item);
        }
        return list.ToArray();
    }
}
