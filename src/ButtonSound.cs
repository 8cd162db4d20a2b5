/*
 * Plays the button-click sound whenever the control on the same object is used. It checks for a
 * Toggle first, then a UIButtonDown, then a Button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSound : MonoBehaviour {

    void Awake()
    {
        var button = GetComponent<Button>();
        var buttonDown = GetComponent<UIButtonDown>();
		var toggle = GetComponent<Toggle>();

		if (toggle != null)
        {
			// The sound plays on every value change, both on and off, and the new value is
			// ignored.
			toggle.onValueChanged.AddListener((bool unused) => PlaySound());
        }
        else if (buttonDown != null)
        {
            buttonDown.clickDownEvent.AddListener(PlaySound);
        }
        else
        {
            // Reached only when there is neither a Toggle nor a UIButtonDown, so the object must
            // have a Button.
            button.onClick.AddListener(PlaySound);
        }
    }

    void PlaySound()
    {
        SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxButtonClick));
    }
}
