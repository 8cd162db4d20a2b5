using System;
using Soomla.Store;

/// <summary>
/// Helpers over Soomla's store types.
/// </summary>
public static class SoomlaExtensions
{
	/// <summary>
	/// The market price of a good bought with money, in cents (4.99 gives 499); 0 for other goods.
	/// </summary>
	public static int GetDefaultCentsPrice(this VirtualGood good)
	{
		var market = good.PurchaseType as PurchaseWithMarket;
		return market == null ? 0 : (int)Math.Round(market.MarketItem.Price * 100);
	}
}
