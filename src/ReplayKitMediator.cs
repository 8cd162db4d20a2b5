/*
 * Records a match through UnityReplayKit and shows the preview when the match ends or is quit.
 * Recording only counts as running once the kit reports success. After one preview,
 * tryToRecordNextMatch makes each following match start recording by itself until ResetState is
 * called. Success and failure are passed on to listeners through the two public actions.
 */
using System;
using UnityEngine;

public class ReplayKitMediator : MonoBehaviour
{
    public Action OnReplayKitStartSucceed;
    public Action<UnityReplayKit.ReplayKitError> OnReplayKitStartFailed;

    private bool isRecording = false;
    private bool tryToRecordNextMatch = false;
    
    /// <summary>
    /// Does not set isRecording; that waits for OnStartSucceed, so a failed start leaves the
    /// mediator not recording.
    /// </summary>
    public void TryToStartRecording()
    {
        Debug.Log("UnityReplayKit SetRecording");
        UnityReplayKit.Instance.StartRecording();
    }

    /// <summary>
    /// Ends the recording without a preview and does not arm recording for the next match.
    /// </summary>
    public void ForceStopRecordingAndDiscard()
    {
        if (!isRecording)
        {
            return;
        }

        isRecording = false;
        Debug.Log("UnityReplayKit StopRecordingAndDiscard");
        UnityReplayKit.Instance.StopRecording();
        UnityReplayKit.Instance.Discard();
    }

    public void ResetState()
    {
        tryToRecordNextMatch = false;
    }

    private void Awake()
    {
        // Kit settings and event hooks are set in Awake and removed in OnDestroy, so every
        // subscription here is paired with an unsubscription.
        UnityReplayKit.Instance.UseNativeOverlay = false;
        UnityReplayKit.Instance.PreviewStyle = UnityReplayKit.PreviewPresentationStyle.FullScreen;

        UnityReplayKit.Instance.Started += OnStartSucceed;
        UnityReplayKit.Instance.StartFailed += OnStartFailed;
        
        Match.OnMatchStart += OnMatchStart;
        Match.OnGameOver += OnGameOver;
        GamePauseUI.OnGameQuit += OnGameQuit;
    }

    private void OnDestroy()
    {
        UnityReplayKit.Instance.Started -= OnStartSucceed;
        UnityReplayKit.Instance.StartFailed -= OnStartFailed;

        Match.OnMatchStart -= OnMatchStart;
        Match.OnGameOver -= OnGameOver;
        GamePauseUI.OnGameQuit -= OnGameQuit;
    }

    private void StopRecordingAndPreview()
    {
        if (!isRecording)
        {
            return;
        }
        isRecording = false;
        // Arms automatic recording for the next match as soon as this one is stopped and
        // previewed.
        tryToRecordNextMatch = true;
        Debug.Log("UnityReplayKit StopRecordingAndShowPreview");
        UnityReplayKit.Instance.StopRecordingAndShowPreview();
    }

    private void OnMatchStart()
    {
        // A match start during a running recording leaves that recording alone.
        if (isRecording) {
            return;
        }

        if (tryToRecordNextMatch) {
            tryToRecordNextMatch = false;
            TryToStartRecording();
        }
    }

    private void OnGameOver(string reason)
    {
        StopRecordingAndPreview();
    }

    private void OnGameQuit ()
    {
        StopRecordingAndPreview();
    }

    private void OnStartSucceed() {

        Debug.Log("UnityReplayKit StartRecording Succeeded");

        isRecording = true;

        if(OnReplayKitStartSucceed != null)
        {
            OnReplayKitStartSucceed();
        }
    }

    private void OnStartFailed(UnityReplayKit.ReplayKitError error) {

        Debug.Log("UnityReplayKit StartRecording Failed: " + error.ToString());

        if(OnReplayKitStartFailed != null)
        {
            OnReplayKitStartFailed(error);
        }
        
    }
}
