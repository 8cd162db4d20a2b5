/*
 * Shows the choice between continuing and giving up a match. Awake labels both buttons, draws one
 * life icon per continue slot with used slots shown defeated, and embeds a character selector that
 * writes the chosen character to MetaGame. Continue first forces a valid character if the current
 * one cannot be selected. It then either plays an ad and continues only if the ad succeeds, or
 * continues at once. Both continue and give-up destroy the screen and raise their matching action.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameContinueUI : SingletonBehaviour<GameContinueUI>
{
    //-- References --
    public Button continueButton;
    public Text continueButtonText;
    public Button gameEndButton;
    public Text gameEndButtonText;

    public GameObject characterSelectContainer;
    CharacterSelectUI characterSelectUI;

    //-- Actions --
    public System.Action OnContinueButtonClicked;
    public System.Action OnGiveUpButtonClicked;

    public GameObject LifeIconsContainer;

    //-- Static Methods --
    public static GameContinueUI InstantiateScreen()
    {
        return SingletonBehaviour<UIManager>.Instance
            .InstantiateOnScreensContainer("Prefabs/UI/GameContinueUI")
            .GetComponent<GameContinueUI>();
    }

    //-- Private Methods --
    //--------------------------------------------------------------------------
    bool IsAdContinue()
    {
        if (MetaGame.Instance.GetAdsFreeContinues())
        {
            return false;
        }

        // An ad is needed only for the last remaining continue when the match allows two or more,
        // unless MetaGame grants ad-free continues. For example, total 3 with 1 left gives true,
        // and total 3 with 2 left gives false.
        return (SingletonBehaviour<Match>.Instance.matchStats.numContinuesTotal >= 2 && SingletonBehaviour<Match>.Instance.matchStats.numContinuesLeft == 1);
    }

    //--------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();

        continueButton.onClick.AddListener(ContinueButtonClicked);
        continueButtonText.text = Translator.Instance.Translate(IsAdContinue() ? Translator.TranslatorKeys.AdContinueButtonText : Translator.TranslatorKeys.GameContinueButtonText,
            MetaGame.Instance.currentCharacterData.name);

        this.gameEndButton.onClick.AddListener(GameEndButtonClicked);
        this.gameEndButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameEndButtonText);

        //-- Spawn lives bears --
        for (int i = 0; i <= SingletonBehaviour<Match>.Instance.matchStats.numContinuesTotal; i++)
        {
            // The inclusive bound draws numContinuesTotal + 1 icons, and an icon is alive when its
            // index exceeds the used count, total minus left. For example, with total 2 and 1
            // left, 1 is used, so icons 0 and 1 are defeated and icon 2 is alive.
            string prefabName = i > (SingletonBehaviour<Match>.Instance.matchStats.numContinuesTotal - SingletonBehaviour<Match>.Instance.matchStats.numContinuesLeft) ? "Prefabs/UI/BearLive" : "Prefabs/UI/BearLiveDefeated";
            SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf(prefabName, this.LifeIconsContainer.transform);
        }

        //-- Character Select --
        this.characterSelectUI = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/CharacterSelectUI", characterSelectContainer.transform).GetComponent<CharacterSelectUI>();
        this.characterSelectUI.OnCharacterChanged += OnCharacterChanged;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    //--------------------------------------------------------------------------
    void ContinueButtonClicked()
    {
        if (!MetaGame.Instance.IsCharacterSelectable(MetaGame.Instance.character))
        {
            // Returns without continuing, so the player must press continue again after the forced
            // pick.
            this.characterSelectUI.ForceValidRandomCharacter();
            return;
        }

        if (IsAdContinue())
        {
            // Subscribed before playing so the result is not missed; OnAdFinished unsubscribes
            // itself.
            SingletonBehaviour<AdsManager>.Instance.OnAdFinished += OnAdFinished;
            if (!SingletonBehaviour<AdsManager>.Instance.PlayAVideo("GameContinue", KeepStateTypes.gameContinue))
            {
                // When no video can play, the failure path runs directly: it unsubscribes and
                // leaves the screen open.
                OnAdFinished(false, string.Empty, string.Empty);
            }
        }
        else
        {
            ContinueGame();
        }
    }

    void ContinueGame()
    {
        // Destroy takes effect at the end of the frame, so raising the action afterwards still
        // runs normally.
        Destroy(this.gameObject);

        if (OnContinueButtonClicked != null)
        {
            OnContinueButtonClicked();
        }
    }

    void OnAdFinished(bool success, string provider, string location)
    {
        SingletonBehaviour<AdsManager>.Instance.OnAdFinished -= OnAdFinished;

        if (success)
        {
            ContinueGame();
        }
    }

    //--------------------------------------------------------------------------
    void GameEndButtonClicked()
    {
        Destroy(this.gameObject);

        if (OnGiveUpButtonClicked != null)
        {
            OnGiveUpButtonClicked();
        }
    }

    //--------------------------------------------------------------------------
    private void OnCharacterChanged(string characterName)
    {
        // Only stores the pick; whether it is valid is checked when continue is pressed.
        MetaGame.Instance.character = characterName;
    }
}
