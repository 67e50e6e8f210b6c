using System;
using UnityEngine;

/// <summary>
/// An inclusive integer range, e.g. 2..5 rolls 2, 3, 4 or 5.
/// </summary>
[Serializable]
public class MinMax
{
    public int min;
    public int max;

    public MinMax(int min, int max)
    {
        this.min = min;
        this.max = max;
    }

    public int GetRandom()
    {
        // The integer Range excludes its maximum, so max + 1 keeps max itself reachable.
        return UnityEngine.Random.Range(min, max + 1);
    }
}
