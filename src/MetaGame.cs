using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Everything MetaGame saves, as one LitJson object. Characters keep SkillTypes keys: skill levels
/// (from 1), numTokens and isUnlocked (0/1). Dates are ticks.
/// </summary>
public class MetaGameData {
	public int cash;
	public string character;
	public Dictionary<string, Dictionary<string, int>> characterSkills = new Dictionary<string, Dictionary<string, int>>();
	/// <summary>
	/// numGamesCompleted when each character was last defeated.
	/// </summary>
	public Dictionary<string, int> characterDefeats = new Dictionary<string, int>();
	public Dictionary<string, int> itemTokens = new Dictionary<string, int>();
	public List<string> unlockedItems = new List<string>();
	/// <summary>
	/// Character -> CustomizeItemCategory name -> item.
	/// </summary>
	public Dictionary<string, Dictionary<string, string>> characterItems = new Dictionary<string, Dictionary<string, string>>();
	public Dictionary<string, int> maxRepelledWaves = new Dictionary<string, int>();
	public string latestSelectedStage;
	public int shrineAdPayoutNum;
	public long latestShrineAdsUsageTicks;
	public string powerupAtGameStart;
	public bool adsFreeContinues;
	public KeepStateData keepState;
	public QuestsMetagameData quests;
	public int numGamesCompleted, numGamesCompletedWhenShrineTutorialWasDone, numCoinsWhenLastDrawAttentionToHomeButton;
	public int numEnjoyingGamePopups, latestEnjoyingGamePopup, initialHintsIndex;
	public bool completedTutorial, firstPlayDone, initialHintsDone, tutorialShrineCoinsDone, showShrineTutorial;
	public bool showUpgradesTutorial, upgradesTutorialDone, characterLimitTutorialDone, newsletterSignedUp, userRatedTheGame;
}

/// <summary>
/// The player's progress. Every change is saved at once: MetaGameData as JSON, encrypted with
/// EncryptionService, in PlayerPrefs under the save key; cash is guarded by DataAntiCheating.
/// </summary>
public class MetaGame {
	static MetaGame instance;
	public static MetaGame Instance { get { if(instance == null) instance = new MetaGame(); return instance; } }
	public static bool HasInstance { get { return instance != null; } }

	/// <summary>
	/// The enjoying prompt shows first after this many games, then after this many times the
	/// number of prompts already shown since the latest one (10, 20, ...), until the user rates.
	/// </summary>
	const int firstEnjoyingGamePrompt = 5;
	const int gamesBetweenEnjoyingGamePrompts = 10;

	public Action OnCashUpdated;
	public Action<string> OnCharacterUnlocked;
	/// <summary>
	/// Set on cheating: nothing is written any more.
	/// </summary>
	public bool avoidSaving;

	MetaGameData data = new MetaGameData();
	string saveKey;
	EncryptionService encryption;
	DataAntiCheating antiCheating;

	MetaGame() {
		antiCheating = new DataAntiCheating("MetaGame", () => antiCheating.FastHash("cash" + data.cash).ToString());
	}

	public void Init(string saveKey) {
		this.saveKey = saveKey;
		encryption = new EncryptionService(saveKey);
	}

	/// <summary>
	/// A save that cannot be read is logged and the game starts from scratch.
	/// </summary>
	public void AttemptLoad() {
		string saved = PlayerPrefs.GetString(saveKey, string.Empty);
		if(saved != string.Empty) {
			try {
				data = JsonMapper.ToObject<MetaGameData>(encryption.Decrypt(saved)) ?? throw new Exception("it holds no data");
			} catch(Exception e) {
				Debug.LogError("MetaGame: cannot load the save: " + e.Message);
				data = new MetaGameData();
			}
		}
		antiCheating.UpdateStoredHash();
	}

	/// <summary>
	/// Guarded values are checked first, so a change made behind the guard is caught, not written.
	/// </summary>
	public void Save() {
		if(avoidSaving || encryption == null) return;
		antiCheating.CheckCheating("save", false);
		PlayerPrefs.SetString(saveKey, encryption.Encrypt(JsonMapper.ToJson(data)));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Runs the config validators, logging what they find.
	/// </summary>
	public void TestAll() {
		try {
			HordeType.ValidateConfigData();
			var hordes = new List<HordeData>();
			foreach(HordeData[] list in ConfigData.Instance.data.hordes.Values) hordes.AddRange(list);
			hordes.AddRange(ConfigData.Instance.data.attackWaves.Values);
			for(int i = 0; i < hordes.Count; i++) {
				if(hordes[i].catchupWaves != null) hordes.AddRange(hordes[i].catchupWaves);
				foreach(HordeInGameLoot loot in hordes[i].spawnLootInGame ?? new HordeInGameLoot[0]) {
					try { HordeInGameLoot.ValidateData(loot); } catch(Exception e) { Debug.LogError("horde in-game loot: " + e.Message); }
				}
			}
		} catch(Exception e) {
			Debug.LogError("MetaGame.TestAll: " + e.Message);
		}
	}

	// -- cash --
	public int cash {
		get { antiCheating.CheckCheating("cash"); return data.cash; }
		set {
			antiCheating.ModifyValue("cash", () => data.cash = value);
			Save();
			if(OnCashUpdated != null) OnCashUpdated();
		}
	}

	// -- characters --
	Dictionary<string, PlayerData> characters { get { return ConfigData.Instance.data.characters; } }

	/// <summary>
	/// The selected character; the first unlocked one of config when none is saved.
	/// </summary>
	public string character {
		get {
			if(ConfigData.Instance.data != null && (data.character == null || !characters.ContainsKey(data.character))) {
				foreach(string key in characters.Keys) {
					if(IsCharacterUnlocked(key)) { data.character = key; break; }
				}
			}
			return data.character;
		}
		set { data.character = value; Save(); }
	}

	public PlayerData currentCharacterData { get { return ConfigData.Instance.GetCharacterData(character); } }

	/// <summary>
	/// The current character's skills (PlayerData.store); their levels follow the saved ones.
	/// </summary>
	public Dictionary<string, ItemData> currentCharacterStore {
		get {
			var store = currentCharacterData.store ?? new Dictionary<string, ItemData>();
			foreach(var item in store) {
				if(item.Value.type == null) item.Value.type = item.Key;
				item.Value.character = character;
			}
			return store;
		}
	}

	/// <summary>
	/// Skill levels start at 1; numTokens and isUnlocked at 0.
	/// </summary>
	public int GetCharacterSkill(string character, string key) {
		Dictionary<string, int> skills;
		int value;
		if(character != null && data.characterSkills.TryGetValue(character, out skills) && skills.TryGetValue(key, out value)) return value;
		return key == SkillTypes.numTokens || key == SkillTypes.isUnlocked ? 0 : 1;
	}

	/// <summary>
	/// Tokens reaching the character's numTokensToUnlock unlock it; any unlock raises
	/// OnCharacterUnlocked.
	/// </summary>
	public void SetCharacterSkill(string character, string key, int value) {
		bool wasUnlocked = IsCharacterUnlocked(character);
		if(!data.characterSkills.ContainsKey(character)) data.characterSkills[character] = new Dictionary<string, int>();
		var skills = data.characterSkills[character];
		skills[key] = value;
		PlayerData config;
		if(key == SkillTypes.numTokens && characters.TryGetValue(character, out config) && value >= config.numTokensToUnlock) {
			skills[SkillTypes.isUnlocked] = 1;
		}
		Save();
		if(!wasUnlocked && IsCharacterUnlocked(character) && OnCharacterUnlocked != null) OnCharacterUnlocked(character);
	}

	public void SetCurrentCharacterSkill(string key, int level) {
		SetCharacterSkill(character, key, level);
	}

	public void AddCharacterToken(string character) {
		SetCharacterSkill(character, SkillTypes.numTokens, GetCharacterSkill(character, SkillTypes.numTokens) + 1);
	}

	/// <summary>
	/// A character needing no tokens is unlocked from the start.
	/// </summary>
	public bool IsCharacterUnlocked(string character) {
		PlayerData config;
		return GetCharacterSkill(character, SkillTypes.isUnlocked) == 1 ||
			(character != null && characters.TryGetValue(character, out config) && config.numTokensToUnlock <= 0);
	}

	public int numUnlockedCharacters {
		get {
			int count = 0;
			foreach(string key in characters.Keys) if(IsCharacterUnlocked(key)) count++;
			return count;
		}
	}

	/// <summary>
	/// The match calls this when a character loses all its lives.
	/// </summary>
	public void SetCharacterDefeated(string character) {
		data.characterDefeats[character] = data.numGamesCompleted;
		Save();
	}

	bool IsDefeated(string character) {
		int game;
		return data.characterDefeats.TryGetValue(character, out game) && game >= data.numGamesCompleted;
	}

	/// <summary>
	/// An unlocked character is selectable unless it was defeated in the game being played (it
	/// rests until that game is completed). When every unlocked one is defeated, all are
	/// selectable again.
	/// </summary>
	public bool IsCharacterSelectable(string character) {
		if(character == null || !IsCharacterUnlocked(character)) return false;
		if(!IsDefeated(character)) return true;
		foreach(string key in characters.Keys) {
			if(IsCharacterUnlocked(key) && !IsDefeated(key)) return false;
		}
		return true;
	}

	/// <summary>
	/// randomCharacterTokens maps a character to those whose tokens may drop once it is unlocked
	/// (an entry listed twice weighs twice); without it every locked character may drop. Null when
	/// none can.
	/// </summary>
	public string GetRandomCharacterToken() {
		var candidates = new List<string>();
		var pools = ConfigData.Instance.data.randomCharacterTokens;
		if(pools == null) {
			foreach(string key in characters.Keys) if(!IsCharacterUnlocked(key)) candidates.Add(key);
		} else {
			foreach(var pool in pools) {
				if(!IsCharacterUnlocked(pool.Key) || pool.Value == null) continue;
				foreach(string key in pool.Value) if(characters.ContainsKey(key) && !IsCharacterUnlocked(key)) candidates.Add(key);
			}
		}
		return candidates.Count == 0 ? null : candidates[UnityEngine.Random.Range(0, candidates.Count)];
	}

	// -- items --
	Dictionary<string, CustomizeItemData> items { get { return ConfigData.Instance.data.customization; } }

	/// <summary>
	/// Unlocked by tokens reaching numTokensToUnlock (none needed: from the start) or by any
	/// character of unlockIf being unlocked.
	/// </summary>
	public bool IsItemUnlocked(string item) {
		if(data.unlockedItems.Contains(item)) return true;
		CustomizeItemData config;
		if(item == null || !items.TryGetValue(item, out config)) return false;
		if(config.numTokensToUnlock <= 0) return true;
		if(config.unlockIf != null) {
			foreach(string character in config.unlockIf) if(IsCharacterUnlocked(character)) return true;
		}
		return false;
	}

	public int GetItemTokens(string item) {
		int tokens;
		return data.itemTokens.TryGetValue(item, out tokens) ? tokens : 0;
	}

	public void SetItemTokens(string item, int tokens) {
		data.itemTokens[item] = tokens;
		CustomizeItemData config;
		if(items.TryGetValue(item, out config) && tokens >= config.numTokensToUnlock && !data.unlockedItems.Contains(item)) {
			data.unlockedItems.Add(item);
		}
		Save();
	}

	/// <summary>
	/// A locked item whose canBeEarnedAt names the source; null when none.
	/// </summary>
	public string GetRandomItemToken(RandomItemFrom from) {
		var candidates = new List<string>();
		foreach(var item in items) {
			if(item.Value.canBeEarnedAt != null && Array.IndexOf(item.Value.canBeEarnedAt, from.ToString()) >= 0 && !IsItemUnlocked(item.Key)) {
				candidates.Add(item.Key);
			}
		}
		return candidates.Count == 0 ? null : candidates[UnityEngine.Random.Range(0, candidates.Count)];
	}

	/// <summary>
	/// The character's chosen item of the category, or the first unlocked one of config.
	/// </summary>
	public string GetCharacterItem(string character, CustomizeItemCategory category) {
		Dictionary<string, string> chosen;
		string item;
		if(character != null && data.characterItems.TryGetValue(character, out chosen) && chosen.TryGetValue(category.ToString(), out item) && IsItemUnlocked(item)) {
			return item;
		}
		foreach(var entry in items) {
			if(entry.Value.type == category.ToString() && IsItemUnlocked(entry.Key)) return entry.Key;
		}
		return null;
	}

	public void SetCharacterItem(string character, string item) {
		CustomizeItemData config = ConfigData.Instance.GetItemData(item);
		if(config == null) return;
		if(!data.characterItems.ContainsKey(character)) data.characterItems[character] = new Dictionary<string, string>();
		data.characterItems[character][config.type] = item;
		Save();
	}

	// -- stages --
	/// <summary>
	/// The first available stage of the menu when none was selected yet.
	/// </summary>
	public string LatestSelectedStage {
		get {
			if(data.latestSelectedStage == null && ConfigData.Instance.data != null && ConfigData.Instance.data.stages != null) {
				foreach(var stage in ConfigData.Instance.data.stages) {
					if(stage.Value.showInMenu && stage.Value.isAvailable) return stage.Key;
				}
			}
			return data.latestSelectedStage;
		}
		set { data.latestSelectedStage = value; Save(); }
	}

	public int GetMaxRepelledWavesForStage(string stage) {
		int waves;
		return stage != null && data.maxRepelledWaves.TryGetValue(stage, out waves) ? waves : 0;
	}

	public void SetMaxRepelledWavesForStage(string stage, int waves) {
		data.maxRepelledWaves[stage] = waves;
		Save();
	}

	// -- shrine --
	public int shrineDonationCost { get { return ConfigData.Instance.data.shrineDonationCost; } }

	/// <summary>
	/// Index into config shrineAdRewards; past the end it stays on the last entry.
	/// </summary>
	public int shrineAdPayoutNum {
		get {
			var rewards = ConfigData.Instance.data.shrineAdRewards;
			return rewards == null ? data.shrineAdPayoutNum : Mathf.Clamp(data.shrineAdPayoutNum, 0, rewards.Length - 1);
		}
		set { data.shrineAdPayoutNum = value; Save(); }
	}

	public DateTime latestShrineAdsUsageTime {
		get { return new DateTime(data.latestShrineAdsUsageTicks); }
		set { data.latestShrineAdsUsageTicks = value.Ticks; Save(); }
	}

	/// <summary>
	/// Once config minutesBetweenAdsShrine have passed since the latest ad shrine.
	/// </summary>
	public bool IsAdShrineAvailable() {
		var rewards = ConfigData.Instance.data.shrineAdRewards;
		return rewards != null && rewards.Length > 0 &&
			(DateTime.Now - latestShrineAdsUsageTime).TotalMinutes >= ConfigData.Instance.data.minutesBetweenAdsShrine;
	}

	/// <summary>
	/// A power-up for the start of the next match; the match clears it when applied.
	/// </summary>
	public string powerupAtGameStart { get { return data.powerupAtGameStart; } set { data.powerupAtGameStart = value; Save(); } }

	// -- store --
	public bool GetAdsFreeContinues() { return data.adsFreeContinues; }

	/// <summary>
	/// Granted by a successful or restored ads-free continues purchase.
	/// </summary>
	public void SetAdsFreeContinues(bool value) { data.adsFreeContinues = value; Save(); }

	// -- keep state and quests --
	public KeepStateData GetKeepStateData() { return data.keepState; }
	public void SetKeepStateData(KeepStateData keepState) { data.keepState = keepState; Save(); }
	public QuestsMetagameData GetQuestsMetagameData() { return data.quests; }
	public void SaveQuestsMetagameData(QuestsMetagameData quests) { data.quests = quests; Save(); }

	// -- tutorials, counters and prompts --
	public bool IsCompletedTutorial { get { return data.completedTutorial; } set { data.completedTutorial = value; Save(); } }
	public bool IsFirstPlayDone { get { return data.firstPlayDone; } set { data.firstPlayDone = value; Save(); } }
	public bool IsInitialHintsDone { get { return data.initialHintsDone; } set { data.initialHintsDone = value; Save(); } }
	public bool IsTutorialShrineCoinsDone { get { return data.tutorialShrineCoinsDone; } set { data.tutorialShrineCoinsDone = value; Save(); } }
	public bool IsShowShrineTutorial { get { return data.showShrineTutorial; } set { data.showShrineTutorial = value; Save(); } }
	public bool IsShowUpgradesTutorial { get { return data.showUpgradesTutorial; } set { data.showUpgradesTutorial = value; Save(); } }
	public bool IsUpgradesTutorialDone { get { return data.upgradesTutorialDone; } set { data.upgradesTutorialDone = value; Save(); } }
	public bool IsCharacterLimitTutorialDone { get { return data.characterLimitTutorialDone; } set { data.characterLimitTutorialDone = value; Save(); } }
	public bool IsNewsletterSignedUp { get { return data.newsletterSignedUp; } set { data.newsletterSignedUp = value; Save(); } }
	public bool IsUserRatedTheGame { get { return data.userRatedTheGame; } set { data.userRatedTheGame = value; Save(); } }

	public int initialHintsIndex { get { return data.initialHintsIndex; } set { data.initialHintsIndex = value; Save(); } }
	/// <summary>
	/// Raised by the match end, before the end screen opens.
	/// </summary>
	public int numGamesCompleted { get { return data.numGamesCompleted; } set { data.numGamesCompleted = value; Save(); } }
	public int NumGamesCompletedWhenShrineTutorialWasDone { get { return data.numGamesCompletedWhenShrineTutorialWasDone; } set { data.numGamesCompletedWhenShrineTutorialWasDone = value; Save(); } }
	public int numCoinsWhenLastDrawAttentionToHomeButton { get { return data.numCoinsWhenLastDrawAttentionToHomeButton; } set { data.numCoinsWhenLastDrawAttentionToHomeButton = value; Save(); } }
	public int NumEnjoyingGamePopups { get { return data.numEnjoyingGamePopups; } set { data.numEnjoyingGamePopups = value; Save(); } }
	public int LatestEnjoyingGamePopup { get { return data.latestEnjoyingGamePopup; } set { data.latestEnjoyingGamePopup = value; Save(); } }

	public bool ShowEnjoyingTheGame() {
		if(IsUserRatedTheGame || numGamesCompleted < firstEnjoyingGamePrompt) return false;
		return NumEnjoyingGamePopups == 0 || numGamesCompleted - LatestEnjoyingGamePopup >= gamesBetweenEnjoyingGamePrompts * NumEnjoyingGamePopups;
	}
}
