/*
 * Reward reveal screen. Init creates one closed box for coins and one per non-null character or
 * item token, and counts them. Each box reports back to OpenReward when opened. When the count
 * reaches zero, the close button appears and the notification check is unblocked. WaitForClick
 * ends when close is pressed, unblocks again and destroys the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestRewardUI : SingletonBehaviour<QuestRewardUI>
{
    public GameObject               itemsContainer;
    public Button                   closeButton;

    QuestRealRewards                rewards;
    /// <summary>
    /// Number of boxes not yet opened; the close button stays hidden while it is above zero.
    /// </summary>
    int                             numUnopenedRewards;
    bool                            keepWaiting;

    public static QuestRewardUI InstantiateScreen(QuestRealRewards rewards)
    {
        QuestRewardUI screen                = SingletonBehaviour<UIManager>.Instance.InstantiateOnScreensContainer("Prefabs/UI/QuestRewardUI").GetComponent<QuestRewardUI>();
        screen.Init(rewards);
        return screen;
    }

    public Coroutine WaitForClick()
    {
        return StartCoroutine(WaitForClickCoroutine());
    }

    IEnumerator WaitForClickCoroutine()
    {
        keepWaiting                         = true;
        while (keepWaiting) yield return null;
        SingletonBehaviour<GameManager>.Instance.notifications.notificationSender.UnblockConfirmationCheck();
        Destroy(gameObject);
    }

    private void Init(QuestRealRewards rewards)
    {
        numUnopenedRewards                  = 0;

        // Coins always make a single box whatever the amount. For example, 50 coins, character
        // tokens ["a", null] and item tokens ["b"] make 3 boxes.
        if (rewards.coins > 0)
        {
            numUnopenedRewards++;
            QuestRewardItemUI item          = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/QuestRewardItemUI", itemsContainer.transform).GetComponent<QuestRewardItemUI>();
            item.Init(OpenReward);
            RewardCoinsUI coinsReward       = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/RewardCoinsUI", item.rewardsContainer.transform).GetComponent<RewardCoinsUI>();
            coinsReward.Init(rewards.coins);
        }

        for (int i = 0; i < rewards.characterTokens.Count; i++)
        {
            string characterName            = rewards.characterTokens[i];
            if (characterName == null)
                continue;

            numUnopenedRewards++;
            QuestRewardItemUI item          = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/QuestRewardItemUI", itemsContainer.transform).GetComponent<QuestRewardItemUI>();
            item.Init(OpenReward);
            RewardCharacterTokenUI ctReward = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/RewardCharacterTokenUI", item.rewardsContainer.transform).GetComponent<RewardCharacterTokenUI>();
            ctReward.Init(characterName);
        }

        for (int i = 0; i < rewards.itemTokens.Count; i++)
        {
            string itemName                 = rewards.itemTokens[i];
            if (itemName == null)
                continue;

            numUnopenedRewards++;
            QuestRewardItemUI item          = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/QuestRewardItemUI", itemsContainer.transform).GetComponent<QuestRewardItemUI>();
            item.Init(OpenReward);
            RewardItemTokenUI itReward      = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/RewardItemTokenUI", item.rewardsContainer.transform).GetComponent<RewardItemTokenUI>();
            itReward.Init(itemName);
        }

        closeButton.onClick.AddListener(CloseButtonClicked);
        // With nothing to open, the close button is shown at once.
        closeButton.gameObject.SetActive(numUnopenedRewards == 0);
    }

    private void UnblockNotification()
    {
        SingletonBehaviour<GameManager>.Instance.notifications.notificationSender.UnblockConfirmationCheck();
    }

    private void OpenReward()
    {
        // The counter is decremented before the comparison. The last open shows the close button
        // and schedules UnblockNotification by method name after one second, so renaming that
        // method breaks the Invoke.
        if(--numUnopenedRewards <= 0)
        {
            Invoke("UnblockNotification", 1.0f);
            closeButton.gameObject.SetActive(true);
        }
        // The collect sound plays on every box opened.
        SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxShrineCollect));
    }

    void CloseButtonClicked()
    {
        keepWaiting                             = false;
    }
}
