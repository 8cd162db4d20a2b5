/// <summary>
/// Quest kinds; names equal the questType strings of quests.bytes and, prefixed with "Quest", the
/// Translator key and the class of the kind.
/// </summary>
public enum QuestTypes {
	KillEnemies,
	KillEnemiesOfType,
	KillEnemiesWhileUsingPowerup,
	KillEnemiesUsingFinalAttack,
	CompleteGames,
	Score,
	CollectLoot,
	CollectLootOfType,
	GetOneComboOfSize,
	GetCombosOfSize,
	UsePaidShrine,
	UpgradeOneSkill,
	UpgradeSkills,
	UpgradeOneSkillOfType,
	UpgradeSkillsOfType,
	EarnPoints,
	ReachWave,
}
