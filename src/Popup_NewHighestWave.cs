/*
 * Popup announcing a new best wave. It shows the current wave and the configured share of users
 * per wave, with the character's popup resource as art. The character name only selects that art.
 */
using UnityEngine;

public class Popup_NewHighestWave : Popup_NewSomething
{
	public static Popup_NewHighestWave InstantiateScreen (string characterName)
	{
		var screen = UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/Popup_NewHighestWave").GetComponent<Popup_NewHighestWave>();
		screen.Init(characterName);
		return screen;
	}


	private void Init (string characterName)
	{
		int wave = Match.Instance.matchStats.numWave;
		int[] percentages = ConfigData.Instance.GetStageData(Match.Instance.matchStats.stage).percentageOfUsersPerMaxWave;
		// The wave indexes percentageOfUsersPerMaxWave directly and falls back to the last entry
		// past the end. With 5 entries, wave 3 reads index 3 and wave 7 reads index 4.
		int percentage = wave >= percentages.Length ? percentages[percentages.Length - 1] : percentages[wave];

		var headerText = Translator.Instance.Translate(Translator.TranslatorKeys.NewHighestWaveTitle);
		var title = Translator.Instance.Translate(Translator.TranslatorKeys.NewHighestWaveSubtitle, wave.ToString());
		var subTitle = Translator.Instance.Translate(Translator.TranslatorKeys.NewHighestWavePercentage, percentage.ToString());
		var characterData = ConfigData.Instance.GetCharacterData (characterName);
		var gameResource = GameResources.Instance.GetGameResourceEnumByName (characterData.popupPrefab);

		Setup (headerText, title, subTitle, gameResource);
	}
}
