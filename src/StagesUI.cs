/*
 * Runs the stage select screen. Awake sets the translated labels, registers the home button and
 * back action, and creates a StageSelectUI whose item changes update selectedStage; Start then
 * fills it. Continue starts a match only for an unlocked stage, and both exits remove the back
 * action and fade out before destroying the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class StagesUI : SingletonBehaviour<StagesUI>
{
    public GameObject itemsContainer;
    public Button homeButton;

    public Button continueButton;
    public Text continueButtonText;

    public Text stageSelectText;

    private StageSelectUI stageSelectUI;

    /// <summary>
    /// Starts from the last stage chosen, so Continue works before the carousel reports any change.
    /// </summary>
    private string selectedStage = MetaGame.Instance.LatestSelectedStage;

    public static void InstantiateScreen()
    {
        SingletonBehaviour<UIManager>.Instance.InstantiateOnScreensContainer("Prefabs/UI/StagesUI");
    }

    protected override void Awake()
    {
        base.Awake();

        stageSelectText.text = Translator.Instance.Translate(Translator.TranslatorKeys.StageSelect);

        homeButton.onClick.AddListener(HomeButtonClicked);
        SingletonBehaviour<InputManager>.Instance.PushCancelAction(HomeButtonClicked, this);

        continueButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.StageSelectContinue);
        continueButton.onClick.AddListener(ContinueButtonClicked);

        stageSelectUI = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/StageSelectUI", itemsContainer.transform).GetComponent<StageSelectUI>();
        stageSelectUI.OnItemChanged += OnItemChanged;
    }

    void Start()
    {
        // Filling happens in Start, after the child created in Awake has run its own Awake.
        stageSelectUI.AddItems();
    }

    private void HomeButtonClicked()
    {
        // Removed before fading, so the back action is no longer registered for a screen that is
        // about to be destroyed.
        SingletonBehaviour<InputManager>.Instance.RemoveCancelAction(HomeButtonClicked);

        SingletonBehaviour<ScreenTransitions>.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () =>
        {
            Destroy(gameObject);
            MainMenuUI.InstantiateScreen();
            SingletonBehaviour<ScreenTransitions>.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade);
        }, 0.15f);
    }

    private void ContinueButtonClicked()
    {
        if (StageManager.IsStageAvailableAndUnlocked(selectedStage) == false)
        {
            return;
        }

        // Stored before the match is created with the autoselectFromLatestSelected group.
        MetaGame.Instance.LatestSelectedStage = selectedStage;

        SingletonBehaviour<InputManager>.Instance.RemoveCancelAction(HomeButtonClicked);

        SingletonBehaviour<ScreenTransitions>.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () =>
        {
            Match.InstantiateNewMatch(StageManager.StageGroup.autoselectFromLatestSelected);
            Destroy(gameObject);
        }, 0.15f);
    }

    private void OnItemChanged(string stageName)
    {
        selectedStage = stageName;
    }
}
