/*
 * Runs a short prompt flow on one MultipleChoiceUI. It first asks whether the player enjoys the
 * game. Behind a fade, it then reuses the same dialog to ask for either a rating or feedback.
 * Either final answer returns to the main menu behind another fade and destroys both the dialog
 * and this object. Awake records in MetaGame that one more prompt was shown and at which
 * completed-game count.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnjoyingGameUI : SingletonBehaviour<EnjoyingGameUI>
{
    //-- References --
    MultipleChoiceUI multipleChoiceUI;

    //-- Static Methods --
    public static void InstantiateScreen()
    {
        // Built as a bare GameObject rather than from a prefab; the visible dialog is the
        // MultipleChoiceUI created in Awake.
        EnjoyingGameUI enjoyingGameUI = (new GameObject()).AddComponent<EnjoyingGameUI>();
        enjoyingGameUI.transform.SetParent(SingletonBehaviour<UIManager>.Instance.screensContainer.transform, false);
    }

    //------------------------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();

        MetaGame.Instance.NumEnjoyingGamePopups++;
        // Records the completed-game count at the moment this prompt appears.
        MetaGame.Instance.LatestEnjoyingGamePopup = MetaGame.Instance.numGamesCompleted;

        this.multipleChoiceUI = SingletonBehaviour<UIManager>.Instance.InstantiateOnScreensContainer("Prefabs/UI/MultipleChoiceUI").GetComponent<MultipleChoiceUI>();

        this.multipleChoiceUI.Init(
            Translator.Instance.Translate(Translator.TranslatorKeys.EnjoyingGameDescription),
            Translator.Instance.Translate(Translator.TranslatorKeys.EnjoyingGameYes), EnjoyingGameYes,
            Translator.Instance.Translate(Translator.TranslatorKeys.EnjoyingGameNo), EnjoyingGameNo);
    }

    void EnjoyingGameYes()
    {
        SingletonBehaviour<ScreenTransitions>.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () => {

            // Init is called again on the same dialog, replacing its text and both callbacks while
            // the screen is faded.
            this.multipleChoiceUI.Init(
                Translator.Instance.Translate(Translator.TranslatorKeys.RateGameDescription),
                Translator.Instance.Translate(Translator.TranslatorKeys.RateGameYes), () => { RateGame(true); },
                Translator.Instance.Translate(Translator.TranslatorKeys.RateGameNo), () => { RateGame(false); });

            SingletonBehaviour<ScreenTransitions>.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null);
        });
    }

    void EnjoyingGameNo()
    {
        SingletonBehaviour<ScreenTransitions>.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () => {

            this.multipleChoiceUI.Init(
                Translator.Instance.Translate(Translator.TranslatorKeys.SendFeedbackDescription),
                Translator.Instance.Translate(Translator.TranslatorKeys.SendFeedbackYes), () => { GiveFeedback(true); },
                Translator.Instance.Translate(Translator.TranslatorKeys.SendFeedbackNo), () => { GiveFeedback(false); });

            SingletonBehaviour<ScreenTransitions>.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null);
        });
    }

    void RateGame(bool rateGame)
    {
        if (rateGame)
        {
            // The game is marked as rated as soon as the store is opened.
            MetaGame.Instance.IsUserRatedTheGame = true;
            AppStore.Instance.OpenAppStore();
        }

        SingletonBehaviour<ScreenTransitions>.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () => {

            // The menu is created before this screen and its dialog are destroyed, all while the
            // screen is faded.
            MainMenuUI.InstantiateScreen();

            Destroy(this.multipleChoiceUI.gameObject);
            Destroy(this.gameObject);

            SingletonBehaviour<ScreenTransitions>.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null);
        });
    }

    void GiveFeedback(bool giveFeedback)
    {
        if (giveFeedback)
        {
            // The body carries the version and user ID from GameManager.info, and both body and
            // subject are escaped before being placed in the mailto link.
            string body = "\nUseful information:\n- Bushido Bear version: " + SingletonBehaviour<GameManager>.Instance.info.Version + "\n- UserID: " + SingletonBehaviour<GameManager>.Instance.info.UserID;
            Application.OpenURL("mailto:support@veldenia.com?body=" + CustomEscapeURL(body) + "&subject=" + CustomEscapeURL("Feedback about Bushido Bear"));
        }

        SingletonBehaviour<ScreenTransitions>.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () => {

            MainMenuUI.InstantiateScreen();

            Destroy(this.multipleChoiceUI.gameObject);
            Destroy(this.gameObject);

            SingletonBehaviour<ScreenTransitions>.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null);
        });
    }

    string CustomEscapeURL(string url)
    {
        // EscapeURL encodes spaces as '+', which a mailto link does not read as a space, so they
        // are rewritten: "a b" becomes "a+b" and then "a%20b".
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
