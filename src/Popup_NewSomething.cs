/*
 * Shows a celebratory "new highest" popup and keeps it up until the player dismisses it. A
 * subclass calls the protected Setup first. Setup fills the texts, optionally swaps the bear
 * model, routes both the fullscreen button and the cancel input to ContinueButtonClicked, plays
 * the opening sounds and stops the music. The caller then yields on WaitForClick. That coroutine
 * waits one second, then plays a random firework sound roughly every 0.75 seconds until
 * keepWaiting is cleared. After that it restarts the theme music, removes the cancel action and
 * destroys the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_NewSomething : MonoBehaviour
{
    [SerializeField]
    private GameObject                  bear                    = null;
    [SerializeField]
    private Text                        tapAnywhereToContinue   = null;
    [SerializeField]
    private Text                        newHighestWaveTitle     = null;
    [SerializeField]
    private Text                        newHighestWaveSubtitle  = null;
    [SerializeField]
    private Text                        percentagePlayersSurpased = null;
    [SerializeField]
    private Button                      fullscreenButton        = null;


    /// <summary>
    /// Loop flag for WaitForClickCoroutine: the coroutine sets it to true, and
    /// ContinueButtonClicked clears it to end the loop.
    /// </summary>
    private bool                        keepWaiting;
    private AudioSource                 fireworksAudioSource;
    /// <summary>
    /// Time.time of the last firework sound, used to space the looping fireworks apart.
    /// </summary>
    private float                       lastFireworksTime;

    /// <summary>
    /// Pool of four firework clips picked at random by the waiting loop.
    /// </summary>
    private GameResourceAudioName[]     sfxFireworkNames        = new GameResourceAudioName[] { GameResourceAudioName.sfxFirework1, GameResourceAudioName.sfxFirework2, GameResourceAudioName.sfxFirework3, GameResourceAudioName.sfxFirework4 };


    public Coroutine WaitForClick()
    {
        return StartCoroutine(WaitForClickCoroutine());
    }

    protected void Setup(string title, string subTitle, string extra, GameResourceName bearPrefabRes = GameResourceName.none)
    {
        // Existing Texts
        tapAnywhereToContinue.text          = Translator.Instance.Translate(Translator.TranslatorKeys.NewHighestWaveContinue);
        newHighestWaveTitle.text            = title;
        newHighestWaveSubtitle.text         = subTitle;
        percentagePlayersSurpased.text      = extra;

        // Instantiate Bear
        if (bearPrefabRes != GameResourceName.none)
        {
            // Every existing child of the bear is destroyed except "BearTrails", so the new prefab
            // replaces the old model but keeps the trails. Unity defers Destroy to the end of the
            // frame, so removing children while iterating the transform does not disturb the loop.
            foreach (Transform child in bear.transform)
            {
                if (child.name != "BearTrails")
                    Destroy(child.gameObject);
            }

            GameObject asset                = SingletonBehaviour<GameResources>.Instance.CreateInstance(bearPrefabRes);
            // Passing false keeps the prefab's own local position, rotation and scale relative to
            // the bear instead of preserving its world placement.
            asset.transform.SetParent(bear.transform, false);
        }

        fullscreenButton.onClick.AddListener(ContinueButtonClicked);
        // The back or cancel input runs the same handler as tapping the screen; it is removed
        // again at the end of WaitForClickCoroutine.
        SingletonBehaviour<InputManager>.Instance.PushCancelAction(ContinueButtonClicked, this);

        // Audio
        SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxNewHighest));
        // An extra firework plays at once with arguments drawn from small random ranges, so
        // repeated popups do not sound identical.
        SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxFirework3), UnityEngine.Random.Range(0.2f, 0.3f), UnityEngine.Random.Range(0.95f, 1.05f), UnityEngine.Random.Range(0.25f, 0.5f));
        SingletonBehaviour<AudioManager>.Instance.StopMusic();
    }

    private void ContinueButtonClicked()
    {
        keepWaiting                         = false;
    }

    private IEnumerator WaitForClickCoroutine()
    {
        yield return new WaitForSeconds(1);
        lastFireworksTime               = Time.time;
        keepWaiting = true;
        while (keepWaiting)
        {
            // Checked once per frame, so the real gap is 0.75 seconds plus up to one frame.
            if (Time.time - lastFireworksTime > 0.75f)
            {
                // The int overload of Random.Range excludes its maximum, so the index runs from 0
                // to 3 across the pool.
                GameResourceAudioName randomClipName   = sfxFireworkNames[UnityEngine.Random.Range(0, sfxFireworkNames.Length)];
                SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(randomClipName), UnityEngine.Random.Range(0.2f, 0.3f), UnityEngine.Random.Range(0.95f, 1.05f), UnityEngine.Random.Range(0.0f, 0.5f));
                lastFireworksTime = Time.time;
            }

            yield return null;
        }
        // Music is resumed here because Setup stopped it.
        SingletonBehaviour<AudioManager>.Instance.PlayMusic(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxThemeMusic), 0.2f, true);
        SingletonBehaviour<InputManager>.Instance.RemoveCancelAction(ContinueButtonClicked);
        Destroy(gameObject);
    }
}
