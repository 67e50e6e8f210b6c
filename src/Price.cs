/*
 * A list of currency amounts that can hold several entries of one type until Fold merges them by
 * summing. Set and Add(Price) fold, while the single-entry Add appends and only drops zero
 * amounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Price
{
    [SerializeField]
    private List<CcyAmount> currency = new List<CcyAmount>();
    public List<CcyAmount> Amounts
    {
        get { return currency; }
    }

    /// <summary>
    /// Rounds each amount up in place, e.g. 10 at scale 0.25 becomes 3.
    /// </summary>
    public void Scale(float scale)
    {
        foreach (var amount in Amounts)
        {
            amount.amount = Mathf.CeilToInt(amount.amount * scale);
        }
    }

    /// <summary>
    /// Builds new entries and leaves this price unchanged.
    /// </summary>
    public Price GetScaled(float scale)
    {
        var c = Amounts.Select(x =>
        {
            var a = new CcyAmount();
            a.type = x.type;
            a.amount = Mathf.CeilToInt(x.amount * scale);
            return a;
        }).ToList();

        var p = new Price();
        p.currency = c;

        return p;
    }

    public void Add(CcyType type, int amount)
    {
        var val = new CcyAmount();
        val.type = type;
        val.amount = amount;

        Add(val);
    }

    public void Set(CcyType type, int amount)
    {
        Fold();
        // Folding first leaves one entry per type, so setting it replaces the whole total for that
        // type.
        var el = currency.Find(x => x.type == type);
        if(el != null)
        {
            el.amount = amount;
        }
        else
        {
            Add(type, amount);
        }
    }

    public void Add(CcyAmount ccy)
    {
        if(ccy.amount == 0)
            return;

        currency.Add(ccy);
    }

    public void Add(Price other)
    {
        // Merges totals: {Coins 5} plus {Coins 3, Gems 1} folds to {Coins 8, Gems 1}.
        currency = currency.Concat(other.currency).ToList();
        Fold();
    }

    public int GetAmount(CcyType type)
    {
        // Reads the first entry of the type, or 0 when there is none.
        var item = Amounts.Find(x => x.type == type);
        return (item == null) ? 0 : item.amount;
    }

    public bool IsEmpty()
    {
        // Entries that are zero or negative count as empty.
        return currency == null || currency.Count == 0 || !currency.Any(x => x.amount > 0);
    }

    private void Fold()
    {
        currency = currency
                    .OrderBy(x => x.type)
                    .GroupBy(x => x.type)
                    .Select(c =>
                    {
                        var r = new CcyAmount();
                        r.type = c.Key;
                        r.amount = c.Sum(x => x.amount);

                        return r;
                    })
                    .ToList();
    }
}
