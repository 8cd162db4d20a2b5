/*
 * Sets the swipe to attack tutorial label to its translated text on wake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialSwipeToAttackUI : MonoBehaviour 
{
    public Text swipeToAttackText;

    void Awake()
    {
        swipeToAttackText.text = Translator.Instance.Translate(Translator.TranslatorKeys.TutorialSwipeToAttack);
    }
}
