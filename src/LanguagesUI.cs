/*
 * Runs the language picker, which takes the place of the options screen. InstantiateScreen opens
 * it and destroys OptionsUI. Awake builds one item per enabled LanguageDef. CloseUI, called by the
 * options button or any item click, reopens OptionsUI and destroys this screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguagesUI : SingletonBehaviour<LanguagesUI> {
	public Text titleText;

	[System.Serializable]
	public struct LanguageDef {
		public string title;
		public Sprite sprite;
		public Translator.Language language;
		public bool enabled;
	}
	[SerializeField] private LanguageDef[] languages = null;
	[SerializeField] private LanguagesItemUI itemPrefab = null;
	[SerializeField] private GridLayoutGroup languagesGrid = null;
	[SerializeField] private Button optionsButton = null;

	public static void InstantiateScreen() {
		UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/LanguagesUI");
		Destroy(OptionsUI.Instance.gameObject);
	}

	protected override void Awake() {
		base.Awake();
		titleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.Language);

		// Create the languages buttons
		foreach(LanguageDef lang in languages) {
			// Disabled entries get no button.
			if(!lang.enabled)
				continue;

			LanguagesItemUI item = LanguagesItemUI.Create(itemPrefab.gameObject, lang.sprite, lang.title, lang.language);
			// SetParent keeps world position here; the GridLayoutGroup then lays the item out.
			item.transform.SetParent(languagesGrid.transform);
		}

		optionsButton.onClick.AddListener(CloseUI);
	}

	public void CloseUI() {
		UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/OptionsUI");
		Destroy(gameObject);
	}
}
