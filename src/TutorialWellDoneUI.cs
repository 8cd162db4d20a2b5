/*
 * Sets the well done tutorial label to its translated text on wake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialWellDoneUI : MonoBehaviour 
{
    public Text wellDoneText;

    void Awake()
    {
        wellDoneText.text = Translator.Instance.Translate(Translator.TranslatorKeys.TutorialWellDone);
    }
}
