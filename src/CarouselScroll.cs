using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Snaps a horizontal ScrollRect to whole items. Content has a padding child at each end, so item
/// indices exclude the paddings.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class CarouselScroll : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public System.Action<int, int> OnHighlightChanged;
    public System.Action<int, int> OnSelectionChanged;

    public float snapSpeed = 0.3f;

    private ScrollRect scrollRect;
    private int numItems = 0;
    private float desiredPos = 0;
    private int latestHighlightedItem = -1;
    private int selectedItem = -1;
    private bool isDragging = false;
    private bool justReseted = false;

    public void SelectItem(int item, bool instantMove = false)
    {
        CenterCarouselOnItem(item, instantMove);

        // Fires only on a real change, passing (new, previous). The previous index is -1 before
        // the first selection or after Reset.
        if (item != selectedItem)
        {
            if (OnSelectionChanged != null) OnSelectionChanged.Invoke(item, selectedItem);
            selectedItem = item;
        }
    }

    public void CenterCarouselOnItem(int num, bool instantMove = false)
    {
        // Item n maps to n/(numItems-1); with 5 items, item 2 gives 0.5, and a single item sits at
        // 0. numItems is set in Update, so this needs at least one Update after the children exist.
        desiredPos = numItems > 1 ? (float)num / (float)(numItems - 1) : 0f;
        if (instantMove)
        {
            scrollRect.horizontalNormalizedPosition = desiredPos;
        }
    }

    public void Reset()
    {
        latestHighlightedItem = -1;
        selectedItem = -1;
        desiredPos = 0;
        isDragging = false;
        // Makes the next Update skip its work.
        justReseted = true;
    }

    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
        desiredPos = scrollRect.horizontalNormalizedPosition;
    }

	void Update()
    {
        // calculate number of children (2 children are paddings that can't ever be selected)
        numItems = scrollRect.content.childCount - 2;
        if (numItems <= 0)
        {
            return;
        }

        // If got reseted on this frame, wait until next frame so the unity UI children init properly
        if (justReseted)
        {
            justReseted = false;
            return;
        }

        // figure out which item is highlighted and send change notification if changed
        int newHighlightedItem = (int)(scrollRect.horizontalNormalizedPosition * numItems);
        newHighlightedItem = Mathf.Clamp(newHighlightedItem, 0, numItems - 1);
        if (latestHighlightedItem != newHighlightedItem)
        {
            if (OnHighlightChanged != null) OnHighlightChanged.Invoke(newHighlightedItem, latestHighlightedItem);
            latestHighlightedItem = newHighlightedItem;
        }

        // lerp the scroll rect position towards the desired position if not dragging
        if (isDragging == false)
        {
            // Moves a frame-dependent fraction (snapSpeed * deltaTime) of the remaining gap each
            // frame. This eases in without ever landing exactly on desiredPos.
            scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, desiredPos, snapSpeed * Time.deltaTime);
        }
	}

    public void OnBeginDrag(PointerEventData aEventData)
    {
        isDragging = true;
    }

    public void OnEndDrag(PointerEventData aEventData)
    {
        isDragging = false;
        // On release, the item under the highlight becomes the selection and the carousel snaps to
        // it.
        SelectItem(latestHighlightedItem);
    }

    public void OnDrag(PointerEventData aEventData) { }
}
