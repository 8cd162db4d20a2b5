/*
 * Sets the sword not body tutorial label to its translated text on wake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialSwordNotBodyUI : MonoBehaviour 
{
    public Text swordNotBodyText;

    void Awake()
    {
        swordNotBodyText.text = Translator.Instance.Translate(Translator.TranslatorKeys.TutorialSwordNotBody);
    }
}
