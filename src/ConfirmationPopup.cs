/*
 * A yes/no dialog, with an optional "maybe", built on DefaultPopup. Its continue button serves as
 * Yes, and whichever button is pressed is reported to a single callback as a Choice.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationPopup : DefaultPopup
{
	public enum Choice { Yes, No, Maybe };
	[SerializeField] private Button buttonNo;
	[SerializeField] private Text buttonNoText;
	[SerializeField] private Button buttonMaybe;
	[SerializeField] private Text buttonMaybeText;
	
	public void Init(string yesText, string noTest, string maybeText, bool showMaybe, System.Action<Choice> callback)
	{
		SetButtonMessageText(yesText);
		buttonNoText.text = noTest;
		buttonMaybeText.text = maybeText;
		// The Maybe button is hidden when showMaybe is false, but its text and listener are still
		// set.
		buttonMaybe.gameObject.SetActive(showMaybe);
		
		// Listeners are added, not replaced, so each Init adds one more callback per button.
		buttonContinue.onClick.AddListener(() =>
		{
			callback(Choice.Yes);
		});
		buttonNo.onClick.AddListener(() =>
		{
			callback(Choice.No);
		});
		buttonMaybe.onClick.AddListener(() =>
		{
			callback(Choice.Maybe);
		});
	}
}
