/*
 * Full-screen quest menu with two layouts. The first is a waiting panel with a countdown until new
 * quests appear. The second lists the current quests and shows either a reward preview or a
 * collect button. InstantiateScreen refreshes quest generation, creates the prefab and calls Init.
 * Leaving the menu goes through HomeButtonClicked, which fires the exit animation, and then
 * ExitAnimationDone. In interstitial mode the caller yields on WaitForClick and the screen ends
 * when keepWaiting clears; otherwise ExitAnimationDone destroys the screen directly. Collecting
 * rewards chains the reward screen, an optional newsletter screen, the clearing of quests and the
 * exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestMenuUI : SingletonBehaviour<QuestMenuUI>
{
    public Text                                         titleText;
    public Text                                         subtitleText;
    public Button                                       homeButton;

    public Button                                       collectRewardsButton;
    public Text                                         collectRewardsButtonText;

    public GameObject                                   rewardsContainer;
    public GameObject                                   itemsContainer;

    public Animator                                     animator;

    public GameObject                                   coinsReward;
    public Text                                         coinsAmount;

    public GameObject                                   characterTokensReward;
    public Text                                         characterTokensAmount;

    public GameObject                                   itemTokensReward;
    public Text                                         itemTokensAmount;

    public GameObject                                   currentQuests;
    public GameObject                                   noQuests;
    public Text                                         noQuestsText;
    public Text                                         noQuestsCountdown;

    public QuestSetUI.QuestSetLookSettings              questLookSettings;

    bool                                                keepWaiting;
    bool                                                interstitial;

    /// <summary>
    /// Quest generation is checked before the screen is built, so Init reads up-to-date waiting and
    /// quest state.
    /// </summary>
    public static QuestMenuUI InstantiateScreen(bool interstitial)
    {
        SingletonBehaviour<Quests>.Instance.CheckGenerateNewQuests();
        QuestMenuUI screen                  = SingletonBehaviour<UIManager>.Instance.InstantiateOnScreensContainer("Prefabs/UI/QuestMenuUI").GetComponent<QuestMenuUI>();
        screen.Init(interstitial);
        return screen;
    }

    public Coroutine WaitForClick()
    {
        return StartCoroutine(WaitForClickCoroutine());
    }

    /// <summary>
    /// Polls once per frame; only ExitAnimationDone clears keepWaiting, and only in interstitial
    /// mode.
    /// </summary>
    IEnumerator WaitForClickCoroutine()
    {
        keepWaiting                         = true;
        while (keepWaiting) yield return null;
        Destroy(gameObject);
    }

    /// <summary>
    /// Updates the countdown every frame until the screen is destroyed, which stops its coroutines.
    /// Minutes and seconds are padded to two digits, for example 2 h 5 min 7 s shows as "2:05:07".
    /// </summary>
    IEnumerator NewQuestsCountdownCoroutine()
    {
        while (true)
        {
            TimeSpan dif                        = SingletonBehaviour<Quests>.Instance.metagameData.currentQuestsResetTime - System.DateTime.Now;
            // Once the reset time passes, dashes are shown instead of a negative time. Whole days
            // count into the hours, so a gap over 24 hours shows e.g. 30:00:00.
            if (dif.Ticks <= 0)
                noQuestsCountdown.text          = "---";
            else
                noQuestsCountdown.text          = (int)dif.TotalHours + ":" + dif.Minutes.ToString("00") + ":" + dif.Seconds.ToString("00");
            yield return null;
        }
    }

    /// <summary>
    /// A missing monitor counts as offline and gets the connect message. Otherwise the player is
    /// asked to check the device time.
    /// </summary>
    string ConnectToInternetText()
    {
        if(!SingletonBehaviour<InternetConnectionMonitor>.HasInstance || !SingletonBehaviour<InternetConnectionMonitor>.Instance.IsConnected)
            return Translator.Instance.Translate(Translator.TranslatorKeys.PleaseConnectToGenerateQuestsResetTime);

        return Translator.Instance.Translate(Translator.TranslatorKeys.CheckDeviceTimeToGenerateQuestsResetTime);
    }

    void Init(bool interstitial)
    {
        this.interstitial = interstitial;

        homeButton.onClick.AddListener(HomeButtonClicked);
        // Interstitial mode hides the home button, but the cancel action is still pushed, so back
        // input can still leave.
        homeButton.gameObject.SetActive(!interstitial);
        SingletonBehaviour<InputManager>.Instance.PushCancelAction(HomeButtonClicked, this);

        if (SingletonBehaviour<Quests>.Instance.isWaitingForNextQuests)
        {
            noQuests.SetActive(true);
            currentQuests.SetActive(false);

            // The waiting panel has three cases. If no reset time exists yet, the player is asked
            // to connect. If the reset time is already past, the same message goes in the
            // countdown field. Otherwise a live countdown runs.
            if (SingletonBehaviour<Quests>.Instance.metagameData.hasToGenerateQuestsResetTime)
                noQuestsText.text           = ConnectToInternetText();
            else
            {
                noQuestsText.text           = Translator.Instance.Translate(Translator.TranslatorKeys.NewQuestsTomorrow);

                if (SingletonBehaviour<Quests>.Instance.metagameData.currentQuestsResetTime < DateTime.Now)
                    noQuestsCountdown.text  = ConnectToInternetText();
                else
                    StartCoroutine(NewQuestsCountdownCoroutine());
            }
        }
        else
        {
            currentQuests.SetActive(true);
            noQuests.SetActive(false);

            titleText.text          = Translator.Instance.Translate(Translator.TranslatorKeys.QuestMenuTitle, SingletonBehaviour<Quests>.Instance.metagameData.numQuest.ToString());
            subtitleText.text       = Translator.Instance.Translate(Translator.TranslatorKeys.QuestMenuRewardsTitle);
            // The collect button starts hidden; ShowRewardsOrCollectButton reveals it once every
            // current quest is complete.
            collectRewardsButton.gameObject.SetActive(false);
            collectRewardsButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.QuestMenuCollectRewards);

            UpdateCurrentQuestsList();

            ShowRewardsOrCollectButton();
        }

        SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxDojoCardFlipOver), 1.0f, 1.0f, 0.25f);
    }

    public void UpdateCurrentQuestsList()
    {
        // Destroy is deferred, so old rows stay until the end of the frame while the new ones are
        // added.
        foreach (Transform t in itemsContainer.transform)
            Destroy(t.gameObject);

        foreach (QuestBase q in SingletonBehaviour<Quests>.Instance.GetCurrentQuests())
        {
            QuestItemUI item        = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/QuestItemUI", itemsContainer.transform).GetComponent<QuestItemUI>();
            QuestSetUI.QuestSetLookSettings lookSetting = questLookSettings;
            // Swapping is offered only after the initial quest sets, for example with 3 initial
            // entries the button appears from numQuest 4.
            lookSetting.showSwapButton  = SingletonBehaviour<Quests>.Instance.metagameData.numQuest > ConfigData.Instance.data.initialQuests.Length;
            // A replacement rebuilds the whole list, so the swapped quest gets a fresh row.
            item.Init(q, lookSetting, () => { UpdateCurrentQuestsList(); }, "ReplaceQuestFromQuestMenu");
        }
    }

    private void ShowRewardsOrCollectButton()
    {
        // When everything is complete, the collect button replaces the reward preview and
        // subtitle.
        if (SingletonBehaviour<Quests>.Instance.allCurrentQuestsCompleted)
        {
            collectRewardsButton.gameObject.SetActive(true);
            rewardsContainer.SetActive(false);
            subtitleText.gameObject.SetActive(false);
            // The listener is added only here, and CollectRewardsCoroutine removes it first so
            // rewards cannot be collected twice.
            collectRewardsButton.onClick.AddListener(CollectRewardsButtonClicked);
        }
        else
        {
            QuestRewards rewards                = SingletonBehaviour<Quests>.Instance.ComputeTotalRewards();
            // Each reward line is hidden when its amount is zero.
            coinsAmount.text                    = "x" + rewards.coins;
            coinsReward.SetActive(rewards.coins > 0);

            characterTokensAmount.text          = "x" + rewards.characterTokens;
            characterTokensReward.SetActive(rewards.characterTokens > 0);

            itemTokensAmount.text               = "x" + rewards.itemTokens;
            itemTokensReward.SetActive(rewards.itemTokens > 0);
        }
    }

    private void HomeButtonClicked()
    {
        // Cancel action and listeners are removed so the exit runs only once. Ending the screen is
        // left to ExitAnimationDone.
        SingletonBehaviour<InputManager>.Instance.RemoveCancelAction(HomeButtonClicked);
        homeButton.onClick.RemoveAllListeners();
        animator.SetTrigger("exit");
        SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxDojoCardFlipBack), 1.0f, 1.0f);
    }

    private void CollectRewardsButtonClicked()
    {
        StartCoroutine(CollectRewardsCoroutine());
    }

    private IEnumerator CollectRewardsCoroutine()
    {
        collectRewardsButton.onClick.RemoveAllListeners();
        QuestRewards rewards                    = SingletonBehaviour<Quests>.Instance.ComputeTotalRewards();
        // Rewards are granted before the reward screen opens; the screen only displays the granted
        // result.
        QuestRealRewards realRewards            = SingletonBehaviour<Quests>.Instance.ComputeAndGiveRealRewards(rewards);
        QuestRewardUI rewardUI                  = QuestRewardUI.InstantiateScreen(realRewards);
        yield return rewardUI.WaitForClick();

        if (!MetaGame.Instance.IsNewsletterSignedUp)
        {
            // The newsletter offer appears only when not signed up and numQuest is exactly 2. The
            // coroutine waits until that screen's instance is gone.
            if (SingletonBehaviour<Quests>.Instance.metagameData.numQuest == 2)
            {
                NewsletterUI.InstantiateScreen(false);
                while (SingletonBehaviour<NewsletterUI>.HasInstance) yield return null;
            }
        }

        // Quests are cleared only after the reward and newsletter screens close, and then the menu
        // exits as if home was pressed.
        SingletonBehaviour<Quests>.Instance.ClearCurrentQuestsAndWaitBeforeGeneratingNewOnes();

        HomeButtonClicked();
    }

    private void ExitAnimationDone()
    {
        if (interstitial)
            keepWaiting                         = false;
        else 
            Destroy(gameObject);
    }
}
