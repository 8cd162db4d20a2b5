/*
 * Shows the translated attack invaders tutorial hint as soon as it wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialAttackInvadersUI : MonoBehaviour 
{
    public Text attackInvadersText;

    void Awake()
    {
        attackInvadersText.text = Translator.Instance.Translate(Translator.TranslatorKeys.TutorialAttackInvaders);
    }
}
