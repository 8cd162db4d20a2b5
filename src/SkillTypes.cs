/*
 * Holds the string keys for upgradeable skills, a price table and a maximum-level table keyed by
 * them, and lookups that turn a key into localized text through Translator. GetTitle and
 * GetDescription map each skill key to a translator key. The finalSwordSize skill is the
 * exception: its text comes from a per-character dictionary lookup. Unknown keys yield an empty
 * string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillTypes {
	// Keys reales
	public const string moveSpeed = "moveSpeed";
	public const string attackSpeed = "attackSpeed";
	public const string swordSize = "swordSize";
	public const string finalSwordSize = "finalSwordSize";
	public const string initialHealth = "initialHealth";
	public const string thiefRadius = "thiefRadius";
	public const string numTokens = "numTokens";
	public const string isUnlocked = "isUnlocked";

	// Skills Data

	internal static Dictionary<string, int> skillTypePrices = new Dictionary<string, int>()  { { SkillTypes.moveSpeed, 8000 },
																							  { SkillTypes.attackSpeed, 10000 },
																							  { SkillTypes.swordSize, 12000 },
																							  { SkillTypes.initialHealth, 30000 },
																							  { SkillTypes.finalSwordSize, 0 },
																							  { SkillTypes.thiefRadius, 35000 } };
	
	/// <summary>
	/// Builds a new list on each call and returns an enumerator over the six priced skill keys in
	/// fixed order, leaving out numTokens and isUnlocked.
	/// </summary>
	public static IEnumerator GetEnumerator() {
		var list = new List<string> () {
				moveSpeed,
				attackSpeed,
				swordSize,
				finalSwordSize,
				initialHealth,
				thiefRadius
		};
		return list.GetEnumerator ();
	}
	
	/// <summary>
	/// finalSwordSize caps at level 1.
	/// </summary>
	internal static Dictionary<string, int> skillTypeMaxLevel = new Dictionary<string, int>()  { { SkillTypes.moveSpeed, 6 },
																								{ SkillTypes.attackSpeed, 4 },
																						  		{ SkillTypes.swordSize, 5 },
																						  		{ SkillTypes.initialHealth, 4 },
																						  		{ SkillTypes.finalSwordSize, 1 },
																						  		{ SkillTypes.thiefRadius, 5 } };
	
	public static string GetTitle(string type, string characterName) {
		// This initial value is always overwritten, since every case that reaches the final
		// Translate call assigns a key and default returns early.
		Translator.TranslatorKeys key = Translator.TranslatorKeys.SkillMoveSpeed;
		switch (type) {
		case moveSpeed:
			key = Translator.TranslatorKeys.SkillMoveSpeed;
			break;
		case attackSpeed:
			key = Translator.TranslatorKeys.SkillAttackSpeed;
			break;
		case swordSize:
			key = Translator.TranslatorKeys.SkillSwordSize;
			break;
		case initialHealth:
			key = Translator.TranslatorKeys.SkillInitialHealth;
			break;
		case thiefRadius:
			key = Translator.TranslatorKeys.SkillThiefRadius;
			break;
		case finalSwordSize:
			// An empty characterName falls back to the generic final-attack title.
			if (characterName == string.Empty) {
				key = Translator.TranslatorKeys.SkillFinalAttack;
			} else {
				return Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.FinalAttackName, characterName);
			}
			break;
		default:
			return string.Empty;
		}
		return Translator.Instance.Translate(key);
	}
	
	public static string GetDescription(string type, string characterName, string parameter) {
		Translator.TranslatorKeys key = Translator.TranslatorKeys.SkillMoveSpeedDesc;
		switch (type) {
		case moveSpeed:
			key = Translator.TranslatorKeys.SkillMoveSpeedDesc;
			break;
		case attackSpeed:
			key = Translator.TranslatorKeys.SkillAttackSpeedDesc;
			break;
		case swordSize:
			key = Translator.TranslatorKeys.SkillSwordSizeDesc;
			break;
		case initialHealth:
			key = Translator.TranslatorKeys.SkillInitialHealthDesc;
			break;
		case thiefRadius:
			key = Translator.TranslatorKeys.SkillThiefRadiusDesc;
			break;
		case finalSwordSize:
			// The parameter is ignored here, and there is no fallback for an empty characterName.
			return Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.FinalAttackDescription, characterName);
		default:
			return string.Empty;
		}
		// The parameter is passed to Translate along with the key.
		return Translator.Instance.Translate(key, parameter);
	}
}
