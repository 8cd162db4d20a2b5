using System;
using System.Collections;

// One class per QuestTypes value, named "Quest" + kind. Parameters (quests.bytes "parameters", a
// string map; "amount" is the target of data.currentAmount in every kind):
//   KillEnemies                  amount (kills)
//   KillEnemiesOfType            amount, enemyType (enemy_types key or an isAltTypeOf name; EnemyName entry)
//   KillEnemiesWhileUsingPowerup amount, powerUp (a PowerUpType name; PowerUpName entry)
//   KillEnemiesUsingFinalAttack  amount
//   CompleteGames                amount (games over)
//   Score                        amount (score reached in one game)
//   CollectLoot                  amount
//   CollectLootOfType            amount, lootType (loot_types key; LootName entry)
//   GetOneComboOfSize            amount (combo length to reach)
//   GetCombosOfSize              amount (combos), size (combo length)
//   UsePaidShrine                amount (paid donations)
//   UpgradeOneSkill              amount (level that any skill reaches)
//   UpgradeSkills                amount (upgrades bought)
//   UpgradeOneSkillOfType        amount (level), skill (a SkillTypes key)
//   UpgradeSkillsOfType          amount (upgrades bought), skill
//   EarnPoints                   amount (points, summed over games)
//   ReachWave                    amount (wave number)
// Texts: key Quest<Kind>, %0% = amount, %1% = enemy / power-up / loot name, skill title or combo
// size. Match kinds count only on mustCompleteOnStage's stage when it is set. Icons: questIconEnemy,
// questIconGames, questIconScore, questIconLoot, questIconCombo, questIconShrine, questIconWave,
// questIconUpgrade; the OfType kinds use the enemy's or loot's questIconPrefab when set.

public abstract class QuestKillBase : QuestBase {
	protected override string IconName() { return "questIconEnemy"; }
	protected override void Subscribe(bool on) { if(on) Enemy.OnEnemyKilled += OnEnemyKilled; else Enemy.OnEnemyKilled -= OnEnemyKilled; }
	protected virtual bool Counts(Enemy enemy, bool byFinalAttack) { return true; }
	void OnEnemyKilled(Enemy enemy, bool byFinalAttack) {
		if(CountsInThisMatch() && Counts(enemy, byFinalAttack)) Add(1);
	}
}

public class QuestKillEnemies : QuestKillBase { }

public class QuestKillEnemiesOfType : QuestKillBase {
	string enemyType { get { return GetParameter("enemyType"); } }
	protected override bool Counts(Enemy enemy, bool byFinalAttack) { return enemy.data != null && enemy.data.isTypeOrAltType(enemyType); }
	protected override string TargetName() { return Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.EnemyName, enemyType); }
	protected override string IconName() {
		EnemyData enemy;
		if(ConfigData.Instance.data.enemyTypes.TryGetValue(enemyType, out enemy) && !string.IsNullOrEmpty(enemy.questIconPrefab)) return enemy.questIconPrefab;
		return base.IconName();
	}
	public override void ValidateConfigData() {
		base.ValidateConfigData();
		bool known = ConfigData.Instance.data.enemyTypes.ContainsKey(enemyType);
		foreach(EnemyData enemy in ConfigData.Instance.data.enemyTypes.Values) known |= enemy.isTypeOrAltType(enemyType);
		if(!known) throw new Exception("unknown enemyType '" + enemyType + "'");
		if(!Translator.Instance.HasDictionaryElement(Translator.TranslatorDictionaryKeys.EnemyName, enemyType)) throw new Exception("no EnemyName for '" + enemyType + "'");
	}
}

public class QuestKillEnemiesWhileUsingPowerup : QuestKillBase {
	string powerUp { get { return GetParameter("powerUp"); } }
	protected override bool Counts(Enemy enemy, bool byFinalAttack) {
		return Match.Instance.player.powerUpsController.IsActive((PowerUpType)Enum.Parse(typeof(PowerUpType), powerUp));
	}
	protected override string TargetName() { return Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.PowerUpName, powerUp); }
	public override void ValidateConfigData() {
		base.ValidateConfigData();
		if(!Enum.IsDefined(typeof(PowerUpType), powerUp)) throw new Exception("unknown powerUp '" + powerUp + "'");
		if(!Translator.Instance.HasDictionaryElement(Translator.TranslatorDictionaryKeys.PowerUpName, powerUp)) throw new Exception("no PowerUpName for '" + powerUp + "'");
	}
}

public class QuestKillEnemiesUsingFinalAttack : QuestKillBase {
	protected override bool Counts(Enemy enemy, bool byFinalAttack) { return byFinalAttack; }
}

public class QuestCompleteGames : QuestBase {
	protected override string IconName() { return "questIconGames"; }
	protected override void Subscribe(bool on) { if(on) Match.OnGameOver += OnGameOver; else Match.OnGameOver -= OnGameOver; }
	void OnGameOver(string reason) {
		if(CountsInThisMatch()) Add(1);
	}
}

public abstract class QuestScoreBase : QuestBase {
	protected override string IconName() { return "questIconScore"; }
	protected override void Subscribe(bool on) { if(on) MatchStats.OnChangeScore += OnChangeScore; else MatchStats.OnChangeScore -= OnChangeScore; }
	protected abstract void Count(int score, int points);
	void OnChangeScore(int score, int points) {
		if(CountsInThisMatch()) Count(score, points);
	}
}

public class QuestScore : QuestScoreBase {
	protected override void Count(int score, int points) { Reach(score); }
}

public class QuestEarnPoints : QuestScoreBase {
	protected override void Count(int score, int points) { Add(points); }
}

public abstract class QuestLootBase : QuestBase {
	protected override string IconName() { return "questIconLoot"; }
	protected override void Subscribe(bool on) { if(on) Loot.OnLootCollected += OnLootCollected; else Loot.OnLootCollected -= OnLootCollected; }
	protected virtual bool Counts(LootData loot) { return true; }
	void OnLootCollected(LootData loot) {
		if(CountsInThisMatch() && Counts(loot)) Add(1);
	}
}

public class QuestCollectLoot : QuestLootBase { }

public class QuestCollectLootOfType : QuestLootBase {
	string lootType { get { return GetParameter("lootType"); } }
	protected override bool Counts(LootData loot) { return loot.type == lootType; }
	protected override string TargetName() { return Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.LootName, lootType); }
	protected override string IconName() {
		LootData loot;
		if(ConfigData.Instance.data.lootTypes.TryGetValue(lootType, out loot) && !string.IsNullOrEmpty(loot.questIconPrefab)) return loot.questIconPrefab;
		return base.IconName();
	}
	public override void ValidateConfigData() {
		base.ValidateConfigData();
		if(!ConfigData.Instance.data.lootTypes.ContainsKey(lootType)) throw new Exception("unknown lootType '" + lootType + "'");
		if(!Translator.Instance.HasDictionaryElement(Translator.TranslatorDictionaryKeys.LootName, lootType)) throw new Exception("no LootName for '" + lootType + "'");
	}
}

public abstract class QuestComboBase : QuestBase {
	protected override string IconName() { return "questIconCombo"; }
	protected override void Subscribe(bool on) { if(on) MatchStats.OnComboIncrease += OnComboIncrease; else MatchStats.OnComboIncrease -= OnComboIncrease; }
	protected abstract void Count(int length);
	void OnComboIncrease(int length) {
		if(CountsInThisMatch()) Count(length);
	}
}

public class QuestGetOneComboOfSize : QuestComboBase {
	protected override void Count(int length) { Reach(length); }
}

/// <summary>A combo grows one hit at a time, so it passes "size" once.</summary>
public class QuestGetCombosOfSize : QuestComboBase {
	int size { get { return int.Parse(GetParameter("size")); } }
	protected override void Count(int length) { if(length == size) Add(1); }
	protected override string TargetName() { return size.ToString("n0"); }
	public override void ValidateConfigData() {
		base.ValidateConfigData();
		int value;
		if(!int.TryParse(GetParameter("size"), out value) || value <= 0) throw new Exception("parameter 'size' must be a positive integer");
	}
}

public class QuestUsePaidShrine : QuestBase {
	protected override string IconName() { return "questIconShrine"; }
	protected override void Subscribe(bool on) { if(on) ShrineUI.OnShrinePay += OnShrinePay; else ShrineUI.OnShrinePay -= OnShrinePay; }
	void OnShrinePay(int cost) { Add(1); }
}

public class QuestReachWave : QuestBase {
	protected override string IconName() { return "questIconWave"; }
	protected override void Subscribe(bool on) { if(on) MatchStats.OnNumWaveIncrease += OnNumWaveIncrease; else MatchStats.OnNumWaveIncrease -= OnNumWaveIncrease; }
	void OnNumWaveIncrease(int wave) {
		if(CountsInThisMatch()) Reach(wave);
	}
}

/// <summary>
/// Upgrades bought in the store, of any character: by level reached (One) or by number bought,
/// of any skill or of the "skill" parameter (OfType).
/// </summary>
public abstract class QuestUpgradeBase : QuestBase {
	protected override string IconName() { return "questIconUpgrade"; }
	protected virtual bool byLevel { get { return false; } }
	protected virtual bool ofType { get { return false; } }
	string skill { get { return GetParameter("skill"); } }
	protected override void Subscribe(bool on) { if(on) StoreItemUI.OnBearUpgrade += OnBearUpgrade; else StoreItemUI.OnBearUpgrade -= OnBearUpgrade; }
	void OnBearUpgrade(string character, string skillType, int newLevel, int cost) {
		if(ofType && skillType != skill) return;
		if(byLevel) Reach(newLevel); else Add(1);
	}
	protected override string TargetName() { return ofType ? SkillTypes.GetTitle(skill, string.Empty) : null; }
	public override void ValidateConfigData() {
		base.ValidateConfigData();
		if(!ofType) return;
		bool known = false;
		IEnumerator skills = SkillTypes.GetEnumerator();
		while(skills.MoveNext()) known |= (string)skills.Current == skill;
		if(!known) throw new Exception("unknown skill '" + skill + "'");
	}
}

public class QuestUpgradeOneSkill : QuestUpgradeBase {
	protected override bool byLevel { get { return true; } }
}

public class QuestUpgradeSkills : QuestUpgradeBase { }

public class QuestUpgradeOneSkillOfType : QuestUpgradeOneSkill {
	protected override bool ofType { get { return true; } }
}

public class QuestUpgradeSkillsOfType : QuestUpgradeSkills {
	protected override bool ofType { get { return true; } }
}
