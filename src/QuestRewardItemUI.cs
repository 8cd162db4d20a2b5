/*
 * One closed reward box: clicking it once plays the "open" animation and reports to the owner
 * through the callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestRewardItemUI : MonoBehaviour
{
    public Button               openButton;
    public GameObject           rewardsContainer;
    public Animator             animator;

    System.Action               openCallback;

    public void Init(System.Action openCallback)
    {
        openButton.onClick.AddListener(openButtonClicked);
        this.openCallback                   = openCallback;
    }

    void openButtonClicked()
    {
        // Listeners are removed first, so each box opens and reports only once.
        openButton.onClick.RemoveAllListeners();
        animator.SetTrigger("open");
        if(openCallback != null)
            openCallback();
    }
}
