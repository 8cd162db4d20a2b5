/*
 * Saves and resumes an in-progress match. save bundles match-stat and horde persistence data into
 * a GameContinuePersistenceData stored as JSON in data.data. restore parses that JSON and starts a
 * new match flagged as resumed, using the stage group named by the saved stage.
 */
using UnityEngine;

class KeepStateGameContinue : KeepStateBase {
	
	public override void save() {
		var gameContinuePersistenceData = new GameContinuePersistenceData();
        gameContinuePersistenceData.matchStatsPersistenceData = Match.Instance.matchStats.GetPersistenceData();
        gameContinuePersistenceData.hordePersistenceData = Match.Instance.stageManager.hordeManager.GetPersistenceData();
		// This JSON string is what RestoreState later copies back into data.data before calling
		// restore.
		data.data = LitJson.JsonMapper.ToJson(gameContinuePersistenceData);
	}
	
	public override void restore() {
		GameContinuePersistenceData persistenceData = LitJson.JsonMapper.ToObject<GameContinuePersistenceData>(data.data);
        StageManager.StageGroup stageGroup = StageManager.GetStageGroupByName(persistenceData.matchStatsPersistenceData.stage); // The stage so we know where to give it to ya
        Match.InstantiateNewMatch(stageGroup, isAResumedMatch: true,
            gameContinuePersistenceData: persistenceData);
	}
}

public class GameContinuePersistenceData {
	public MatchStatesPersistenceData matchStatsPersistenceData;
    public HordePersistenceData hordePersistenceData;
}
