/*
 * Loads the game's tuning data from DarkConfig documents into one shared object and offers typed
 * lookups into it. ConfigPreloader.Load starts a DarkConfig preload, and when that finishes each
 * document's callback reifies its contents into ConfigData.Instance.data or one of its
 * dictionaries. The general document must be handled first: its callback assigns a fresh
 * ConfigDataVariant, and every later callback writes into fields of that object, so before it runs
 * they would dereference a null data. The Get methods on ConfigData read those dictionaries and
 * log an error and return null for unknown names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkConfig;

/// <summary>
/// Root object that the documents are reified into. The field initializers only apply when
/// ProcessDoc constructs a new instance.
/// </summary>
public class ConfigDataVariant
{
	public float cameraOrthographicSize;
	public Vector3 cameraPosition;
	public float shadowCameraDistance;
	public float pointsToCoinsRatio;
	public float defaultSummoiningSeconds = 1;
	public float timeLeftAlertBarThreshold = 0.5f;
	public float minSecondsForTimeLeftBar = 20f;
	public float tooCloseAlertEnemyDistance = 3f;
	public int tooCloseAlertMaxWave = 4;
	public int tooCloseAlertNumTutorialFailures = 3;
	public int tooCloseAlertMinGamesBetweenAlerts = 2;
	public float numSecondsTryAgainButtonIsHidden;
	public int maxNumContinues;
	public int shrineDonationCost;
	public int minutesBetweenAdsShrine;
	public int numCoinsToDrawAttentionToHomeButton;
	public int minCoinsNeededToShowUpgradesTutorial;
	public int minGamesAfterShrineTutorialToShowUpgradesTutorial;
	public Dictionary<string, string[]> randomCharacterTokens;
	public PossibleRewards[][] shrineAdRewards;
	public PossibleRewards[] shrinePaidRewards;
	public PossibleRewards[] shrineDefaultRewards;
	public Dictionary<string, ArenaData> arenas;
	public PlayerData playerData;
	public Dictionary<string, PlayerData> characters;
	public PathRecorderData pathRecorderData;
	public Dictionary<string, EnemyData> enemyTypes;
	public Dictionary<string, BulletData> bulletTypes;
	public Dictionary<string, LootData> lootTypes;
	public Dictionary<string, PowerUpData> powerUpTypes;
	public Dictionary<string, string> auxGraphics;
	public Dictionary<string, GateData> gates;
	public Dictionary<string, HordeType> hordeTypes;
	public Dictionary<string, HordeLootType> hordeLootTypes;
	public Dictionary<string, HordeData[]> hordes;
	public Dictionary<string, StageData> stages;
	public Dictionary<string, HordeData> attackWaves;
	public Dictionary<string, CustomizeItemData> customization;
	public QuestConfig[] randomQuests;
	public QuestConfig[][] initialQuests;
}

/// <summary>
/// Lazily created singleton holding the current ConfigDataVariant, which stays null until the
/// general document has been processed.
/// </summary>
public class ConfigData {
	private static ConfigData _instance = null;
	private ConfigData() { }
	public static ConfigData Instance {
		get {
			if(_instance == null){
				_instance = new ConfigData();
			}
			return _instance;
		}
	}
	public ConfigDataVariant data;

	/// <summary>
	/// Each lookup below reads through Instance rather than this, checks ContainsKey first, and
	/// returns null with an error log instead of throwing on a missing key, so callers must handle
	/// null.
	/// </summary>
	public PowerUpData GetPowerUpData(String powerup){
		if(!Instance.data.powerUpTypes.ContainsKey(powerup)){
			Debug.LogError("GetPowerUpData: undefined powerup type: '"+powerup+"'");
			return null;
		}
		return Instance.data.powerUpTypes[powerup];
	}
	public PlayerData GetCharacterData(String characterName){
		if(!Instance.data.characters.ContainsKey(characterName)){
			Debug.LogError("GetCharacterData: undefined character: '"+characterName+"'");
			return null;
		}
		return Instance.data.characters[characterName];
	}
	public CustomizeItemData GetItemData(String itemName){
		if(!Instance.data.customization.ContainsKey(itemName)){
			Debug.LogError("GetItemData: undefined item: '"+itemName+"'");
			return null;
		}
		return Instance.data.customization[itemName];
	}
	public StageData GetStageData(String stageName){
		if(!Instance.data.stages.ContainsKey(stageName)){
			Debug.LogError("GetStageData: undefined stage: '"+stageName+"'");
			return null;
		}
		return Instance.data.stages[stageName];
	}
	public ArenaData GetArenaData(string arenaName)
	{
		if(! Instance.data.arenas.ContainsKey(arenaName))
		{
			Debug.LogError("GetArenaData: undefined arena: '"+arenaName+"'");
			return null;
		}
		return Instance.data.arenas[arenaName];
	}
	public HordeData[] GetHordeData(String hordeName){
		if(!Instance.data.hordes.ContainsKey(hordeName)){
			Debug.LogError("GetStageData: undefined horde: '"+hordeName+"'");
			return null;
		}
		return Instance.data.hordes[hordeName];
	}

}

public class ConfigPreloader
{
	Action callback;

	/// <summary>
	/// Coroutine wrapper: all work happens synchronously on the first step, then the enumerator
	/// ends.
	/// </summary>
	public IEnumerator Load(Action _callback = null) {
		LoadAll(_callback);
		yield break;
	}
    
	void LoadAll(Action _callback){
		// Set before any document is reified, so every Reify call below uses these options unless
		// it passes its own.
		ConfigReifier.DefaultOptions = ConfigOptions.Clone | ConfigOptions.LogFieldNotFound;
		callback = _callback;
		Config.FileManager.IndexFile = "Configs/index.bytes";
		// The per-file loads are only registered once the preload has completed, from
		// DarkConfigPreloadDone.
		Config.Preload(DarkConfigPreloadDone);
	}

	void DarkConfigPreloadDone() {
		// general
		Config.Load("Configs/general.bytes", doc => {
			// Replaces the whole data object; anything reified into the previous instance is
			// dropped.
			ProcessDoc(doc);
			return false;
		});

		// horde types
		Config.Load("Configs/horde_types.bytes", doc => {
			ConfigReifier.Reify(ref ConfigData.Instance.data.hordeTypes, doc);
			return false;
		});

		Config.Load("Configs/hordes.bytes", doc => {
			ConfigReifier.Reify(ref ConfigData.Instance.data.hordes, doc);
			return false;
		});

		// enemy types
		Config.Load("Configs/enemy_types.bytes", doc => {
			ConfigReifier.Reify(ref ConfigData.Instance.data.enemyTypes, doc);
			return false;
		});

		// bullet types
		Config.Load("Configs/bullet_types.bytes", doc => {
			ConfigReifier.Reify(ref ConfigData.Instance.data.bulletTypes, doc);
			return false;
		});

		// characters
		Config.Load("Configs/characters.bytes", doc => {
			// Reifies the whole document onto the root object first, so its top-level keys land on
			// the matching ConfigDataVariant fields, including the characters dictionary that the
			// loop then overwrites entry by entry.
			ConfigReifier.Reify(ref ConfigData.Instance.data, doc);
			foreach(KeyValuePair<string, DocNode> charData in doc["characters"].Pairs){
				// Each character is built in two layers: the shared playerData node first, then
				// the character's own node on top. If playerData sets a speed of 5 and a character
				// only sets its health, that character ends up with speed 5 and its own health.
				var playerData = new PlayerData();
				ConfigReifier.Reify(ref playerData, doc["playerData"]);
				ConfigReifier.Reify(ref playerData, charData.Value);
				// The dictionary key is copied into the object so a PlayerData knows its own name
				// after being handed out.
				playerData.key = charData.Key;
				ConfigData.Instance.data.characters[charData.Key] = playerData;
			}
			return false;
		});

		// loot types
		Config.Load("Configs/loot_types.bytes", doc => {
			ConfigReifier.Reify(ref ConfigData.Instance.data.lootTypes, doc);
			return false;
		});
		
		// horde loot types
		Config.Load("Configs/horde_loot_types.bytes", doc => {
			ConfigReifier.Reify(ref ConfigData.Instance.data.hordeLootTypes, doc);
			return false;
		});

		// power-up types
		Config.Load("Configs/powerup_types.bytes", doc => {
			ConfigReifier.Reify(ref ConfigData.Instance.data.powerUpTypes, doc);
			return false;
		});

		// stages
		Config.Load("Configs/stages.bytes", doc => {
			ConfigReifier.Reify(ref ConfigData.Instance.data.stages, doc);
			return false;
		});

		// attack waves
		Config.Load("Configs/attack_waves.bytes", doc => {
			ConfigReifier.Reify(ref ConfigData.Instance.data.attackWaves, doc);
			return false;
		});

		// customization
		Config.Load("Configs/customization.bytes", doc => {
			ConfigReifier.Reify(ref ConfigData.Instance.data.customization, doc);
			return false;
		});
		
		// quests
		Config.Load("Configs/quests.bytes", doc => {
			// Reified onto the root object, so the quest lists come from the top-level keys of
			// this document.
			ConfigReifier.Reify(ref ConfigData.Instance.data, doc);
			return false;
		});

		// arenas
		Config.Load ("Configs/arenas.bytes", doc => {
			ConfigReifier.Reify(ref ConfigData.Instance.data.arenas, doc);
			return false;
		});

		// Runs after every load has been registered, not after a later reload.
		if(callback != null) callback();
	}

	/// <summary>
	/// Builds a new variant and only then publishes it, so Instance.data points to a fully reified
	/// object.
	/// </summary>
	void ProcessDoc(DocNode _doc){
		var configData = ConfigData.Instance;
		var importedConfigData = new ConfigDataVariant();
		ConfigReifier.Reify(ref importedConfigData, _doc);
		configData.data = importedConfigData;
	}
}



public class CustomizeItemData {
	public string type;
	public string iconPrefab;
	public int numTokensToUnlock;
	public string itemPrefab;
	public string[] canBeEarnedAt;
	public string[] unlockIf;
}
