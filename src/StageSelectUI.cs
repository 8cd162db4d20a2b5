/*
 * Fills a horizontal carousel with one card for each stage marked to show in the menu, with a
 * padding element on each side, and links the cards to CarouselScroll. A highlight change moves
 * the selected animation between cards. A selection change reports the stage name through
 * OnItemChanged and plays a sound, and clicking a card asks the carousel to select it. Carousel
 * indices are used directly as positions in allStageItemsUI, so that list must keep the order in
 * which cards were added. RemoveItems undoes AddItems before a rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StageSelectUI : MonoBehaviour
{
    public Action<string> OnItemChanged;

    public GameObject itemsContainer;
    public CarouselScroll carouselScroll;

    private List<StageItemUI> allStageItemsUI = new List<StageItemUI>();
    private StageItemUI currentSelectedItem;

    public void AddItems()
    {   
        GameObject paddingObject = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/ItemSelectPaddingUI", itemsContainer.transform);

        int itemWidth = 0;
        // Stays 0 if the last selected stage is not among the shown cards, so the carousel centers
        // on the first card.
        int latestSelectedIndex = 0;

        foreach (var item in ConfigData.Instance.data.stages)
        {
            StageData data = item.Value;
            
            if (data.showInMenu == false)
            {
                continue;
            }

            GameObject itemObject = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/StageItemUI", itemsContainer.transform);
            StageItemUI stageItemUI = itemObject.GetComponent<StageItemUI>();
            itemWidth = (int) stageItemUI.GetComponent<LayoutElement>().preferredWidth; //I guess all items would have the same width
            stageItemUI.Init(item.Key, item.Value);
            stageItemUI.OnItemClick += OnItemClick;
            allStageItemsUI.Add(stageItemUI);
            if (item.Key == MetaGame.Instance.LatestSelectedStage)
            {
                latestSelectedIndex = allStageItemsUI.Count - 1;
            }
        }

        GameObject paddingObject2 = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/ItemSelectPaddingUI", itemsContainer.transform);

        carouselScroll.OnHighlightChanged += OnHighlightChanged;
        carouselScroll.OnSelectionChanged += OnSelectionChanged;

        //Add some more padding both to the left and the right to fit on screen
        CanvasScaler canvasScaler = GetComponentInParent<CanvasScaler>();
        Vector2 canvasScalerResolution = canvasScaler.referenceResolution;
        // Half the reference width minus half a card and one spacing gap, so the first and last
        // cards can sit centered; itemWidth / 2 is integer division. With a 1920 wide reference,
        // 400 wide cards and spacing 20, this is 960 - 200 - 20 = 740.
        float paddingSize = canvasScalerResolution.x / 2f - itemWidth / 2 - itemsContainer.GetComponent<HorizontalLayoutGroup>().spacing;
        float scaleSizeDelta = (Screen.width / (float) Screen.height) / (canvasScalerResolution.x / canvasScalerResolution.y);
        // The screen aspect divided by the reference aspect, damped by the scaler's match value. A
        // 2400x1080 screen against 1920x1080 gives 1.25; that stays 1.25 when matching width (0)
        // and drops to 1.125 when matching height (1).
        scaleSizeDelta = (scaleSizeDelta - 1f) * (1f - canvasScaler.matchWidthOrHeight / 2f) + 1f;

        paddingObject.GetComponent<LayoutElement>().preferredWidth = paddingSize * scaleSizeDelta;
        paddingObject2.GetComponent<LayoutElement>().preferredWidth = paddingSize * scaleSizeDelta;

        //Fix it for a frame or two
        StartCoroutine(ForceItemSelect(latestSelectedIndex, true));
    }

    public void RemoveItems()
    {
        foreach (Transform child in itemsContainer.transform)
        {
            Destroy(child.gameObject);
        }

        allStageItemsUI.Clear();
        carouselScroll.Reset();
    }

    /// <summary>
    /// Waits one frame before centering, so the carousel acts on the items and padding created in
    /// the previous frame.
    /// </summary>
    private IEnumerator ForceItemSelect(int forceItemSelect, bool instantMove)
    {
        yield return null;
        carouselScroll.CenterCarouselOnItem(forceItemSelect, instantMove);
    }

    private void OnHighlightChanged(int newItem, int lastItem)
    {
        // A value of -1 means nothing was highlighted before.
        if (lastItem != -1)
        {
            allStageItemsUI[lastItem].Deselect();
        }

        currentSelectedItem = allStageItemsUI[newItem];
        currentSelectedItem.Select();
    }

    private void OnSelectionChanged(int newItem, int lastItem)
    {
        if (OnItemChanged != null)
        {
            OnItemChanged(allStageItemsUI[newItem].stageName);
        }
        SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxDojoBearSwitch));
    }

    private void OnItemClick(StageItemUI stageItemUI)
    {
        for (int i = 0; i < allStageItemsUI.Count; i++)
        {
            if (allStageItemsUI[i] == stageItemUI)
            {
                carouselScroll.SelectItem(i, false);
                break;
            }
        }
    }
}
