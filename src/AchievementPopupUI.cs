/*
 * Init shows the "Achievement unlocked" text and plays a sound, and Deinit starts the "exit"
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementPopupUI : MonoBehaviour
{
    public Text description;
    public Animator animator;

    public void Init(Achievements.AchievementData achievement)
    {
        description.text = "Achievement unlocked: " + achievement.type.ToString();
        SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxNewHighest), 0.5f);
    }

    public void Deinit()
    {
        animator.SetTrigger("exit");
        // The object is destroyed after 10 seconds anyway, unless ExitDone destroys it sooner.
        Destroy(gameObject, 10);
    }

    public void ExitDone()
    {
        Destroy(gameObject);
    }
}
