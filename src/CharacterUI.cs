/*
 * Shows one character card. Init fills the title, the description and a token-progress line. It
 * may also spawn the character's menu model and set its starting pose from the unlocked and
 * selectable state. Select and Deselect show or hide the texts and switch the model between
 * "selected" and "deselected", but only for characters that are unlocked and selectable, so
 * "locked" and "defeated" poses stay as they are. Clicks on the full-area button are passed up
 * through OnCharacterClick.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterUI : MonoBehaviour
{
    public System.Action<CharacterUI> OnCharacterClick;
    public string characterName { get; private set; }

    public Text titleText;
    public Text descriptionText;
    public Text requiredTokensText;
    /// <summary>
    /// Replaced by the spawned model's Animator when data.menuPrefab is set, so an inspector value
    /// is only used without a menu prefab.
    /// </summary>
    public Animator characterAnimator;
    public Button fullAreaButton;
    
    public GameObject imageContainer;

    /// <summary>
    /// Read once in Init; Select and Deselect use this cached value and do not recheck the unlock
    /// state.
    /// </summary>
    private bool isUnlocked;

    public void Init(string characterName, PlayerData data)
    {
        // content
        titleText.text = data.name;
        // The title and description stay hidden until Select.
        titleText.gameObject.SetActive(false);
        descriptionText.text = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.CharacterDescription, characterName);
        descriptionText.gameObject.SetActive(false);
        this.characterName = characterName;
        // Each Init call adds one more listener, and each listener raises OnCharacterClick once
        // per click.
        fullAreaButton.onClick.AddListener(OnFullAreaButtonClick);

        // avatar
        if (data.menuPrefab != null)
        {
            var character = SingletonBehaviour<GameResources>.Instance.CreateInstanceByName(data.menuPrefab);
            // Passing false for worldPositionStays keeps the model's local position and scale
            // relative to the container.
            character.transform.SetParent(imageContainer.transform, false);
            // If the model has no Animator, this is null and all the animation calls below are
            // skipped.
            characterAnimator = character.GetComponent<Animator>();
        }

        isUnlocked = MetaGame.Instance.IsCharacterUnlocked(characterName);
        if (isUnlocked)
        {
            // hide tokensText
            requiredTokensText.text = string.Empty;

            if (characterAnimator != null)
            {
                // A character that is unlocked but not selectable shows "defeated" instead of the
                // idle "deselected" pose.
                if (!MetaGame.Instance.IsCharacterSelectable(characterName))
                {
                    characterAnimator.Play("defeated");
                }
                else
                {
                    characterAnimator.Play("deselected");
                }
            }
        }
        else
        {
            if (characterAnimator != null)
            {
                characterAnimator.Play("locked");
            }

            // Locked cards show progress: the tokens owned fill %0% and the tokens needed fill
            // %1%, so 3 owned of 10 needed become "3" and "10" in the translated text.
            PlayerData data_file = ConfigData.Instance.GetCharacterData(characterName);
            // The tokens the player owns for this character are stored as its "numTokens" skill
            // value.
            int characterTokens = MetaGame.Instance.GetCharacterSkill(characterName, "numTokens");
            int neededTokens = data_file.numTokensToUnlock;
            requiredTokensText.text = Translator.Instance.Translate(Translator.TranslatorKeys.CharacterUIRequiredTokens, characterTokens.ToString(), neededTokens.ToString());
        }
    }

    public void Select()
    {
        titleText.gameObject.SetActive(true);
        descriptionText.gameObject.SetActive(true);
        // Uses the same condition as Deselect, so a card that never plays "selected" also never
        // plays "deselected" here.
        if (characterAnimator != null && isUnlocked && MetaGame.Instance.IsCharacterSelectable(characterName))
        {
            characterAnimator.Play("selected");
        }
    }

    public void Deselect()
    {
        titleText.gameObject.SetActive(false);
        descriptionText.gameObject.SetActive(false);
        if (characterAnimator != null && isUnlocked && MetaGame.Instance.IsCharacterSelectable(characterName))
        {
            characterAnimator.Play("deselected");
        }
    }

    private void OnFullAreaButtonClick()
    {
        if (OnCharacterClick != null) OnCharacterClick.Invoke(this);
    }
}
