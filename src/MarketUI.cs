/*
 * Runs the market screen: it lists purchasable goods, starts purchases and restores earlier
 * purchases through the Soomla store. A purchase moves state from Idle through a half-second
 * PreBuyPause to Buying, puts up an empty full-screen popup, blocks input and subscribes to
 * mediator events; a success, cancel or error then calls ShutDownBuy, which undoes those steps and
 * returns to Idle. Restoring follows a parallel path with its own handlers, using
 * isAnythingRestored and restoreErrorMessage to choose the message when it finishes. Both flows
 * share fullscreenCurtain and the input-block flag.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using System.Collections;

using Soomla.Store;

public class MarketUI : SingletonBehaviour<MarketUI>
{
    public GameObject itemsContainer;
    public Button homeButton;
    public Button restorePurchasesButton;
    public Text restorePurchasesButtonText;

    /// <summary>
    /// Popup covering the screen during a purchase or restore; ShutDownBuy or OnRestoreFinished
    /// destroys it.
    /// </summary>
    DefaultPopup fullscreenCurtain;

    List<MarketItemUI> items;


    /// <summary>
    /// Guards the shared InputManager.ignoreCallbacks counter, so this screen adds at most one to
    /// it and removes only what it added.
    /// </summary>
    bool isIgnoringInput;


    /// <summary>
    /// StartBuy and RestorePurchases act only in Idle, so another tap during a purchase is ignored.
    /// </summary>
    State state;

    /// <summary>
    /// Set by OnVerifyStarted during a restore to tell an empty restore from one that found
    /// purchases.
    /// </summary>
    bool isAnythingRestored;

    /// <summary>
    /// Last restore error text; it is inserted into the failure message when the restore reports
    /// failure.
    /// </summary>
    string restoreErrorMessage = string.Empty;

    enum State
    {
        Idle,
        PreBuyPause,
        Buying,
    }

    public static void InstantiateScreen()
    {
        UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/MarketUI");
    }

    protected override void Awake()
    {
        base.Awake();
        AddItems();
        homeButton.onClick.AddListener(HomeButtonClicked);
        // Registers the home action as this screen's cancel action, so back input leaves the
        // market; HomeButtonClicked removes it again before fading.
        InputManager.Instance.PushCancelAction(HomeButtonClicked, this);
        restorePurchasesButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.RestorePurchases);
        restorePurchasesButton.onClick.AddListener(RestorePurchases);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        RemoveItems();
    }


    void AddItems()
    {
        // With the current character still locked no items are created and items stays empty.
        items = new List<MarketItemUI>();
        if(!MetaGame.Instance.IsCharacterUnlocked(MetaGame.Instance.character))
        {
            return;
        }
        var adFreeContinuesItemUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/MarketItemUI", itemsContainer.transform).GetComponent<MarketItemUI>();
        // The buy callback captures the new item so StartBuy receives it, and the purchased query
        // reads the ad-free-continues flag.
        adFreeContinuesItemUI.Init(Market.ADS_FREE_CONTINUES, delegate
                                   {
            StartBuy(adFreeContinuesItemUI);
        }, delegate
                                   {
            return MetaGame.Instance.GetAdsFreeContinues();
        });
        items.Add(adFreeContinuesItemUI);
    }

    void UpdatePurchasedItems()
    {
        foreach(var item in items)
        {
            item.UpdatePurchased();
        }
    }

    void RemoveItems()
    {
        // Destroys every child of the container, including any that are not in items.
        foreach(Transform t in itemsContainer.transform)
        {
            Destroy(t.gameObject);
        }
        items = null;
    }

    void HomeButtonClicked()
    {
        InputManager.Instance.RemoveCancelAction(HomeButtonClicked);
        ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, delegate
        {
            Destroy(gameObject);
            MainMenuUI.InstantiateScreen();
            ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade);
        });
    }


    void StartBuy(MarketItemUI marketItemUI)
    {
        if(state == State.Idle)
        {
            StartCoroutine(BuyCoroutine(marketItemUI));
        }
    }

    IEnumerator BuyCoroutine(MarketItemUI marketItemUI)
    {
        // Already owning ad-free continues shows an error popup and ends before state changes, so
        // the screen stays Idle.
        if(marketItemUI.good.ID == Market.ADS_FREE_CONTINUES_ID && MetaGame.Instance.GetAdsFreeContinues())
        {
            UIManager.Instance.InstantiateDefaultPopup(Translator.Instance.Translate(Translator.TranslatorKeys.MarketErrorAlreadyOwn), Translator.Instance.Translate(Translator.TranslatorKeys.OK));
            yield break;
        }

        state = State.PreBuyPause;
        // Unscaled time keeps the half-second pause running even when Time.timeScale is zero;
        // while it lasts, state is PreBuyPause, so further StartBuy calls do nothing.
        var initialPauseEndTime = Time.unscaledTime + 0.5f;

        while(Time.unscaledTime < initialPauseEndTime)
        {
            yield return null;
        }

        state = State.Buying;

        // An empty popup with no button acts as a curtain over the screen while the store purchase
        // is in progress.
        fullscreenCurtain = UIManager.Instance.InstantiateDefaultPopup(string.Empty, null, null);

        IgnoreInput();

        // Handlers are attached just before BuyItem and all detached in ShutDownBuy, so they
        // listen only for this purchase.
        SoomlaMediator.Instance.PurchaseCancelled += OnPurchaseCancelled;
        SoomlaMediator.Instance.PurchaseError += OnPurchaseError;
        SoomlaMediator.Instance.PurchaseSuccessful += OnPurchase;

        StoreInventory.BuyItem(Market.ADS_FREE_CONTINUES_ID);
    }

    private void OnPurchase(string productID, string transactionID, bool isRestoring)
    {
        // A success reported outside Buying is ignored; otherwise the buy is closed and every item
        // refreshes its purchased state.
        if (state == State.Buying) 
        {
            ShutDownBuy();
            UpdatePurchasedItems();
        }

    }

    private void OnPurchaseCancelled(string cancelledItem)
    {
        ShutDownBuy();
    }

    void OnPurchaseError(string errorMessage, string productID, string transactionID, bool isRestore)
    {
        // Null or empty error text is replaced with a translated unknown-error message before it
        // is inserted into the purchase error popup.
        var verboseErrorMessage = string.IsNullOrEmpty(errorMessage) ? Translator.Instance.Translate(Translator.TranslatorKeys.MarketErrorUnkown) : errorMessage;
        UIManager.Instance.InstantiateDefaultPopup(Translator.Instance.Translate(Translator.TranslatorKeys.MarketErrorPurchasing, verboseErrorMessage), Translator.Instance.Translate(Translator.TranslatorKeys.OK));
        ShutDownBuy();
    }

    void ShutDownBuy()
    {
        StopIgnoringInput();
        Destroy(fullscreenCurtain.gameObject);

        // Unsubscribing is skipped when the mediator no longer exists.
        if(SoomlaMediator.HasInstance)
        {
            SoomlaMediator.Instance.PurchaseCancelled -= OnPurchaseCancelled;
            SoomlaMediator.Instance.PurchaseError -= OnPurchaseError;
            SoomlaMediator.Instance.PurchaseSuccessful -= OnPurchase;
        }
        state = State.Idle;
    }

    void RestorePurchases()
    {
        Debug.Log("RestorePurchases() state: " + state);
        // A restore starts only from Idle and leaves state unchanged while it runs.
        if(state != State.Idle)
        {
            return;
        }
        // This sets things up so that when the save update comes back in ApplyChange, we know it was because of the Restore and display the success.
        isAnythingRestored = false;
        IgnoreInput();
        // The finish, verification and error handlers are all attached before RestoreTransactions
        // is called, so events raised during the call are caught.
        StoreEvents.OnRestoreTransactionsFinished += OnRestoreFinished;
        fullscreenCurtain = UIManager.Instance.InstantiateDefaultPopup(Translator.Instance.Translate(Translator.TranslatorKeys.RestoringPurchases), null, null);
        SoomlaMediator.Instance.VerificationStarted += OnVerifyStarted;
        SoomlaMediator.Instance.PurchaseError += OnRestorePurchaseError;
        SoomlaStore.RestoreTransactions();
    }

    void OnVerifyStarted(string productID, string transactionID)
    {
        isAnythingRestored = true;
        Debug.Log("OnVerifyStarted: " + productID + " transactionID " + transactionID);
    }

    void OnRestoreFinished(bool isSuccess)
    {
        Debug.Log("OnRestoreFinished isSuccess: " + isSuccess);
        // Removes the curtain first, then shows one message: the error text on failure, otherwise
        // success or no purchases found depending on whether any verification started.
        Destroy(fullscreenCurtain.gameObject);

        if(isSuccess == false)
        {
            UIManager.Instance.InstantiateDefaultPopup(Translator.Instance.Translate(Translator.TranslatorKeys.MarketErrorRestoring, restoreErrorMessage), Translator.Instance.Translate(Translator.TranslatorKeys.OK));
        }
        else
        {
            UpdatePurchasedItems();
            Debug.Log("isAnythingRestored: " + isAnythingRestored);
            if(isAnythingRestored == false)
            {
                UIManager.Instance.InstantiateDefaultPopup(Translator.Instance.Translate(Translator.TranslatorKeys.NoPurchasesFound), Translator.Instance.Translate(Translator.TranslatorKeys.OK));
            }
            else
            {
                UIManager.Instance.InstantiateDefaultPopup(Translator.Instance.Translate(Translator.TranslatorKeys.RestoreSuccessful), Translator.Instance.Translate(Translator.TranslatorKeys.OK));
            }
        }

        // Detaches each restore handler, then lifts the input block last.
        StoreEvents.OnRestoreTransactionsFinished -= OnRestoreFinished;
        if(SoomlaMediator.HasInstance)
        {
            SoomlaMediator.Instance.VerificationStarted -= OnVerifyStarted;
            SoomlaMediator.Instance.PurchaseError -= OnRestorePurchaseError;
        }
        StopIgnoringInput();

    }

    // we should only hear about this if it's being restored
    void OnRestorePurchaseError(string errorMessage, string productID, string transactionID, bool isRestore)
    {
        Debug.Log("OnRestorePurchaseError " + errorMessage + " " + productID + " " + transactionID + " " + isRestore);
        // Only errors flagged as restore errors are stored and shown; other errors reaching this
        // handler are ignored.
        if(isRestore)
        {
            restoreErrorMessage = errorMessage;
            UIManager.Instance.InstantiateDefaultPopup(errorMessage, Translator.Instance.Translate(Translator.TranslatorKeys.OK));
        }
    }

    void IgnoreInput()
    {
        if(isIgnoringInput)
        {
            return;
        }

        // Increments the shared counter; StopIgnoringInput decrements it, and the flag keeps the
        // two calls paired.
        InputManager.Instance.ignoreCallbacks++;
        isIgnoringInput = true;
    }

    void StopIgnoringInput()
    {
        if(isIgnoringInput == false)
        {
            return;
        }

        InputManager.Instance.ignoreCallbacks--;
        isIgnoringInput = false;

    }

}
