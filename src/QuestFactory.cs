/*
 * Turns a QuestConfig's questType string into a new, empty quest object of the matching kind, one
 * case per QuestTypes value, or gives null when the name is not a kind.
 */
using System;

public static class QuestFactory {
	/// <summary>
	/// A quest of config.questType's class with empty data; the caller sets data.config. Null for
	/// an unknown questType.
	/// </summary>
	public static QuestBase Create(QuestConfig config) {
		// The exact, case-sensitive name check guards Enum.Parse, which throws on an unknown name
		// and would accept a numeric string such as "3"; here both give null instead.
		if(config == null || Array.IndexOf(Enum.GetNames(typeof(QuestTypes)), config.questType) == -1) return null;
		switch((QuestTypes)Enum.Parse(typeof(QuestTypes), config.questType)) {
		case QuestTypes.KillEnemies: return new QuestKillEnemies();
		case QuestTypes.KillEnemiesOfType: return new QuestKillEnemiesOfType();
		case QuestTypes.KillEnemiesWhileUsingPowerup: return new QuestKillEnemiesWhileUsingPowerup();
		case QuestTypes.KillEnemiesUsingFinalAttack: return new QuestKillEnemiesUsingFinalAttack();
		case QuestTypes.CompleteGames: return new QuestCompleteGames();
		case QuestTypes.Score: return new QuestScore();
		case QuestTypes.CollectLoot: return new QuestCollectLoot();
		case QuestTypes.CollectLootOfType: return new QuestCollectLootOfType();
		case QuestTypes.GetOneComboOfSize: return new QuestGetOneComboOfSize();
		case QuestTypes.GetCombosOfSize: return new QuestGetCombosOfSize();
		case QuestTypes.UsePaidShrine: return new QuestUsePaidShrine();
		case QuestTypes.UpgradeOneSkill: return new QuestUpgradeOneSkill();
		case QuestTypes.UpgradeSkills: return new QuestUpgradeSkills();
		case QuestTypes.UpgradeOneSkillOfType: return new QuestUpgradeOneSkillOfType();
		case QuestTypes.UpgradeSkillsOfType: return new QuestUpgradeSkillsOfType();
		case QuestTypes.EarnPoints: return new QuestEarnPoints();
		case QuestTypes.ReachWave: return new QuestReachWave();
		}
		// Every QuestTypes value has a case above, so this is reached only by a value added to the
		// enum without one.
		return null;
	}
}
