/*
 * Fills a character-token reward card from the character's config data and translated description.
 * It picks collected-all text when the character is unlocked, and progress text otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardCharacterTokenUI : RewardBaseUI {
	public void Init(string characterName) {
		var data = ConfigData.Instance.GetCharacterData(characterName);
		var localizedCharacterName = data.name;
		var localizedCharacterDescrip = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.CharacterDescription, characterName);
		var token = data.tokenPrefab;

		ActivateChild(token);
		titleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineTokenRewardTitle, new string[] {
			localizedCharacterName,
		});
		// ShrineUI adds the token before calling Init, so this check and the counts below already
		// include the token just given.
		if(MetaGame.Instance.IsCharacterUnlocked(characterName)) {
			subtitleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineTokenRewardCollectedAll, new string[] {
				localizedCharacterName,
			});
			detailString = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineDetailCharacterUnlocked, new string[] {
				localizedCharacterName,
				localizedCharacterDescrip,
			});
		} else {
			var obtainedTokens = MetaGame.Instance.GetCharacterSkill(characterName, "numTokens");
			var neededTokens = data.numTokensToUnlock;
			subtitleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineTokenRewardCollectedSome, new string[] {
				obtainedTokens.ToString(),
				neededTokens.ToString(),
				localizedCharacterName,
			});
			// Example: with 10 tokens needed and 7 obtained, the detail text reports 3 still
			// needed.
			var needed = (neededTokens - obtainedTokens).ToString ();
			detailString = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineDetailCharacter, new string[] {
				localizedCharacterName,
				needed,
				localizedCharacterDescrip,
			});
		}
	}
}
