/*
 * Checks Price arithmetic: scaling rounds up, GetScaled returns a scaled copy while Scale changes
 * the price itself, adding prices merges amounts of the same currency, Set replaces them, and zero
 * amounts are dropped so that a price with nothing above zero is empty.
 */
using Xunit;

public class PriceTests
{
    static Price Make(params int[] typeAndAmount)
    {
        var p = new Price();
        // Arguments are read in pairs of currency type and amount, so their count must be even.
        for (int i = 0; i < typeAndAmount.Length; i += 2)
        {
            p.Add((CcyType)typeAndAmount[i], typeAndAmount[i + 1]);
        }
        return p;
    }

    [Fact]
    public void ScaleRoundsUpAndGetScaledLeavesThePriceAlone()
    {
        var p = Make((int)CcyType.Coins, 3);
        var half = p.GetScaled(0.5f);
        // 3 × 0.5 = 1.5 rounds up to 2.
        Assert.Equal(2, half.GetAmount(CcyType.Coins));
        Assert.Equal(3, p.GetAmount(CcyType.Coins));
        p.Scale(0.5f);
        Assert.Equal(2, p.GetAmount(CcyType.Coins));
    }

    [Fact]
    public void AddingPricesSumsEachTypeAndSetReplacesTheWholeAmount()
    {
        var p = Make((int)CcyType.Coins, 5, (int)CcyType.Coins, 7);
        Assert.Equal(5, p.GetAmount(CcyType.Coins));
        p.Add(Make((int)CcyType.Coins, 1));
        Assert.Equal(13, p.GetAmount(CcyType.Coins));

        var q = Make((int)CcyType.Coins, 5, (int)CcyType.Coins, 7);
        // Set collapses both coin entries into a single entry of 4.
        q.Set(CcyType.Coins, 4);
        Assert.Equal(4, q.GetAmount(CcyType.Coins));
        Assert.Single(q.Amounts);
    }

    [Fact]
    public void ZeroAmountsAreDroppedAndAPriceWithNothingAboveZeroIsEmpty()
    {
        var p = Make((int)CcyType.Coins, 0);
        Assert.Empty(p.Amounts);
        Assert.True(p.IsEmpty());
        // Adding -2 to an empty price still leaves it empty.
        p.Add(CcyType.Coins, -2);
        Assert.True(p.IsEmpty());
        p.Add(CcyType.Coins, 1);
        Assert.False(p.IsEmpty());
    }
}
