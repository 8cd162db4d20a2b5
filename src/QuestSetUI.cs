/*
 * Builds a quest panel inside a container. InstantiateOnContainer creates the prefab, converts the
 * container's width into canvas reference points and hands it to Init. Init then shows either a
 * waiting message or the current quest items. UpdateCurrentQuestsList builds one QuestItemUI per
 * quest and passes itself to each item as a callback, so the list can redraw itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestSetUI : MonoBehaviour 
{
	[System.Serializable]
	public struct QuestSetLookSettings
	{
		public bool showSwapButton;
		public bool showTitle;
		public Color bgColor, itemColor, itemCompletedColor, itemTextColor, swapButtonColorTop, swapButtonColorBottom, swapButtonColorIcon;
	}

	public Text questsSetNumberText;
	public RectTransform questsBackground;
	public GameObject currentQuests, questItemsContainer, noQuests;
	public Text noQuestsText;

	int width;
	string location;
	QuestSetLookSettings lookSettings;

	public static void InstantiateOnContainer(RectTransform container, QuestSetLookSettings lookSettings, string location)
	{
		var questSetUI = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/QuestSetUI", container).GetComponent<QuestSetUI>();

		// Super hack to get a width of the rect in logical points
		float scaleOfReferenceToReal = container.GetComponentInParent<CanvasScaler>().referenceResolution.x / Screen.width;
		float containerWidthInRealPixels = (container.anchorMax.x - container.anchorMin.x) * Screen.width;
		// Example: a reference width of 1080 on a 2160-pixel screen gives a scale of 0.5. A
		// container anchored from 0 to 1 spans 2160 pixels, which is 1080 points, and a
		// sizeDelta.x of -40 brings it to 1040.
		float containerWidthInLogicalPoints = containerWidthInRealPixels * scaleOfReferenceToReal + container.sizeDelta.x;

		questSetUI.Init((int)containerWidthInLogicalPoints, lookSettings, location);
	}

	void Init(int width, QuestSetLookSettings lookSettings, string location) 
	{
		// During a tutorial match the whole panel is hidden, and nothing is stored or built.
		if(SingletonBehaviour<Match>.HasInstance && SingletonBehaviour<Match>.Instance.IsTutorial)
		{
			questsBackground.gameObject.SetActive(false);
			currentQuests.SetActive(false);
			noQuests.SetActive(false);
		} else {
			this.width = width;
			this.location = location;
			this.lookSettings = lookSettings;

			// The swap button is hidden while numQuest is within the initial quest count, for
			// example with 3 initial quests and numQuest 3. Only the stored copy changes: the
			// parameter used below for the colours and title is unaffected, and the quest items
			// receive the stored copy.
			if(SingletonBehaviour<Quests>.Instance.metagameData.numQuest <= ConfigData.Instance.data.initialQuests.Length)
			{
				this.lookSettings.showSwapButton = false;
			}

			questsBackground.sizeDelta = new Vector2(width, questsBackground.sizeDelta.y);
			questsBackground.GetComponent<Image>().color = lookSettings.bgColor;

			noQuestsText.color = lookSettings.itemTextColor;
			noQuestsText.rectTransform.sizeDelta = new Vector2(width - 20, noQuestsText.rectTransform.sizeDelta.y);

			questsSetNumberText.gameObject.SetActive(lookSettings.showTitle);

			// Between quest sets only a message shows. If the reset time still has to be generated
			// it is a connectivity or device-time hint; otherwise it is a wait-until-tomorrow
			// text.
			if(SingletonBehaviour<Quests>.Instance.isWaitingForNextQuests)
			{
				noQuests.SetActive(true);
				currentQuests.SetActive(false);

				if(SingletonBehaviour<Quests>.Instance.metagameData.hasToGenerateQuestsResetTime)
				{
					// Connect to internet message
					noQuestsText.text = ConnectToInternetText();   
				} else
				{
					noQuestsText.text = Translator.Instance.Translate(Translator.TranslatorKeys.NewQuestsTomorrow); 		
				}
			} else {
				currentQuests.SetActive(true);
				noQuests.SetActive(false);

				questsSetNumberText.text = Translator.Instance.Translate(Translator.TranslatorKeys.QuestMenuTitle, SingletonBehaviour<Quests>.Instance.metagameData.numQuest.ToString());

				UpdateCurrentQuestsList();
			}
		}
	}

	public void UpdateCurrentQuestsList()
	{
		// Destroy is deferred to the end of the frame, so the children can be destroyed while
		// iterating, and the new items sit beside them until then.
		foreach (Transform child in questItemsContainer.transform)
		{
			Destroy(child.gameObject);
		}

		System.Collections.Generic.List<QuestBase> currentQuests = SingletonBehaviour<Quests>.Instance.GetCurrentQuests();
		foreach (QuestBase quest in currentQuests)
		{
			var questItem = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/QuestItemUI", questItemsContainer.transform).GetComponent<QuestItemUI>();
			questItem.Init(quest, lookSettings, delegate() {
				// volver a actualizar despues de animacion
				UpdateCurrentQuestsList();
			}, "ReplaceQuestFrom"+location, width - 20);
		}
	}

	string ConnectToInternetText()
	{
		// A missing monitor counts as offline. When the device is online, the problem is taken to
		// be the device clock.
		if(!SingletonBehaviour<InternetConnectionMonitor>.HasInstance || !SingletonBehaviour<InternetConnectionMonitor>.Instance.IsConnected)
		{
			return Translator.Instance.Translate(Translator.TranslatorKeys.PleaseConnectToGenerateQuestsResetTime);
		}
		
		return Translator.Instance.Translate(Translator.TranslatorKeys.CheckDeviceTimeToGenerateQuestsResetTime);
	}
}
