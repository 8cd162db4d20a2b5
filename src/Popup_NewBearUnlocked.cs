/*
 * Popup announcing a newly unlocked character. The factory creates it from its prefab, and Init
 * looks up the character's config data. The name becomes the title, the translated description the
 * subtitle, and popupPrefab the resource passed to the base class Setup.
 */
using UnityEngine;

public class Popup_NewBearUnlocked : Popup_NewSomething
{
	public static Popup_NewBearUnlocked InstantiateScreen (string characterName)
	{
		var screen = UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/Popup_UnlockedNewBear").GetComponent<Popup_NewBearUnlocked>();
		screen.Init(characterName);
		return screen;
	}


	private void Init (string characterName)
	{
		var characterData = ConfigData.Instance.GetCharacterData (characterName);
		var title = characterData.name;
		var subtitle = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.CharacterDescription, characterName);
		var gameResource = GameResources.Instance.GetGameResourceEnumByName (characterData.popupPrefab);

		var headerText = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineBearUnlockedTitle);

		Setup (headerText, title, subtitle, gameResource);
	}
}
