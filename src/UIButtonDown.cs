/*
 * Plays a Button's pressed animation and fires clickDownEvent on pointer down instead of waiting
 * for release.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButtonDown : MonoBehaviour, IPointerDownHandler
{
    private Animator anim;
    public UnityEvent clickDownEvent = new UnityEvent();

    /// <summary>
    /// Delay before the normal trigger is fired again; a value of zero or less leaves the Button's
    /// normal trigger in place.
    /// </summary>
    [SerializeField]
    private float autoForceNormalAnim = 0.5f;

    string animTriggerPressed = string.Empty;
    string animTriggerNormal = string.Empty;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (anim)
        {
            anim.SetTrigger(animTriggerPressed);
            if (autoForceNormalAnim > 0f)
            {
                // Invoked by method name, so renaming ForceNormalAnim breaks this call.
                Invoke("ForceNormalAnim", autoForceNormalAnim);
            }
        }
        clickDownEvent.Invoke();
    }

    private void ForceNormalAnim()
    {
        anim.SetTrigger(animTriggerNormal);
    }

    private void Start()
    {
        Button btn = gameObject.GetComponent<Button>();
        if (btn == null)
        {
            // Without a Button, anim stays null and only clickDownEvent fires.
            return;
        }
        animTriggerPressed = btn.animationTriggers.pressedTrigger;
        // Cleared on the Button so its own transition no longer fires the trigger taken over here.
        btn.animationTriggers.pressedTrigger = string.Empty;
        if (autoForceNormalAnim > 0f)
        {
            animTriggerNormal = btn.animationTriggers.normalTrigger;
            btn.animationTriggers.normalTrigger = string.Empty;
        }
        anim = gameObject.GetComponent<Animator>();
    }
}
