using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stage of a match and its hordes; statics answer which stages can be played. A stage's
/// hordes are the config hordes named by StageData.hordes, else by the stage key.
/// </summary>
public class StageManager
{
	public const string TutorialStage = "tutorial";

	/// <summary>
	/// Which stage a new match plays: a named one, or the one last chosen in the stage select.
	/// </summary>
	public class StageGroup
	{
		public static readonly StageGroup tutorial = new StageGroup(TutorialStage);
		public static readonly StageGroup autoselectFromLatestSelected = new StageGroup(null);

		readonly string stageName;

		public StageGroup(string stageName) {
			this.stageName = stageName;
		}

		public string GetStageName() {
			return stageName != null ? stageName : MetaGame.Instance.LatestSelectedStage;
		}
	}

	public HordeManager hordeManager;

	public StageManager(string stage, bool endlessHordes, HordePersistenceData hordePersistenceData) {
		StageData data = FindStageData(stage);
		string hordes = data != null && !string.IsNullOrEmpty(data.hordes) ? data.hordes : stage;
		hordeManager = new HordeManager(ConfigData.Instance.GetHordeData(hordes), endlessHordes, hordePersistenceData);
	}

	/// <summary>
	/// Null for a stage not in config stages, such as the tutorial may be.
	/// </summary>
	static StageData FindStageData(string stage) {
		StageData data;
		return stage != null && ConfigData.Instance.data.stages.TryGetValue(stage, out data) ? data : null;
	}

	public static StageGroup GetStageGroupByName(string stage) {
		return stage == TutorialStage ? StageGroup.tutorial : new StageGroup(stage);
	}

	public static bool IsStageAvailableAndUnlocked(string stage) {
		if(string.IsNullOrEmpty(stage)) return false;
		StageData data = ConfigData.Instance.GetStageData(stage);
		return data != null && data.isAvailable && NumQuestSetsCompleted() >= data.minRequiredQuestNumber;
	}

	/// <summary>
	/// Unlocking follows the quest sets completed, so nothing is stored: this reports the stages
	/// that the latest completed set opened.
	/// </summary>
	public static void CheckAllStagesForUnlocking() {
		int numSets = NumQuestSetsCompleted();
		foreach(var pair in ConfigData.Instance.data.stages) {
			if(pair.Value.isAvailable && pair.Value.minRequiredQuestNumber > 0 && pair.Value.minRequiredQuestNumber == numSets) {
				Debug.Log("Stage unlocked: " + pair.Key);
			}
		}
	}

	/// <summary>
	/// numQuest counts the sets given so far; the current one counts once all its quests are done
	/// (or it was already cleared away waiting for the next set).
	/// </summary>
	public static int NumQuestSetsCompleted() {
		QuestsMetagameData data = Quests.HasInstance && Quests.Instance.metagameData != null ? Quests.Instance.metagameData : MetaGame.Instance.GetQuestsMetagameData();
		if(data == null) return 0;
		bool currentDone = data.currentQuests == null || Array.TrueForAll(data.currentQuests, q => q.completed);
		return Mathf.Max(0, data.numQuest - (currentDone ? 0 : 1));
	}

	/// <summary>
	/// StageData.arena when set, else the arena whose forceSpecialStageName is the stage, else the
	/// arena named as the stage, else a random arena not reserved for a special stage.
	/// </summary>
	public static ArenaData GetArenaData(string stage) {
		StageData data = FindStageData(stage);
		if(data != null && !string.IsNullOrEmpty(data.arena)) return ConfigData.Instance.GetArenaData(data.arena);
		var arenas = ConfigData.Instance.data.arenas;
		var free = new List<ArenaData>();
		foreach(var arena in arenas.Values) {
			if(arena.forceSpecialStageName == stage) return arena;
			if(string.IsNullOrEmpty(arena.forceSpecialStageName)) free.Add(arena);
		}
		if(arenas.ContainsKey(stage)) return arenas[stage];
		return free[UnityEngine.Random.Range(0, free.Count)];
	}
}
