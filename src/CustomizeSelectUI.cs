/*
 * Builds and drives the carousel for one customization category. AddItems places a padding
 * element, then one CustomizeItemUI for each config entry whose type matches the category, then
 * another padding element. It then subscribes to the carousel's events and, one frame later,
 * centers the carousel on the item the current character wears. Highlight changes move Select and
 * Deselect between item views. Selection changes report the item name through OnItemChanged and
 * play a switch sound. Clicking an item asks the carousel to select it. RemoveItems destroys the
 * children, clears the list and unsubscribes, so AddItems and RemoveItems must be called in pairs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CustomizeSelectUI : MonoBehaviour
{
    //---- References ----
    public GameObject itemsContainer;
    public CarouselScroll carouselScroll;
    CustomizeItemUI currentSelectedItem;
    /// <summary>
    /// Carousel indices from the highlight and selection events are used directly as positions in
    /// this list, which holds only item views and no padding.
    /// </summary>
    List<CustomizeItemUI> allCustomizeItemsUI = new List<CustomizeItemUI>();

    //---- Actions ----
    public System.Action<string> OnItemChanged;

    //---- Public Methods ----
    public void AddItems(CustomizeItemCategory itemsType)
    {
        SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf(
            "Prefabs/UI/ItemSelectPaddingUI", itemsContainer.transform);

        // Stays 0, the first matching item, when no entry matches the character's current item for
        // this category; if the third match is the worn item, it becomes 2.
        int forceItemSelect = 0;
        foreach (var ciData in ConfigData.Instance.data.customization)
        {
            CustomizeItemData itemData = ciData.Value;
            if (itemData.type != itemsType.ToString())
            {
                continue;
            }

            GameObject go = SingletonBehaviour<UIManager>.Instance
                .InstantiateAsChildOf("Prefabs/UI/CustomizeItemUI", itemsContainer.transform);

            CustomizeItemUI customizeItemUI = go.GetComponent<CustomizeItemUI>();
            customizeItemUI.Init(ciData.Key, ciData.Value);
            customizeItemUI.OnItemClick += OnItemClick;

            allCustomizeItemsUI.Add(customizeItemUI);

            if (ciData.Key == MetaGame.Instance.GetCharacterItem(MetaGame.Instance.character, itemsType))
            {
                forceItemSelect = allCustomizeItemsUI.Count - 1;
            }
        }

        SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf(
            "Prefabs/UI/ItemSelectPaddingUI", itemsContainer.transform);

        // Handlers are added on every AddItems call and removed in RemoveItems, so a rebuild
        // subscribes them once.
        carouselScroll.OnHighlightChanged += OnHighlightChanged;
        carouselScroll.OnSelectionChanged += OnSelectionChanged;

        // Centering is put off by one frame in ForceItemSelect, so it runs after the new children
        // have existed for a frame.
        StartCoroutine(ForceItemSelect(forceItemSelect, true));
    }

    public void RemoveItems()
    {
        foreach (Transform child in itemsContainer.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        allCustomizeItemsUI.Clear();

        carouselScroll.OnHighlightChanged -= OnHighlightChanged;
        carouselScroll.OnSelectionChanged -= OnSelectionChanged;
        carouselScroll.Reset();
    }

    //---- Private Methods ----
    //--------------------------------------------------------------------------
    IEnumerator ForceItemSelect(int forceItemSelect, bool instantMove)
    {
        yield return null;

        carouselScroll.CenterCarouselOnItem(forceItemSelect, instantMove);
    }

    //--------------------------------------------------------------------------
    void OnHighlightChanged(int newItem, int lastItem)
    {
        // A value of -1 means nothing was highlighted before, so there is nothing to deselect.
        if (lastItem != -1)
        {
            allCustomizeItemsUI[lastItem].Deselect();
        }

        currentSelectedItem = allCustomizeItemsUI[newItem];
        currentSelectedItem.Select();
    }

    //--------------------------------------------------------------------------
    void OnSelectionChanged(int newItem, int lastItem)
    {
        if (this.OnItemChanged != null)
        {
            this.OnItemChanged(allCustomizeItemsUI[newItem].itemName);
        }

        SingletonBehaviour<AudioManager>.Instance.PlaySound(
            SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxDojoBearSwitch));
    }

    //--------------------------------------------------------------------------
    void OnItemClick(CustomizeItemUI customizeItemUI)
    {
        // Looks up the clicked view's index by reference, because the carousel selects by index.
        for (int i = 0; i < allCustomizeItemsUI.Count; i++)
        {
            if (allCustomizeItemsUI[i] == customizeItemUI)
            {
                carouselScroll.SelectItem(i, false);
                break;
            }
        }
    }
}
