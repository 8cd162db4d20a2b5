/*
 * Runs the store screen for the selected character. Awake builds the upgrade cards, shows the cash
 * and keeps it updated, registers the home button and back action, adds a character picker and may
 * open the upgrades tutorial. Changing character or calling RefreshUI destroys the cards and
 * builds them again from the current store. Cards are built only for an unlocked character;
 * otherwise the container stays empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreUI : SingletonBehaviour<StoreUI>
{
    public GameObject itemsContainer;
    public Text cashAmount;
    public Button homeButton;
    public GameObject characterSelectContainer;

    private CharacterSelectUI characterSelectUI;

    public GameObject StoreItemPrefab;

    public static void InstantiateScreen()
    {
        SingletonBehaviour<UIManager>.Instance.InstantiateOnScreensContainer("Prefabs/UI/StoreUI").GetComponent<StoreUI>();
    }

    public void RefreshUI()
    {
        RemoveItems();
        AddItems();
    }

    protected override void Awake()
    {
        base.Awake();
        
        AddItems();
        UpdateCash();
        MetaGame.Instance.OnCashUpdated += UpdateCash;
        homeButton.onClick.AddListener(HomeButtonClicked);
        SingletonBehaviour<InputManager>.Instance.PushCancelAction(HomeButtonClicked, this);

        characterSelectUI = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/CharacterSelectUI", characterSelectContainer.transform).GetComponent<CharacterSelectUI>();
        characterSelectUI.OnCharacterChanged += OnCharacterChanged;

        if (MetaGame.Instance.IsShowUpgradesTutorial)
        {
            SingletonBehaviour<UIManager>.Instance.InstantiateMultiStepMessage(Translator.TranslatorMultistepKeys.UpgradesTutorialScreen, null, () =>
            {
                // Closing the tutorial clears the flag that shows it and marks it done, so it
                // appears again only if that flag is set anew.
                UIManager.Instance.TutorialOffAndRemoveAll();
                MetaGame.Instance.IsShowUpgradesTutorial = false;
                MetaGame.Instance.IsUpgradesTutorialDone = true;
            }, GameResourceName.popupMaster);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Guarded so that destroying this screen does not touch MetaGame after it has gone.
        if (MetaGame.HasInstance)
        {
            MetaGame.Instance.OnCashUpdated -= UpdateCash;
        }
    }

    private void AddItems()
    {
        if (MetaGame.Instance.IsCharacterUnlocked(MetaGame.Instance.character) == false)
        {
            return;
        }

        bool expanded = false;
        RectTransform ParentRectTransform = itemsContainer.transform.parent.GetComponent<RectTransform>();

        // Zeroes the parent's width while keeping its height, and resets its scale, so each
        // rebuild starts from the same size.
        Vector2 v2 = ParentRectTransform.sizeDelta;
        v2.Scale(new Vector3(0f, 1f, 1f));
        ParentRectTransform.sizeDelta = v2;
        ParentRectTransform.localScale = Vector3.one;

        // With more than four cards, the parent widens by 160, shrinks horizontally to 0.9, and
        // each card loses 10 of its preferred width. For example, five cards give a width of 160
        // at 90 percent scale.
        if (MetaGame.Instance.currentCharacterStore.Count > 4)
        {
            expanded = true;
            ParentRectTransform.sizeDelta += Vector2.right * 160;
            ParentRectTransform.localScale = new Vector3(0.9f, 1f, 1f);
        }

        foreach (var item in MetaGame.Instance.currentCharacterStore)
        {
            ItemData data = item.Value;
            // Validated before the card reads the data in Init.
            data.CheckIfDataIsOk();

            StoreItemUI storesItemBtn = Instantiate(StoreItemPrefab).GetComponent<StoreItemUI>();
            storesItemBtn.transform.SetParent(itemsContainer.transform, false);
            storesItemBtn.Init(data, data.prefabName);
            if (expanded)
            {
                storesItemBtn.GetComponent<LayoutElement>().preferredWidth -= 10f;
            }
        }
    }

    private void RemoveItems()
    {
        foreach (Transform child in itemsContainer.transform)
        {
            // Destroy takes effect at the end of the frame, so during a rebuild the old and new
            // cards share the container until then.
            Destroy(child.gameObject);
        }
    }

    private void UpdateCash()
    {
        cashAmount.text = MetaGame.Instance.cash.ToString("n0");
    }

    private void HomeButtonClicked()
    {
        SingletonBehaviour<InputManager>.Instance.RemoveCancelAction(HomeButtonClicked);

        SingletonBehaviour<ScreenTransitions>.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () =>
        {
            Destroy(gameObject);
            MainMenuUI.InstantiateScreen();
            SingletonBehaviour<ScreenTransitions>.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade);
        }, 0.15f);
    }

    private void OnCharacterChanged(string characterName)
    {
        MetaGame.Instance.character = characterName;
        RemoveItems();
        AddItems();
    }
}
