/*
 * Integer parsing with a fallback value, and an in-place Fisher-Yates shuffle for lists.
 */
using System;
using System.Collections.Generic;

public static class Extentions
{
    // One generator for all shuffles, so two lists shuffled in quick succession get different orders.
    static readonly Random rng = new Random();

    public static int TryParseInt(this string s, int defaultResult = 0)
    {
        int result = defaultResult;
        if (!int.TryParse(s, out result)) result = defaultResult;
        return result;
    }
    
    public static void Shuffle<T>(this List<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            // k runs from 0 to n inclusive, so an element may stay where it is.
            int k = rng.Next(n + 1);    
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
