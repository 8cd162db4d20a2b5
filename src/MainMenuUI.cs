/*
 * Builds the main menu screen. On creation it refreshes quest state, wires each button to a
 * handler and fills its label from the translator. It then decides which tutorial, if any, to
 * show. The three tutorial checks run in a fixed order through a shared didShowTutorial flag, so
 * at most one of the shrine, upgrades and character-limit messages opens per visit, and the quests
 * menu opens by itself only when none did. Most buttons fade the screen in, destroy this menu,
 * create the target screen and fade back out; the quests button instead opens its menu on top.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


using Soomla.Store;

public class MainMenuUI : SingletonBehaviour<MainMenuUI>
{
    public Button playButton;
    public Text playButtonText;
    public Button customizeButton;
    public Text customizeButtonText;
    public Button shrineButton;
    public Text shrineButtonText;
    public Button upgradeButton;
    public Text upgradeButtonText;
    public Button optionsButton;
    public Button storeButton;
    public Text storeButtonText;
    public Button questsButton;
    public Text questsButtonText;
    public GameObject questsNotification;
    public Text questsNotificationText;


    /// <summary>
    /// Loads the menu prefab by its resource path into the shared screens container; Awake then
    /// runs on the new instance and sets it up.
    /// </summary>
    public static void InstantiateScreen()
    {
        UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/MainMenuUI");
    }

    protected override void Awake()
    {
        base.Awake();

        // Generates new quests if they are due and clears progress on quests that must be finished
        // within one game, before the badge below reads the quest counts.
        if (Quests.HasInstance)
        {
            Quests.Instance.CheckGenerateNewQuests();
            Quests.Instance.ResetQuestsThatHaveToBeCompletedOnASingleGame();
        }
    
        playButton.onClick.AddListener(PlayButtonClicked);
        playButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MainMenuPlay);
        customizeButton.onClick.AddListener(CustomizeButtonClicked);
        customizeButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MainMenuCustomize);
        upgradeButton.onClick.AddListener(UpgradeButtonClicked);
        upgradeButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MainMenuUpgrade);
        shrineButton.onClick.AddListener(ShrineButtonClicked);
        shrineButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MainMenuShrine);
        storeButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MainMenuStore);
        storeButton.onClick.AddListener(StoreButtonClicked);
        questsButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MainMenuQuests);
        questsButton.onClick.AddListener(QuestsButtonClicked);
        optionsButton.onClick.AddListener(OptionsButtonClicked);

        // The badge shows only while new quests are not pending and at least one quest is left;
        // e.g. numQuestsLeft 2 with no wait shows "2", while 0 hides the badge.
        questsNotification.SetActive(Quests.Instance.isWaitingForNextQuests == false && Quests.Instance.numQuestsLeft > 0);

        questsNotificationText.text = Quests.Instance.numQuestsLeft.ToString();


        bool didShowTutorial = false;

        // An active shrine tutorial highlights the shrine button; otherwise the shrine button
        // stays hidden until that tutorial is marked done.
        if(MetaGame.Instance.IsShowShrineTutorial)
        {
            didShowTutorial = true;
            UIManager.Instance.InstantiateMultiStepMessage(Translator.TranslatorMultistepKeys.ShrineFreeCoins, new GameObject[]{shrineButton.gameObject});
        }
        else
        {
            if(MetaGame.Instance.IsTutorialShrineCoinsDone == false)
            {
                shrineButton.gameObject.SetActive(false);
            }
        }

        // The else branch also runs when the shrine tutorial was just shown, so in that case the
        // upgrade button is hidden unless its tutorial is already done.
        if(didShowTutorial == false && MetaGame.Instance.IsShowUpgradesTutorial)
        {
            didShowTutorial = true;
            UIManager.Instance.InstantiateMultiStepMessage(Translator.TranslatorMultistepKeys.UpgradesTutorialStart, new GameObject[]{upgradeButton.gameObject});
        }
        else
        {
            if(MetaGame.Instance.IsUpgradesTutorialDone == false)
            {
                upgradeButton.gameObject.SetActive(false);
            }
        }


        if(didShowTutorial == false)
        {
            // The character-limit message appears once three or more characters are unlocked, and
            // it is marked done only in the message's completion callback, not when it opens.
            if(MetaGame.Instance.numUnlockedCharacters >= 3 &&
               MetaGame.Instance.IsCharacterLimitTutorialDone == false)
            {
                didShowTutorial = true;

                UIManager.Instance.InstantiateMultiStepMessage(Translator.TranslatorMultistepKeys.CharacterLimitTutorial, null, delegate
                {
                    MetaGame.Instance.IsCharacterLimitTutorialDone = true;
                });
            }
        }


        // Moves the baseline to the current cash once cash has grown by the configured amount;
        // e.g. baseline 100 and threshold 50 update at cash 150 or more, while cash 149 leaves the
        // baseline at 100.
        if (MetaGame.Instance.cash >= MetaGame.Instance.numCoinsWhenLastDrawAttentionToHomeButton + ConfigData.Instance.data.numCoinsToDrawAttentionToHomeButton)
        {
            MetaGame.Instance.numCoinsWhenLastDrawAttentionToHomeButton = MetaGame.Instance.cash;
        }

        // The coroutine waits one frame, so the quests menu is created only after this Awake has
        // finished.
        if(didShowTutorial == false && Quests.Instance.allCurrentQuestsCompleted)
        {
            StartCoroutine(QuestsMenuOnNextFrame());
        }
    }

    /// <summary>
    /// The swap runs inside the fade-in callback, so the old menu is destroyed and the stages
    /// screen created while the screen is covered, then the fade-out reveals it.
    /// </summary>
    void PlayButtonClicked()
    {
        ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, delegate
        {
            Destroy(gameObject);
            StagesUI.InstantiateScreen();
            ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade);
        });
    }

    void CustomizeButtonClicked()
    {
        ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, delegate
        {
            Destroy(gameObject);
            CustomizeUI.InstantiateScreen();
            ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade);
        });

    }

    void UpgradeButtonClicked()
    {
        // An active upgrades tutorial is torn down before leaving, since its highlight points at
        // this menu's upgrade button.
        if(MetaGame.Instance.IsShowUpgradesTutorial)
        {
            UIManager.Instance.TutorialOffAndRemoveAll();
        }

        ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, delegate
        {
            Destroy(gameObject);
            // The upgrade button leads to StoreUI, while the store button leads to MarketUI.
            StoreUI.InstantiateScreen();
            ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade);
        });
    }

    void ShrineButtonClicked()
    {
        // Same as the upgrade handler: the shrine tutorial highlights a button on this menu, so it
        // is removed before the menu is destroyed.
        if(MetaGame.Instance.IsShowShrineTutorial)
        {
            UIManager.Instance.TutorialOffAndRemoveAll();
        }

        ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, delegate
        {
            Destroy(gameObject);
            ShrineUI.InstantiateScreen(true);
            ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade);
        });
    }

    void OptionsButtonClicked()
    {
        ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, delegate
        {
            Destroy(gameObject);
            OptionsUI.InstantiateScreen();
            ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade);
        });
    }

    void StoreButtonClicked()
    {
        ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, delegate
        {
            Destroy(gameObject);
            MarketUI.InstantiateScreen();
            ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade);
        });
    }

    void QuestsButtonClicked()
    {
        // Opens the quest menu without a fade and without destroying this menu, so the main menu
        // stays in place beneath it.
        QuestMenuUI.InstantiateScreen(false);
    }

    IEnumerator QuestsMenuOnNextFrame()
    {
        yield return null;
        QuestsButtonClicked();
    }

    void Update()
    {
        // The back key asks to quit only when this menu is the only child under its parent, so a
        // back press with another object beside it does nothing here; only a Yes choice quits the
        // application.
        if (Input.GetKeyDown(KeyCode.Escape) && transform.parent.childCount == 1)
        {
            UIManager.Instance.InstantiateQuestionPopup(Translator.TranslatorKeys.QuitConfirm, delegate(ConfirmationPopup.Choice choice)
                                                       {
                if (choice == ConfirmationPopup.Choice.Yes)
                {
                    Application.Quit();
                }
            }, false, Translator.TranslatorKeys.Yes, Translator.TranslatorKeys.No, Translator.TranslatorKeys.Maybe);
        }
    }
}
