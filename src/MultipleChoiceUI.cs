/*
 * Two-option prompt screen: InstantiateScreen creates it in the screens container, and Init fills
 * in the description, the two button labels and their click handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MultipleChoiceUI : SingletonBehaviour<MultipleChoiceUI>
{
	public Text descriptionText;
	public Button option1Button;
	public Text option1ButtonText;
	public Button option2Button;
	public Text option2ButtonText;

	public static MultipleChoiceUI InstantiateScreen()
	{
		return UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/MultipleChoiceUI").GetComponent<MultipleChoiceUI>();
	}


	public void Init (string description, string option1, UnityAction callback1, string option2, UnityAction callback2)
	{
		descriptionText.text = description;

		// Listeners are cleared first, so calling Init again on the same screen replaces the
		// handlers instead of stacking them. Nothing here closes the screen on a click, so each
		// callback has to do that itself.
		option1Button.onClick.RemoveAllListeners();
		option1Button.onClick.AddListener(callback1);
		option1ButtonText.text = option1;

		option2Button.onClick.RemoveAllListeners();
		option2Button.onClick.AddListener(callback2);
		option2ButtonText.text = option2;
	}
}
