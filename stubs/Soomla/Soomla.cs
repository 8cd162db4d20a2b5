// Stand-in for the Soomla Store (in-app billing): a purchase answers unpaid (cancelled) and a restore finds nothing; only a test may make a purchase pay.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		VirtualGood[] GetGoods();
	}

	public abstract class VirtualGood
	{
		public string ID;
		public PurchaseType PurchaseType;

		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
		{
			ID = itemId;
			PurchaseType = purchaseType;
		}
	}

	/// <summary>A good bought once and owned for ever.</summary>
	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) {}
	}

	public abstract class PurchaseType {}

	/// <summary>Bought with real money through the platform's store.</summary>
	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem;

		public PurchaseWithMarket(string productId, double price)
		{
			MarketItem = new MarketItem(productId, price);
		}
	}

	public class MarketItem
	{
		public string ProductId;
		/// <summary>Price in the store's currency (dollars).</summary>
		public double Price;

		public MarketItem(string productId, double price)
		{
			ProductId = productId;
			Price = price;
		}
	}

	public class VirtualCategory {}
	public class VirtualCurrency {}
	public class VirtualCurrencyPack {}

	/// <summary>Store callbacks; the stand-in raises them synchronously from the call that causes them.</summary>
	public static class StoreEvents
	{
		public static Action<List<MarketItem>> OnMarketItemsRefreshFinished = delegate {};
		/// <summary>(success)</summary>
		public static Action<bool> OnRestoreTransactionsFinished = delegate {};
		public static Action<VirtualGood> OnMarketPurchaseStarted = delegate {};
		/// <summary>(good, payload, extra): extra["orderId"] is the transaction id.</summary>
		public static Action<VirtualGood, string, Dictionary<string, string>> OnMarketPurchase = delegate {};
		public static Action<VirtualGood> OnMarketPurchaseCancelled = delegate {};
		/// <summary>(error code): SoomlaStore.ERROR_ITEM_UNKNOWN when BuyItem names no good of the initialized assets.</summary>
		public static Action<int> OnUnexpectedStoreError = delegate {};
	}

	public static class SoomlaStore
	{
		public const int ERROR_ITEM_UNKNOWN = 1;

		/// <summary>
		/// TEST ONLY: set by a test to make the next StoreInventory.BuyItem pay (OnMarketPurchase)
		/// instead of answering cancelled. Cleared by that purchase. The game never sets it.
		/// </summary>
		public static bool TestPaysNextPurchase;

		public static bool Initialized { get; private set; }
		static IStoreAssets assets;
		static int orders;

		/// <summary>Keeps the assets and raises OnMarketItemsRefreshFinished with their market items.</summary>
		public static void Initialize(IStoreAssets storeAssets)
		{
			assets = storeAssets;
			Initialized = true;
			var items = new List<MarketItem>();
			foreach(VirtualGood good in assets.GetGoods() ?? new VirtualGood[0]) {
				var market = good.PurchaseType as PurchaseWithMarket;
				if(market != null) items.Add(market.MarketItem);
			}
			StoreEvents.OnMarketItemsRefreshFinished(items);
		}

		/// <summary>Nothing was ever bought here: finishes successfully with nothing restored.</summary>
		public static void RestoreTransactions()
		{
			StoreEvents.OnRestoreTransactionsFinished(true);
		}

		internal static void Buy(string itemId)
		{
			VirtualGood good = null;
			if(assets != null) good = Array.Find(assets.GetGoods() ?? new VirtualGood[0], g => g.ID == itemId);
			if(good == null) {
				Debug.LogWarning("Soomla stand-in: unknown item " + itemId);
				StoreEvents.OnUnexpectedStoreError(ERROR_ITEM_UNKNOWN);
				return;
			}
			StoreEvents.OnMarketPurchaseStarted(good);
			if(TestPaysNextPurchase) {
				TestPaysNextPurchase = false;
				Debug.Log("Soomla stand-in: " + itemId + " paid (test)");
				StoreEvents.OnMarketPurchase(good, "", new Dictionary<string, string> { { "orderId", "test-order-" + (++orders) } });
			} else {
				Debug.Log("Soomla stand-in: " + itemId + " not paid, purchase cancelled");
				StoreEvents.OnMarketPurchaseCancelled(good);
			}
		}
	}

	public static class StoreInventory
	{
		/// <summary>Raises OnMarketPurchaseStarted, then OnMarketPurchaseCancelled (or OnMarketPurchase when a test set SoomlaStore.TestPaysNextPurchase).</summary>
		public static void BuyItem(string itemId)
		{
			SoomlaStore.Buy(itemId);
		}
	}
}
