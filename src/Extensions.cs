/*
 * Adds a seeded, in-place Fisher-Yates shuffle for lists.
 */
using System;
using System.Collections.Generic;

public static class Extensions
{
    // Fisher-Yates RNG from http://answers.unity3d.com/questions/486626/can-you-shuffle-a-list.html
    private static System.Random rng = new System.Random();
    public static void Shuffle<T>(this IList<T> list, int _seed)
    {
		// Reseeding on every call makes the order reproducible: the same seed and list length give
		// the same permutation.
		rng = new System.Random(_seed);
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
