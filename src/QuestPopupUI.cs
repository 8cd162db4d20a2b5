/*
 * Small toast that shows a quest's long description and plays a sound on Init. Deinit starts the
 * exit animation, and ExitDone destroys the toast.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestPopupUI : MonoBehaviour
{
    public Text             description;
    public Animator         animator;

    public void Init(QuestBase quest)
    {
        description.text    = quest.GetLongDescription(false);

        SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxNewHighest), 0.5f, 1.0f);
    }

    public void Deinit()
    {
        animator.SetTrigger("exit");
        // Destruction is scheduled 10 seconds later regardless, while ExitDone can remove the
        // toast sooner.
        Destroy(gameObject, 10.0f);
    }

    public void ExitDone()
    {
        Destroy(gameObject);
    }
}
