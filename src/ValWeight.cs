using System;

/// <summary>
/// A value with its pick weight. Serialized through a concrete subclass per value type, e.g.
/// ValWeightChest or ValWeightEnemy.
/// </summary>
[Serializable]
public class ValWeight<T>
{
    public T val;
    public float weight;
}
