/*
 * Drives the radial countdown for one active power-up. Init shows only the icon for the given
 * type, sets the translated name and resets the ring to full. After that, SetSeconds is called
 * repeatedly with the remaining and total time to fill and tint the ring. During the last three
 * seconds it makes both the icon base and the player blink, and OnDestroy stops the player
 * blinking.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUpTimer : MonoBehaviour
{
    [SerializeField]
    private Image timerRing;
    [SerializeField]
    private Gradient ringColors;
    [SerializeField]
    private Gradient blinkColors;
    [SerializeField]
    private Image shieldIcon;
    [SerializeField]
    private Image slowMoIcon;
    [SerializeField]
    private Image invincibleIcon;
    [SerializeField]
    private Image iconBase;
    [SerializeField]
    private Text label;

    public void SetSeconds(float secondsLeft, float totalSeconds)
    {
        // The fill fraction is clamped to 0..1, for example 4.5 of 9 seconds gives 0.5.
        float v = Mathf.Clamp01(secondsLeft / totalSeconds);
        timerRing.fillAmount = v;
        timerRing.color = ringColors.Evaluate(v);

        if (secondsLeft <= 3f)
        {
            // The 4π factor gives a sine with a 0.5-second period, so the blink pulses twice per
            // second. At 3 s left v is 0, and at 2.875 s it is sin(-π/2) = -1, so v swings between
            // -1 and 1.
            v = Mathf.Sin((secondsLeft - 3f) * Mathf.PI * 4f);
            iconBase.color = blinkColors.Evaluate(v);
            SingletonBehaviour<Match>.Instance.player.Blink(v);
        }
        else if(iconBase.color != Color.white)
        {
            iconBase.color = Color.white;
            SingletonBehaviour<Match>.Instance.player.NoBlink();
        }
    }

    void OnDestroy()
    {
        SingletonBehaviour<Match>.Instance.player.NoBlink();
    }

    public void Init(PowerUpType type)
    {
        shieldIcon.enabled = false;
        slowMoIcon.enabled = false;
        invincibleIcon.enabled = false;


        switch (type)
        {
            case PowerUpType.armor:
                shieldIcon.enabled = true;
                break;
            case PowerUpType.slowMotion:
                slowMoIcon.enabled = true;
                break;
            case PowerUpType.invincibility:
                invincibleIcon.enabled = true;
                break;
        }
        label.text = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.PowerUpName, type.ToString());

        // Equal values give a full ring and stay outside the three-second blink window.
        SetSeconds(99.0f, 99.0f);
        iconBase.color = Color.white;
    }
}
