/*
 * Yes/no confirmation for replacing a quest. Awake sets the translated texts and wires both
 * buttons. InstantiateScreen then stores the callback, which each button invokes with its answer
 * before destroying the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestReplaceDialogUI : SingletonBehaviour<QuestReplaceDialogUI>
{
    public Text                                 replaceQuestTitle;

    public Button                               replaceQuestButtonYes;
    public Text                                 replaceQuestButtonYesText;

    public Button                               replaceQuestButtonNo;
    public Text                                 replaceQuestButtonNoText;

    System.Action<bool>                         buttonPressedCallback;

    public static void InstantiateScreen(System.Action<bool> callback)
    {
        QuestReplaceDialogUI screen             = SingletonBehaviour<UIManager>.Instance.InstantiateOnScreensContainer("Prefabs/UI/QuestReplaceDialogUI").GetComponent<QuestReplaceDialogUI>();
        // The callback is assigned after instantiation, which is why Awake sets up only texts and
        // listeners.
        screen.buttonPressedCallback            = callback;
    }

    protected override void Awake()
    {
        // The base Awake runs first so its behaviour is kept before the UI is set up.
        base.Awake();

        replaceQuestTitle.text                              = Translator.Instance.Translate(Translator.TranslatorKeys.ReplaceQuestTitle);
        replaceQuestButtonYes.onClick.AddListener(ReplaceQuestButtonYesClicked);
        replaceQuestButtonYesText.text                      = Translator.Instance.Translate(Translator.TranslatorKeys.ReplaceQuestButtonYes);
        replaceQuestButtonNo.onClick.AddListener(ReplaceQuestButtonNoClicked);
        replaceQuestButtonNoText.text                       = Translator.Instance.Translate(Translator.TranslatorKeys.ReplaceQuestButtonNo);
    }

    void ReplaceQuestButtonYesClicked()
    {
        // Requires buttonPressedCallback to be set, as InstantiateScreen does. The callback runs
        // before the dialog is destroyed.
        buttonPressedCallback(true);
        Destroy(gameObject);
    }

    void ReplaceQuestButtonNoClicked()
    {
        buttonPressedCallback(false);
        Destroy(gameObject);
    }
}
