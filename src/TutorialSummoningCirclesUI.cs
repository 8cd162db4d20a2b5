/*
 * Shows the summoning circles tutorial hint on wake and, five seconds later, switches the label to
 * the translated kill enemy follow-up.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialSummoningCirclesUI : MonoBehaviour
{
    public Text summoningCirclesText;

    void Awake()
    {
        summoningCirclesText.text = Translator.Instance.Translate(Translator.TranslatorKeys.TutorialSummoningCircles);

        StartCoroutine(ChangeText());
    }

    private IEnumerator ChangeText()
    {
        yield return new WaitForSeconds(5f);
        summoningCirclesText.text = Translator.Instance.Translate(Translator.TranslatorKeys.TutorialSummoningCirclesKillEnemy);
    }
}
