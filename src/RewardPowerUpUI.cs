/*
 * Fills a powerup reward card: the raw powerup name selects the graphic child, its translated name
 * goes into the title and detail text, and the subtitle is a fixed text.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardPowerUpUI : RewardBaseUI {
	public void Init(string powerup) {
		ActivateChild(powerup);

		var localizedPowerup = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.PowerUpName, powerup);
		titleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrinePowerupRewardTitle, new string[] {
			localizedPowerup,
		});

		subtitleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrinePowerupRewardSubtitle); 
		detailString = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineDetailPowerup, new string[] {
			localizedPowerup,
		});
	}
}
