using LitJson;
using UnityEngine;

class KeepStateReplaceQuest : KeepStateBase {
	
	public override void save() {
		dataModel stateData = new dataModel();
		// Stores the quest index and location so the swap can be repeated after returning.
		stateData.questToReplace = Quests.Instance.questIndexWeAreTryingToReplace;
		stateData.location = Quests.Instance.locationFromWhereWeAreTryingToReplaceQuest;
		data.data = JsonMapper.ToJson(stateData);
	}
	public override void restore() {
		dataModel stateData = JsonMapper.ToObject<dataModel>(data.data);
		
        // Order matters: the background menu must exist before the quest menu is stacked over it.
        MainMenuUI.InstantiateScreen();  // Background UI that is NOT under the modal
        QuestMenuUI.InstantiateScreen(false);  // UI under the modal
        Quests.Instance.ReplaceQuestWithRandomQuest(stateData.questToReplace, stateData.location);
        if(QuestMenuUI.HasInstance) {
            // Refreshes the list now so it shows the replaced quest without waiting for the modal.
            QuestMenuUI.Instance.UpdateCurrentQuestsList();	// The Update doesn't happen until we bring up the modal
        }
	}

	public struct dataModel {
		public int questToReplace;
		public string location;
	}
	
}
