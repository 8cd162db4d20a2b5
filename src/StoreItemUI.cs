/*
 * Drives one flippable upgrade card in the store for the current character. Init caches the
 * ItemData, wires the buy and flip buttons, and fills both faces through UpdateItemInfo. It also
 * listens for cash changes so the buy button follows what the player can afford, and it adds the
 * art prefab behind the other children. Buying deducts cash, raises the skill by one level,
 * reports it through OnBearUpgrade and redraws the card. UpdateData must run before cost, level or
 * canPurchase are read, since those fields only mirror the item.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StoreItemUI : MonoBehaviour
{
    public Text frontTitle;
    public Image frontImage;
    public Text frontLevelText;
    public Text frontLevel;
    public GameObject frontCost;
    public Text frontCostText;
    public GameObject frontMaxedOut;
    public Text frontMaxedOutText;
    public Button frontFlipButton;

    public Text backTitle;
    public Text backDescription;
    public Text backLevelText;
    public Text backLevel;
    public GameObject backCost;
    public Text backCostText;
    public GameObject backMaxedOut;
    public Text backMaxedOutText;
    public Button backFlipButton;

    public Button buyButton;
    public Text buyButtonText;
    public Animator animator;

    public Transform artParent;

    /// <summary>
    /// Called with the character, item type, new level and cost paid after each purchase.
    /// </summary>
    public static Action<string, string, int, int> OnBearUpgrade;

    //Item data cached from current level
    private ItemData item;
    private int cost;
    private int level;
    private bool canPurchase;

    /// <summary>
    /// Copies the item's values into the cached fields; each handler calls it first so the cache
    /// matches the item's current state.
    /// </summary>
    private void UpdateData()
    {
        cost = item.costForNextLevel;
        level = item.currentLevel;
        canPurchase = item.CanBuyIt();
    }

    public void Init(ItemData item, string artPrefabName)
    {
        this.item = item;

        buyButton.onClick.AddListener(BuyItem);

        //at the start a random rotation
        transform.localRotation = Quaternion.Euler(transform.localRotation.x, transform.localRotation.y, transform.localRotation.z + UnityEngine.Random.Range(-3f, 3f));

        frontFlipButton.onClick.AddListener(FrontFlipButtonClicked);
        backFlipButton.onClick.AddListener(BackFlipButtonClicked);

        UpdateItemInfo();
        MetaGame.Instance.OnCashUpdated += UpdateCanPurchase;

        string path = "Prefabs/Cards/" + artPrefabName;
        GameObject artReference = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf(path, artParent);
        // Made the first sibling so it is drawn beneath the card's other elements under artParent.
        artReference.transform.SetAsFirstSibling();
    }

    void OnDestroy()
    {
        if (GameManager.HasInstance)
        {
            MetaGame.Instance.OnCashUpdated -= UpdateCanPurchase;
        }
    }

    private void UpdateItemInfo()
    {
        UpdateData();
        string bear = MetaGame.Instance.character;
        frontTitle.text = backTitle.text = SkillTypes.GetTitle(item.type, bear);

        //calculate desc
        float percent = MetaGame.Instance.currentCharacterStore[item.type].nextValue / MetaGame.Instance.currentCharacterStore[item.type].currentValue;
        // Turns the next/current ratio into a whole percent gain; for example, 1.25 becomes 25.
        percent = Mathf.Round((percent - 1f) * 100f);
        backDescription.text = SkillTypes.GetDescription(item.type, bear, percent.ToString());

        //Levels
        frontLevel.text = backLevel.text = level.ToString("n0") + "/" + item.maxLevel.ToString("n0");

        // For level 3 of 5, both faces read 3/5. At or above the cap, the cost displays are
        // hidden, and the maxed out labels and long description take their place.
        if (level >= item.maxLevel)
        {
            //Maxed Out
            backDescription.text = Translator.Instance.Translate(Translator.TranslatorKeys.StoreItemMaxedOutLongDesc);
            frontCost.SetActive(false);
            backCost.SetActive(false);
            frontMaxedOut.SetActive(true);
            backMaxedOut.SetActive(true);
            frontMaxedOutText.text = backMaxedOutText.text = Translator.Instance.Translate(Translator.TranslatorKeys.StoreItemMaxedOut);
        }
        else
        {
            //Cost
            frontCostText.text = backCostText.text = cost.ToString("n0");
        }

        //Modify UI elements
        buyButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.StoreItemUpgrade);
        frontLevelText.text = Translator.Instance.Translate(Translator.TranslatorKeys.StoreItemLevel);
        backLevelText.text = Translator.Instance.Translate(Translator.TranslatorKeys.StoreItemLevel);

        UpdateCanPurchase();
    }

    private void FrontFlipButtonClicked()
    {
        animator.SetTrigger("ShowBack");
        SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxDojoCardFlipOver));
        // Rechecks whether the player can afford the upgrade when turning to the back.
        UpdateCanPurchase();
    }

    private void BackFlipButtonClicked()
    {
        animator.SetTrigger("ShowFront");
        SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxDojoCardFlipBack));
    }

    private void UpdateCanPurchase()
    {
        UpdateData();
        buyButton.interactable = canPurchase;
    }

    private void BuyItem()
    {
        UpdateData();

        // Checked again against the freshly read cost; with too little cash the click does
        // nothing.
        if (MetaGame.Instance.cash < cost)
        {
            return;
        }

        MetaGame.Instance.cash -= cost;
        // level still holds the value from before the purchase, so level + 1 is the new level.
        MetaGame.Instance.SetCurrentCharacterSkill(item.type, level + 1);

        if (OnBearUpgrade != null)
        {
            OnBearUpgrade(MetaGame.Instance.character, item.type, level + 1, cost);
        }

        UpdateItemInfo();
        animator.SetTrigger("ItemPurchased");
        // Turned off after UpdateItemInfo re-enabled it, so it stays off until UpdateCanPurchase
        // runs again on a cash update or a flip to the back.
        buyButton.interactable = false;
        SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxDojoUpgrade));
    }
}
