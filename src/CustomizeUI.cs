/*
 * Runs the customization screen. Awake wires the home button and the cancel action, spawns a
 * character selector and an item selector inside their containers, and fills in the items for the
 * current character. Changing the character stores it in MetaGame and rebuilds the item list.
 * Items are listed only while that character is unlocked. Picking an item saves it for the
 * character only if the item itself is unlocked. Leaving the screen fades out, destroys it and
 * opens the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomizeUI : SingletonBehaviour<CustomizeUI>
{
    public Button homeButton;

    //-- Character Selector --
    public GameObject characterSelectContainer;
    CharacterSelectUI characterSelectUI;

    //-- Item Selector --
    public GameObject itemSelectContainer;
    CustomizeSelectUI customizeSelectUI;
    CustomizeItemCategory itemsType;

    //-- Static Methods --
    //--------------------------------------------------------------------------
    public static void InstantiateScreen()
    {
        // Setup runs in Awake as the prefab is instantiated, so nothing more is done with the
        // returned component.
        SingletonBehaviour<UIManager>.Instance
            .InstantiateOnScreensContainer("Prefabs/UI/CustomizeUI").GetComponent<CustomizeUI>();

    }

    //-- Methods --
    public void RefreshUI()
    {
        // Remove must come before add, because CustomizeSelectUI.AddItems subscribes the carousel
        // handlers again and only RemoveItems unsubscribes them.
        RemoveItems();
        AddItems();
    }

    //------------------------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();

        this.homeButton.onClick.AddListener(HomeButtonClicked);
        // The cancel input uses the same handler as the home button; HomeButtonClicked removes it
        // again before leaving the screen.
        SingletonBehaviour<InputManager>.Instance.PushCancelAction(HomeButtonClicked, this);

        this.characterSelectUI = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/CharacterSelectUI", characterSelectContainer.transform).GetComponent<CharacterSelectUI>();
        this.characterSelectUI.OnCharacterChanged += OnCharacterChanged;

        this.customizeSelectUI = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/CustomizeSelectUI", itemSelectContainer.transform).GetComponent<CustomizeSelectUI>();
        this.customizeSelectUI.OnItemChanged += OnItemChanged;

        AddItems();
    }

    //---- Private Methods ----
    //--------------------------------------------------------------------------
    private void AddItems()
    {
        // With a locked character the item list stays empty, since the callers have already run
        // RemoveItems.
        if (!MetaGame.Instance.IsCharacterUnlocked(MetaGame.Instance.character))
        {
            return;
        }

        this.customizeSelectUI.AddItems(this.itemsType);
    }

    //--------------------------------------------------------------------------
    private void RemoveItems()
    {
        this.customizeSelectUI.RemoveItems();
    }

    //--------------------------------------------------------------------------
    private void HomeButtonClicked()
    {
        // The cancel action is dropped before the fade starts, so a second cancel during the
        // transition does not run this again.
        SingletonBehaviour<InputManager>.Instance.RemoveCancelAction(HomeButtonClicked);
        SingletonBehaviour<ScreenTransitions>.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () => {
            Destroy(this.gameObject);

            MainMenuUI.InstantiateScreen();

            SingletonBehaviour<ScreenTransitions>.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null);
        });
    }

    //--------------------------------------------------------------------------
    private void OnCharacterChanged(string characterName)
    {
        MetaGame.Instance.character = characterName;

        this.RemoveItems();
        this.AddItems();
    }

    //--------------------------------------------------------------------------
    private void OnItemChanged(string itemName)
    {
        // Locked items can be browsed and highlighted, but they are never stored as the
        // character's choice.
        if (!MetaGame.Instance.IsItemUnlocked(itemName))
        {
            return;
        }

        MetaGame.Instance.SetCharacterItem(MetaGame.Instance.character, itemName);
    }
}
