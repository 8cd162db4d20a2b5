/*
 * Shows one customizable item in the selection carousel. Init fills in its translated title,
 * spawns its icon prefab inside the image container, and shows either the unlock-token progress or
 * nothing, depending on whether the item is unlocked. Select and Deselect toggle the title and
 * play states on the icon's animator. A click on the full-area button is passed upward through
 * OnItemClick, with this instance as the argument.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomizeItemUI : MonoBehaviour
{
    //---- References ----
    public Text titleText;
    public Text requiredTokensText;
    /// <summary>
    /// Init replaces this with the Animator found on the spawned icon, which is null when the icon
    /// prefab has none; every Play call checks for that.
    /// </summary>
    public Animator animator;
    public Button fullAreaButton;
    public GameObject imageContainer;

    //---- Actions ----
    public System.Action<CustomizeItemUI> OnItemClick;

    //---- Properties ----
    public string itemName { get; private set; }
    /// <summary>
    /// The unlock state is read once in Init. Select and Deselect also require the live MetaGame
    /// answer, so an item whose state changes later keeps its Init-time animation until it is
    /// rebuilt.
    /// </summary>
    bool isUnlocked;

    //---- Public Methods ----
    public void Init(string itemName, CustomizeItemData data)
    {
        titleText.text = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.ItemName, itemName);
        // The title stays hidden until Select shows it while the item is highlighted.
        titleText.gameObject.SetActive(false);

        this.itemName = itemName;

        fullAreaButton.onClick.AddListener(OnFullAreaButtonClick);

        GameObject image = SingletonBehaviour<GameResources>.Instance.CreateInstanceByName(data.iconPrefab);
        image.transform.SetParent(imageContainer.transform, false);
        this.animator = image.GetComponent<Animator>();

        isUnlocked = MetaGame.Instance.IsItemUnlocked(itemName);
        if (isUnlocked)
        {
            requiredTokensText.text = string.Empty;
            if (this.animator != null)
            {
                this.animator.Play("deselected");
            }
        }
        else
        {
            if (this.animator != null)
            {
                this.animator.Play("locked");
            }

            CustomizeItemData itemData = ConfigData.Instance.GetItemData(itemName);

            int currentUnlockTokens = MetaGame.Instance.GetItemTokens(itemName);
            int neededUnlockTokens = itemData.numTokensToUnlock;
            // Fills the translated template with the current and required counts, for example 3
            // and 10.
            requiredTokensText.text = Translator.Instance.Translate(Translator.TranslatorKeys.CharacterUIRequiredTokens,
                currentUnlockTokens.ToString(), neededUnlockTokens.ToString());
        }
    }

    public void Select()
    {
        titleText.gameObject.SetActive(true);
        if (this.animator != null && isUnlocked && MetaGame.Instance.IsItemUnlocked(itemName))
        {
            this.animator.Play("selected");
        }
    }

    //--------------------------------------------------------------------------
    public void Deselect()
    {
        titleText.gameObject.SetActive(false);
        if (this.animator != null && isUnlocked && MetaGame.Instance.IsItemUnlocked(itemName))
        {
            this.animator.Play("deselected");
        }
    }

    //---- Private Methods ----
    private void OnFullAreaButtonClick()
    {
        if (OnItemClick != null)
        {
            OnItemClick(this);
        }
    }
}
