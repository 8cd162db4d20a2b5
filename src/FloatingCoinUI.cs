/*
 * Moves a coin icon in a straight line between two screen points over about half a second, then
 * destroys it and plays the coin-collect sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingCoinUI : MonoBehaviour
{
    //---- Private Fields ----
    Vector2 from;
    Vector2 to;
    float currentPos;

    //---- Public Methods ----
    //--------------------------------------------------------------------------
    public void Init(Vector2 from, Vector2 to)
    {
        this.from = from;
        this.to = to;
        transform.position = from;
    }

    //---- Monobehaviour Methods ----
    //--------------------------------------------------------------------------
    private void Update()
    {
        // Progress grows by 2 per second. At 60 fps each frame adds about 0.033, so the trip ends
        // after roughly 0.5 s.
        currentPos += Time.deltaTime * 2.0f;

        // Once progress passes 1 the flight ends with no final Lerp step, so the last drawn
        // position falls just short of to.
        if (currentPos > 1)
        {
            Destroy(this.gameObject);

            SingletonBehaviour<AudioManager>.Instance.PlaySound(
                SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxCoinCollect));
        }
        else
        {
            transform.position = Vector2.Lerp(from, to, currentPos);
        }
    }
}
