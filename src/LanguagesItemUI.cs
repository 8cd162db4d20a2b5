/*
 * Runs one entry in the language grid: Create clones the prefab and fills it in. A click sets the
 * translator's language and closes the language screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguagesItemUI : MonoBehaviour {
	[SerializeField] private Image icon = null;
	[SerializeField] private Text label = null;
	[SerializeField] private Button button = null;
	private Translator.Language language;

	public static LanguagesItemUI Create(GameObject prefab, Sprite sprite, string name, Translator.Language language) {
		// The clone has no parent; LanguagesUI parents it into the grid.
		LanguagesItemUI item = Instantiate(prefab).GetComponent<LanguagesItemUI>();
		item.icon.sprite = sprite;
		item.label.text = name;
		item.language = language;
		item.button.onClick.AddListener(item.LanguageClicked);

		return item;
	}

	private void LanguageClicked() {
		Translator.Instance.language = language;
		LanguagesUI.Instance.CloseUI();
	}
}
