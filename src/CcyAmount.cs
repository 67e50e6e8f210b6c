using System;

/// <summary>
/// One currency entry of a price or reward: how much of which currency.
/// </summary>
[Serializable]
public class CcyAmount
{
    public CcyType type;
    public int amount;
}
