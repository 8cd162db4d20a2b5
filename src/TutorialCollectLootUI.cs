/*
 * Sets the collect loot tutorial label to its translated text on wake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialCollectLootUI : MonoBehaviour 
{
    public Text collectLootText;

    void Awake()
    {
        collectLootText.text = Translator.Instance.Translate(Translator.TranslatorKeys.TutorialCollectLoot);
    }
}
