using UnityEngine;

/// <summary>
/// One upgradable skill of a character (PlayerData.store, keyed by a SkillTypes key). Levels start
/// at 1 and are saved by MetaGame; max level and price come from SkillTypes, the value per level
/// from config (baseValue at level 1, plus valuePerLevel for each level above).
/// </summary>
public class ItemData {
	public string type;
	public string prefabName;
	public float baseValue = 1f;
	public float valuePerLevel = 0.1f;

	/// <summary>
	/// Owner of this entry; set by MetaGame.currentCharacterStore, not config.
	/// </summary>
	public string character { get; set; }

	public int currentLevel { get { return MetaGame.Instance.GetCharacterSkill(character, type); } }
	public int maxLevel { get { return SkillTypes.skillTypeMaxLevel[type]; } }
	/// <summary>
	/// The skill's price times the current level, e.g. 8000 gives 8000, 16000, 24000...
	/// </summary>
	public int costForNextLevel { get { return SkillTypes.skillTypePrices[type] * currentLevel; } }
	public float currentValue { get { return GetValue(currentLevel); } }
	public float nextValue { get { return GetValue(currentLevel + 1); } }

	public float GetValue(int level) {
		return baseValue + valuePerLevel * (level - 1);
	}

	public bool CanBuyIt() {
		return currentLevel < maxLevel && MetaGame.Instance.cash >= costForNextLevel;
	}

	/// <summary>
	/// Logs what would break the store card: an unknown skill, a level out of range or a value
	/// that cannot divide.
	/// </summary>
	public void CheckIfDataIsOk() {
		if(type == null || !SkillTypes.skillTypeMaxLevel.ContainsKey(type) || !SkillTypes.skillTypePrices.ContainsKey(type)) {
			Debug.LogError("ItemData: unknown skill type '" + type + "' of " + character);
			return;
		}
		if(currentLevel < 1 || currentLevel > maxLevel) {
			Debug.LogError("ItemData: " + character + " " + type + " level " + currentLevel + " out of 1.." + maxLevel);
		}
		if(currentValue == 0f) {
			Debug.LogError("ItemData: " + character + " " + type + " has value 0 at level " + currentLevel);
		}
		if(string.IsNullOrEmpty(prefabName)) {
			Debug.LogError("ItemData: " + character + " " + type + " has no prefabName");
		}
	}
}
