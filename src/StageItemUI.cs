/*
 * Builds one stage card in the stage carousel: Init fills the translated texts, spawns the stage
 * icon and picks one of three looks (coming soon, unlocked, or locked behind a quest count). The
 * card reports clicks through OnItemClick. Select and Deselect are called by the owning list as
 * the highlight moves, and they animate only unlocked cards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StageItemUI : MonoBehaviour
{
    public Text stageTitle;
    public Text description;
    public Text quote;
    /// <summary>
    /// Init replaces this with the spawned icon's Animator, which may be null, so every Play call
    /// checks it first.
    /// </summary>
    public Animator animator;
    public Button fullAreaButton;
    public GameObject imageContainer;

    public Action<StageItemUI> OnItemClick;

    /// <summary>
    /// Stays false for stages that are not available, so Select and Deselect never animate those
    /// cards.
    /// </summary>
    private bool isUnlocked;

    public string stageName { get; private set; }

    public void Init(string stageName, StageData data)
    {
        fullAreaButton.onClick.AddListener(OnFullAreaButtonClick);

        stageTitle.text = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.StageName, stageName);
        quote.text = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.StageQuote, stageName);

        this.stageName = stageName;

        GameObject icon = SingletonBehaviour<GameResources>.Instance.CreateInstanceByName(data.iconPrefab);
        // Passing false keeps the icon's local position, rotation and scale under the container
        // instead of its world placement.
        icon.transform.SetParent(imageContainer.transform, false);
        animator = icon.GetComponent<Animator>();

        if (data.isAvailable == false)
        {
            description.text = Translator.Instance.Translate(Translator.TranslatorKeys.StageComingSoon);
            if (animator != null)
            {
                animator.Play("locked");
            }
        }
        else
        {
            isUnlocked = StageManager.IsStageAvailableAndUnlocked(stageName);

            if (isUnlocked)
            {
                description.text = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.StageDescription, stageName);
                if (animator != null)
                {
                    animator.Play("deselected");
                }
            }
            else
            {
                if (animator != null)
                {
                    animator.Play("locked");
                }

                // The quest count is formatted with group separators; for example, 1200 becomes
                // 1,200 in an English culture.
                description.text = Translator.Instance.Translate(Translator.TranslatorKeys.StageCompleteQuestToUnlock, data.minRequiredQuestNumber.ToString("n0"));
            }
        }
    }

    public void Select()
    {
        if (animator != null && isUnlocked)
        {
            animator.Play("selected");
        }
    }

    public void Deselect()
    {
        if (animator != null && isUnlocked)
        {
            animator.Play("deselected");
        }
    }

    private void OnFullAreaButtonClick()
    {
        if (OnItemClick != null)
        {
            OnItemClick(this);
        }
    }
}
