/*
 * Fills an item-token reward card: the token name selects the graphic, and the translated name
 * goes into every text. Item config data is read only for a locked item, to show its progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardItemTokenUI : RewardBaseUI {
	public void Init(string itemToken) {
		ActivateChild(itemToken);

		var localizedToken = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.ItemName, itemToken);
		titleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineTokenRewardTitle, new string[] {
			localizedToken,
		});
		// ShrineUI has already raised the token count before Init, so an unlocked state or the
		// obtained count reflects this reward.
		if(MetaGame.Instance.IsItemUnlocked(itemToken)) {
			subtitleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineTokenRewardCollectedAll, new string[] {
				localizedToken,
			});
			detailString = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineDetailSwipeUnlocked, new string[] {
				localizedToken,
			});

		} else {
			var data = ConfigData.Instance.GetItemData(itemToken);
			var obtainedTokens = MetaGame.Instance.GetItemTokens(itemToken);
			var neededTokens = data.numTokensToUnlock;
			subtitleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineTokenRewardCollectedSome, new string[] {
				obtainedTokens.ToString(),
				neededTokens.ToString(),
				localizedToken,
			});
			// Example: with 5 needed and 2 obtained, the detail text says 3 remain.
			var needed = (neededTokens - obtainedTokens).ToString ();
			detailString = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineDetailSwipe, new string[] {
				localizedToken,
				needed,
			});
		}
	}
}
