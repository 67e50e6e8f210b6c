/*
 * Bundles what one reward grants: a part, a price and lists of contract and consumable ids. Each
 * No* flag treats null and empty alike, and IsEmpty is true only when all four are.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Reward
{
    public PartInstance part;
    public Price currency = new Price();
    public List<string> contracts = new List<string>();
    public List<string> consumables = new List<string>();

    public bool NoContracts
    {
        get
        {
            return contracts == null || contracts.Count == 0;
        }
    }

    public bool NoCcy
    {
        get
        {
            return currency == null || currency.IsEmpty();
        }
    }

    public bool NoPart
    {
        get
        {
            // A part whose Info is null counts as no part.
            return part == null || part.Info == null;
        }
    }

    public bool NoConsumables
    {
        get
        {
            return consumables == null || consumables.Count == 0;
        }
    }

    public bool IsEmpty()
    {
        return NoCcy && NoContracts && NoPart && NoConsumables;
    }
}
