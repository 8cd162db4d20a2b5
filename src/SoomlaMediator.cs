using System;
using System.Collections.Generic;
using Soomla.Store;
using UnityEngine;

/// <summary>
/// Wraps Soomla's purchase events into the game's (MarketUI listens) and grants what a paid or
/// restored purchase buys: "ads_free_continues" through MetaGame. A purchase that arrives without
/// a purchase started for it is a restored one.
/// </summary>
public class SoomlaMediator : SingletonBehaviour<SoomlaMediator>
{
	/// <summary>(itemId)</summary>
	public Action<string> PurchaseCancelled;
	/// <summary>(errorMessage, productID, transactionID, isRestore)</summary>
	public Action<string, string, string, bool> PurchaseError;
	/// <summary>(productID, transactionID, isRestoring)</summary>
	public Action<string, string, bool> PurchaseSuccessful;
	/// <summary>(productID, transactionID): a paid or restored purchase is being checked.</summary>
	public Action<string, string> VerificationStarted;

	/// <summary>
	/// Item of the purchase in progress; null when none.
	/// </summary>
	string purchasing;

	protected override void Awake()
	{
		base.Awake();
		StoreEvents.OnMarketPurchaseStarted += OnMarketPurchaseStarted;
		StoreEvents.OnMarketPurchase += OnMarketPurchase;
		StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
		StoreEvents.OnUnexpectedStoreError += OnUnexpectedStoreError;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		StoreEvents.OnMarketPurchaseStarted -= OnMarketPurchaseStarted;
		StoreEvents.OnMarketPurchase -= OnMarketPurchase;
		StoreEvents.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelled;
		StoreEvents.OnUnexpectedStoreError -= OnUnexpectedStoreError;
	}

	void OnMarketPurchaseStarted(VirtualGood good)
	{
		purchasing = good.ID;
	}

	void OnMarketPurchase(VirtualGood good, string payload, Dictionary<string, string> extra)
	{
		bool isRestoring = purchasing != good.ID;
		purchasing = null;
		string transactionID;
		if (extra == null || !extra.TryGetValue("orderId", out transactionID))
		{
			transactionID = string.Empty;
		}
		Debug.Log("SoomlaMediator: " + (isRestoring ? "restored " : "purchased ") + good.ID + " " + transactionID);

		if (VerificationStarted != null)
		{
			VerificationStarted(good.ID, transactionID);
		}
		if (good.ID == Market.ADS_FREE_CONTINUES_ID)
		{
			MetaGame.Instance.SetAdsFreeContinues(true);
		}
		if (PurchaseSuccessful != null)
		{
			PurchaseSuccessful(good.ID, transactionID, isRestoring);
		}
	}

	void OnMarketPurchaseCancelled(VirtualGood good)
	{
		purchasing = null;
		if (PurchaseCancelled != null)
		{
			PurchaseCancelled(good.ID);
		}
	}

	/// <summary>
	/// An error outside a purchase belongs to a restore.
	/// </summary>
	void OnUnexpectedStoreError(int errorCode)
	{
		string productID = purchasing;
		purchasing = null;
		if (PurchaseError != null)
		{
			PurchaseError("Store error " + errorCode, productID ?? string.Empty, string.Empty, productID == null);
		}
	}
}
