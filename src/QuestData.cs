using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One quest as saved by MetaGame (LitJson): the config it was made from, its progress and its
/// rolled rewards.
/// </summary>
public class QuestData {
	public QuestConfig config;
	public bool completed;
	public QuestRewards rewards;
	public int currentAmount;
	public int numInSet;
}

/// <summary>
/// An entry of quests.bytes (randomQuests, initialQuests). parameters holds the kind's values as
/// strings (see QuestKinds.cs); every kind reads "amount".
/// </summary>
public class QuestConfig {
	public string questType;
	public Dictionary<string, string> parameters;
	public PossibleRewards[] rewards;
	public int spawnChance;
	public bool mustCompleteOnSingleGame;
	public string mustCompleteOnStage;
	public QuestConditionals conditionals;
	public int index;
}

/// <summary>
/// When a quest may be offered, from the player's progress. A field left at DEFAULT_INT is not
/// checked.
/// </summary>
public class QuestConditionals {
	// DEFAULT_INT is a property, not a public const: LitJson writes public consts and then fails
	// to read them back.
	const int unset = -1;
	public static int DEFAULT_INT { get { return unset; } }

	public string stageUnlocked;
	public int maxRepelledWavesBiggerThan = unset;
	public int maxRepelledWavesSmallerThan = unset;
	public int maxRepelledWavesForThisStageBiggerThan = unset;
	public int maxRepelledWavesForThisStageSmallerThan = unset;

	/// <summary>
	/// Overall waves are the best of every configured stage; the per-stage bounds use the quest's
	/// mustCompleteOnStage.
	/// </summary>
	public bool conditionsMet(QuestConfig quest) {
		if(stageUnlocked != null && !StageManager.IsStageAvailableAndUnlocked(stageUnlocked)) return false;
		if(!InRange(MaxRepelledWaves(), maxRepelledWavesBiggerThan, maxRepelledWavesSmallerThan)) return false;
		if(quest.mustCompleteOnStage != null && !InRange(MetaGame.Instance.GetMaxRepelledWavesForStage(quest.mustCompleteOnStage),
			maxRepelledWavesForThisStageBiggerThan, maxRepelledWavesForThisStageSmallerThan)) return false;
		return true;
	}

	static bool InRange(int waves, int biggerThan, int smallerThan) {
		return (biggerThan == unset || waves > biggerThan) && (smallerThan == unset || waves < smallerThan);
	}

	static int MaxRepelledWaves() {
		int max = 0;
		foreach(string stage in ConfigData.Instance.data.stages.Keys) {
			max = Mathf.Max(max, MetaGame.Instance.GetMaxRepelledWavesForStage(stage));
		}
		return max;
	}
}

/// <summary>
/// The quest state MetaGame saves and gives back (LitJson). The defaults make the first check
/// generate a set at once.
/// </summary>
public class QuestsMetagameData {
	public QuestData[] currentQuests;
	public bool hasToGenerateQuestsResetTime;
	public DateTime currentQuestsResetTime = DateTime.MinValue;
	public int numQuest;
	public List<int> randomQuestsToIgnore = new List<int>();
	public DateTime resetTimeForUsingQuestReplacementAgain = DateTime.MinValue;
}

/// <summary>
/// Rewards rolled for a quest: coins and numbers of character and item tokens to draw.
/// </summary>
public struct QuestRewards {
	public int coins;
	public int characterTokens;
	public int itemTokens;
}

/// <summary>
/// What was actually given: coins (tokens that could not be drawn included) and the tokens drawn.
/// </summary>
public class QuestRealRewards {
	public int coins;
	public List<string> characterTokens;
	public List<string> itemTokens;
}
