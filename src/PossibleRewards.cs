/*
 * Holds the candidate reward arrays a shrine draw picks from; ValidateData throws if all four
 * arrays are null or if a powerup has no entry in the translator's powerup-name dictionary.
 */
using UnityEngine;

public class PossibleRewards {
	public int[] coins;
	public int[] tokens;
	public string[] powerups;
	public int[] itemTokens;

	public void ValidateData() {
		if(coins == null && itemTokens == null && powerups == null && tokens == null) {
			throw new System.Exception("PossibleRewards validation: empty rewards or wrong field naming");
		}
		if(powerups != null) {
			foreach(var powerup in this.powerups) {
				if(!Translator.Instance.HasDictionaryElement(Translator.TranslatorDictionaryKeys.PowerUpName, powerup)) {
					throw new System.Exception("PossibleRewards validation: unknown powerup '" + powerup + "'");
				}
			}
		}
	}
}
