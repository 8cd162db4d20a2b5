/*
 * Shows the coin reward title, with the amount formatted with digit grouping and no decimals.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardCoinsUI : MonoBehaviour {
	public Text titleText;

	public void Init(int coins) {
		titleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineCoinsRewardTitle, new string[] {
			coins.ToString("n0"),
		});
	}
}
