/*
 * Hands out the integers 0 to max-1 without repeats, refilling the pool once it is exhausted; max
 * must be positive, because an empty pool cannot be indexed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShuffleInt
{
    private int max;
    private List<int> shuffle = new List<int>();
    public ShuffleInt(int newMax)
    {
        max = newMax;

        Populate();
    }

    public int Next()
    {
        if (shuffle.Count <= 0)
        {
            Populate();
        }

        int next = shuffle.ToArray()[UnityEngine.Random.Range(0, shuffle.Count)];
        shuffle.Remove(next);

        return next;
    }

    /// <summary>
    /// Takes the smallest remaining value, since Populate adds values in ascending order and Remove
    /// keeps the order of the rest.
    /// </summary>
    public int First()
    {
        if (shuffle.Count <= 0)
        {
            Populate();
        }

        int next = shuffle.ToArray()[0];
        shuffle.Remove(next);

        return next;
    }

    /// <summary>
    /// Removing a value excludes it until the next refill; it returns false if the value was
    /// already drawn.
    /// </summary>
    public bool Remove(int value)
    {
        return shuffle.Remove(value);
    }

    private void Populate()
    {
        for (int i = 0; i < max; i++)
        {
            shuffle.Add(i);
        }
    }
}
