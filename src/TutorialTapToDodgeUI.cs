/*
 * Sets the tap to dodge tutorial label to its translated text on wake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialTapToDodgeUI : MonoBehaviour 
{
    public Text tapToDodgeText;

    void Awake()
    {
        tapToDodgeText.text = Translator.Instance.Translate(Translator.TranslatorKeys.TutorialTapToDodge);
    }
}
