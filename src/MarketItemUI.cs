/*
 * Displays one purchasable market entry and toggles it between buy and purchased states. Init
 * takes the good plus two callbacks: a buy action the button forwards, and a query that
 * UpdatePurchased calls to show either buyObject or purchasedObject.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

using Soomla.Store;

public class MarketItemUI : MonoBehaviour
{
    public Text itemName;
    public Text itemDescription;
    public Button buyButton;
    public Text buyButtonText;
    public GameObject buyObject;
    public GameObject purchasedObject;
    public Text purchasedText;

    public VirtualGood good { get; private set; }

    System.Action buyButtonCallback;
    System.Func<bool> updatePurchasedCallback;

    public void Init(VirtualGood good, System.Action callback, System.Func<bool> updatePurchasedCallback)
    {
        // Title and description use the fixed ad-free-continues keys, whatever good is passed in.
        itemName.text = Translator.Instance.Translate(Translator.TranslatorKeys.AdFreeContinuesTitle);
        itemDescription.text = Translator.Instance.Translate(Translator.TranslatorKeys.AdFreeContinuesDescription);
        // Price text divides the default cents price by 100; e.g. 199 cents displays as "$1.99".
        buyButtonText.text = "$" + (SoomlaExtensions.GetDefaultCentsPrice(good) / 100f).ToString();
        buyButtonCallback = callback;
        this.updatePurchasedCallback = updatePurchasedCallback;
        buyButton.onClick.AddListener(BuyButtonClicked);
        purchasedText.text = Translator.Instance.Translate(Translator.TranslatorKeys.Purchased);
        this.good = good;
        // Applies the initial state right away; with a null query both objects stay as the prefab
        // left them.
        UpdatePurchased();
    }

    public void UpdatePurchased()
    {
        if(updatePurchasedCallback != null)
        {
            var isPurchased = updatePurchasedCallback();
            buyObject.SetActive(isPurchased == false);
            purchasedObject.SetActive(isPurchased);
        }
    }

    void BuyButtonClicked()
    {
        if(buyButtonCallback != null)
        {
            buyButtonCallback();
        }
    }

}
