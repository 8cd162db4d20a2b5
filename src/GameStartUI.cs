/*
 * Runs the pre-match screen. Awake wires the start button, creates the character selector as a
 * child and sets up an optional ReplayKit recording toggle. Character changes are written straight
 * to MetaGame.character. Start proceeds only if that character is selectable, then destroys the
 * screen and invokes OnStartButtonClicked. The recording toggle appears only where
 * PlatformSpecifics allows it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameStartUI : SingletonBehaviour<GameStartUI> {
	public Button startButton;
	public Text startButtonText;
	public GameObject characterSelectContainer;
	
	/// <summary>
	/// An instance callback; callers set it on the object returned by InstantiateScreen.
	/// </summary>
	public System.Action OnStartButtonClicked;

	CharacterSelectUI characterSelectUI;

	[SerializeField] private Toggle replayKitToggle = null;
	[SerializeField] private Text replayKitText = null;
	
	public static GameStartUI InstantiateScreen() {
		return SingletonBehaviour<UIManager>.Instance.InstantiateOnScreensContainer("Prefabs/UI/GameStartUI").GetComponent<GameStartUI>();
	}

	protected override void Awake() {
		base.Awake();
		
		startButton.onClick.AddListener(StartButtonClicked);
		startButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameStartStartButtonText);
		
		characterSelectUI = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/CharacterSelectUI", characterSelectContainer.transform).GetComponent<CharacterSelectUI>();
		characterSelectUI.OnCharacterChanged += OnCharacterChanged;

		InitReplayKit();
	}

	protected override void OnDestroy() {
		base.OnDestroy ();
		DeinitReplayKit ();
	}

	void StartButtonClicked() {
		// An unselectable character leaves the screen open and does nothing.
		if(!MetaGame.Instance.IsCharacterSelectable(MetaGame.Instance.character))
			return;
		
		// Unity defers Destroy to the end of the frame, so the callback below still runs on a live
		// object.
		Destroy(gameObject);
		
		if(OnStartButtonClicked != null) {
			OnStartButtonClicked();
		}
	}
	
	void OnCharacterChanged(string characterName) {
		MetaGame.Instance.character = characterName;
	}

	private void InitReplayKit() {
		bool showReplayKit = PlatformSpecifics.ShowReplayKit();
		replayKitToggle.gameObject.SetActive(showReplayKit);

		if (showReplayKit) {
			// Initially button is not toggled.
			replayKitToggle.isOn = false;
			UpdateRecordButtonAppearance(replayKitToggle.isOn);
			replayKitToggle.onValueChanged.AddListener(OnReplayKitButtonToggle);

			// Setup the replay manager.
			GameManager.Instance.replayKit.ResetState();
			GameManager.Instance.replayKit.OnReplayKitStartSucceed += OnReplayKitStartSucceed;
			GameManager.Instance.replayKit.OnReplayKitStartFailed += OnReplayKitStartFailed;
		}
	}

	private void DeinitReplayKit() {
		// Skips unsubscribing when no GameManager instance exists.
		if (!PlatformSpecifics.ShowReplayKit()) return;

		if (GameManager.HasInstance) {
			// Unsubscribe from events.
			GameManager.Instance.replayKit.OnReplayKitStartSucceed -= OnReplayKitStartSucceed;
			GameManager.Instance.replayKit.OnReplayKitStartFailed -= OnReplayKitStartFailed;
		}
	}

	private void OnReplayKitButtonToggle(bool isOn) {
		// The toggle is hidden while waiting for the SDK to report success or failure, which
		// blocks repeat taps.
		if (isOn) {
			// Ask the SDK to start recording.
			replayKitToggle.gameObject.SetActive(false); // Wait for the SDK response.
			GameManager.Instance.replayKit.TryToStartRecording();
		}
		else {
			// Ask the SDK to stop recording.
			GameManager.Instance.replayKit.ForceStopRecordingAndDiscard();
			UpdateRecordButtonAppearance(false);
		}
	}

	private void UpdateRecordButtonAppearance(bool isOn) {
		Translator.TranslatorKeys key = isOn ? Translator.TranslatorKeys.RecordOn : Translator.TranslatorKeys.RecordOff;
		replayKitText.text = Translator.Instance.Translate(key);
	}
	
	private void OnReplayKitStartSucceed() {
		// Button is back to interactible, recording has begun succesfully.
		replayKitToggle.gameObject.SetActive(true);
		UpdateRecordButtonAppearance(true);
	}
	
	private void OnReplayKitStartFailed(UnityReplayKit.ReplayKitError error) {
		// Button is back to interactible but disabled, recording has not begun.
		replayKitToggle.gameObject.SetActive(true);
		UpdateRecordButtonAppearance(false);
		// The toggle was on, so resetting it fires onValueChanged with false. That runs
		// OnReplayKitButtonToggle, which calls ForceStopRecordingAndDiscard and sets the Off label
		// again.
		replayKitToggle.isOn = false;
	}
}
