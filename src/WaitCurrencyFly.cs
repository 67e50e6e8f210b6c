/*
 * Yield instruction that keeps a coroutine waiting while CurrencyFlying.current still has the
 * given price flying.
 */
using UnityEngine;

public class WaitCurrencyFly : CustomYieldInstruction
{
	private readonly Price price;
	
	public WaitCurrencyFly(Price priceToWait)
	{
		price = priceToWait;
	}
	
	public override bool keepWaiting
	{
        get
        {
            return CurrencyFlying.current.IsPriceFlying(price);
        }
    }
}
