using System;
using System.Collections.Generic;
using Soomla.Store;
using UnityEngine;

public class Market : SingletonBehaviour<Market>,IStoreAssets {

	#region Members

	// SOOMLA
	private VirtualGood[] allVirtualGoods = null;			// Array of every virtual good - needed for Soomla API

	#endregion

	#region Static Members

	// Product types
	public static readonly string ADS_FREE_CONTINUES_ID = 	"ads_free_continues";

	// Goods (VirtualItems) - NonConsumableItems (since they are purchased, NOT displayed as "virtual currency" in the top right corner)
	public static VirtualGood ADS_FREE_CONTINUES = new LifetimeVG(
															"Ads free continues",										// name
															"desc",														// description
															ADS_FREE_CONTINUES_ID,										// product_id
															new PurchaseWithMarket(ADS_FREE_CONTINUES_ID, 4.99)		// purchase option - purchase with in-app purchase request to market
														);

	#endregion

	#region IStoreAssets
	public int GetVersion() {
		// Changing this number makes Soomla treat the stored assets as conflicting and rebuild its
		// store database.
		return 2;	// If there is a conflict - store.db is deleted. This can fix store initialization issues - uncommited purchases, item doesn't show up in both the game and the app, etc.
	}

	public VirtualGood[] GetGoods() {
		return allVirtualGoods;
	}

	public VirtualCategory[] GetCategories() {
		return new VirtualCategory[0];
	}

	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[]{};
	}

	public VirtualCurrencyPack[] GetCurrencyPacks() {
		return new VirtualCurrencyPack[]{};
	}
	#endregion

	/// <summary>
	///  Awake method called everytime the game starts (except on re-start)
	/// </summary>
	protected override void Awake() {

		// Before anything, run the base class awake method
		base.Awake();

		// Update all lists
		List<VirtualGood> goods = new List<VirtualGood>();
		goods.Add(ADS_FREE_CONTINUES);
		// GetGoods returns this array, so it must be filled in Awake before Start initializes the
		// store.
		allVirtualGoods = goods.ToArray();	// Convert to an array for SOOMLA API - represents "all Items we support"

		// Soomla events (so we can track market activity)
		StoreEvents.OnMarketItemsRefreshFinished += OnMarketRefresh;
	}

	// Use this for initialization
	void Start () {
		
		// only open store on supported platforms
		if (!SoomlaStore.Initialized && PlatformSpecifics.DoesIAP()) {
			// Initializes only once and only where the platform supports in-app purchases.
			SoomlaStore.Initialize(this);
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		// Deregister events
		StoreEvents.OnMarketItemsRefreshFinished -= OnMarketRefresh;
	}

	// SOOMLA events

    private void OnMarketRefresh(List<MarketItem> refreshedMarket) {
        Debug.Log("OnMarketRefresh");
        // Takes the refreshed market data for the ad-free product and attaches it to its purchase
        // type, so it carries the prices the store returned; when the product is missing, the
        // current one is kept.
        MarketItem priceData = refreshedMarket.Find((MarketItem item) => item.ProductId == ADS_FREE_CONTINUES_ID);
        if(priceData != null) {
            ((PurchaseWithMarket)ADS_FREE_CONTINUES.PurchaseType).MarketItem = priceData;
        }
    }
}
