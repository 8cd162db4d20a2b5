// Stands in for the UnityReplayKit screen-recording plugin: keeps a recording state and raises Started; nothing is recorded.
using System;

public class UnityReplayKit
{
	public enum PreviewPresentationStyle { FullScreen }

	public class ReplayKitError
	{
		readonly string message;

		public ReplayKitError(string message) { this.message = message; }
		public override string ToString() { return message; }
	}

	static UnityReplayKit instance;
	public static UnityReplayKit Instance { get { return instance ?? (instance = new UnityReplayKit()); } }

	public bool UseNativeOverlay;
	public PreviewPresentationStyle PreviewStyle;
	public bool IsRecording { get; private set; }

	public event Action Started;
	public event Action<ReplayKitError> StartFailed;

	/// <summary>Raises Started, or StartFailed when a recording is already running.</summary>
	public void StartRecording()
	{
		if (IsRecording)
		{
			if (StartFailed != null) StartFailed(new ReplayKitError("already recording"));
			return;
		}
		IsRecording = true;
		if (Started != null) Started();
	}

	public void StopRecording() { IsRecording = false; }
	public void Discard() { }
	public void StopRecordingAndShowPreview() { IsRecording = false; }
}
