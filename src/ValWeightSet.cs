/// <summary>
/// Weighted random picks from a set of ValWeight entries.
/// </summary>
public static class ValWeightSet
{
    /// <summary>
    /// Each entry wins with its share of the total weight, e.g. weights 1 and 3 give 25% and 75%.
    /// An empty set, or one with only zero weights, gives the default value.
    /// </summary>
    public static T GetRandom<T>(this ValWeight<T>[] set)
    {
        if (set == null)
        {
            return default(T);
        }

        float total = 0f;
        for (int i = 0; i < set.Length; i++)
        {
            total += set[i].weight;
        }
        if (total <= 0f)
        {
            return default(T);
        }

        float roll = UnityEngine.Random.value * total;
        for (int i = 0; i < set.Length; i++)
        {
            roll -= set[i].weight;
            if (roll < 0f)
            {
                return set[i].val;
            }
        }

        // Random.value can reach 1, which leaves the roll on the last weighted entry.
        for (int i = set.Length - 1; i >= 0; i--)
        {
            if (set[i].weight > 0f)
            {
                return set[i].val;
            }
        }
        return default(T);
    }
}
