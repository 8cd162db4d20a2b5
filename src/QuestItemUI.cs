/*
 * One row in a quest list. Init binds the quest and shows its description, icon and completed
 * state, styled by the look settings. The swap button is hidden when the settings turn it off, the
 * replacement cooldown is still running, or the quest is complete. Swapping is a chain: the click
 * stores the quest index and location on the Quests singleton and opens a confirmation dialog. A
 * yes answer plays an ad, and a successful ad replaces the quest and calls the refresh callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class QuestItemUI : MonoBehaviour
{
    public Text                 description;
    public Button               swapButton;
    public Image                swapButtonTop;
    public Image                swapButtonBottom;
    public Image                swapButtonIcon;
    public GameObject           completedBG;
    public GameObject           completedCheck;
    public GameObject           iconContainer;
    

    QuestBase                   quest;
    string                      location;
    Action                      refreshListOfQuests;
    
    public void Init(QuestBase quest, QuestSetUI.QuestSetLookSettings lookSettings, Action refreshListOfQuests, string location, int width = -1)
    {
        bool showSwap           = lookSettings.showSwapButton;
        // The cooldown is compared with the local device clock.
        if (SingletonBehaviour<Quests>.Instance.metagameData.resetTimeForUsingQuestReplacementAgain > DateTime.Now)
            showSwap = false;

        this.quest              = quest;
        this.refreshListOfQuests = refreshListOfQuests;
        this.location           = location;
        description.text        = quest.GetLongDescription(false);
        // The listener is added on every Init call, so each row is meant to be initialised once.
        swapButton.onClick.AddListener(ReloadButtonClicked);
        bool isCompleted        = quest.data.completed;
        completedBG.SetActive(isCompleted);
        completedCheck.SetActive(isCompleted);
        quest.SetIcon(iconContainer.transform);

        swapButton.gameObject.SetActive(showSwap && !isCompleted);
        swapButtonTop.color     = lookSettings.swapButtonColorTop;
        swapButtonBottom.color  = lookSettings.swapButtonColorBottom;
        swapButtonIcon.color    = lookSettings.swapButtonColorIcon;

        // The default width of -1 leaves the layout's preferred width untouched.
        if(width > 0)
            GetComponent<LayoutElement>().preferredWidth    = width;

        GetComponent<Image>().color = lookSettings.itemColor;
        completedBG.GetComponent<Image>().color = lookSettings.itemCompletedColor;
        description.color = lookSettings.itemTextColor;
    }

    void ReloadButtonClicked()
    {
        // The index is looked up by reference in currentQuests and kept on the Quests singleton,
        // where OnAdFinished reads it back. It is -1 if the quest is no longer in the list.
        SingletonBehaviour<Quests>.Instance.questIndexWeAreTryingToReplace  = SingletonBehaviour<Quests>.Instance.currentQuests.IndexOf(quest);
        SingletonBehaviour<Quests>.Instance.locationFromWhereWeAreTryingToReplaceQuest = location;
        if (SingletonBehaviour<Quests>.Instance.questIndexWeAreTryingToReplace == -1)
        {
            Debug.LogError("cant replace quest because index == -1");
            return;
        }
        QuestReplaceDialogUI.InstantiateScreen(ReplaceDialogCallback);
    }

    void ReplaceDialogCallback(bool clickedYes)
    {
        if (clickedYes)
        {
            // The subscription is made before the ad starts so that a finish event is not missed;
            // OnAdFinished removes it again.
            SingletonBehaviour<AdsManager>.Instance.OnAdFinished                += OnAdFinished;
            // When no ad can be played, the flow is finished as a failed ad, which only
            // unsubscribes.
            if (!SingletonBehaviour<AdsManager>.Instance.PlayAVideo(location, KeepStateTypes.replaceQuest))
                OnAdFinished(false, string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// The location parameter hides the field, so the replacement below uses the value passed in
    /// here. That value is the empty string when called from ReplaceDialogCallback.
    /// </summary>
    void OnAdFinished(bool success, String adProvider, String location)
    {
        SingletonBehaviour<AdsManager>.Instance.OnAdFinished                    -= OnAdFinished;

        if (success)
        {
            SingletonBehaviour<Quests>.Instance.ReplaceQuestWithRandomQuest(SingletonBehaviour<Quests>.Instance.questIndexWeAreTryingToReplace, location);
            if(refreshListOfQuests != null)
                refreshListOfQuests();
        }
    }
}
