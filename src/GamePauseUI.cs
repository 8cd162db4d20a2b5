/*
 * Runs the pause overlay shown during a match. Awake sets the button labels from the current audio
 * volumes and swaps the cancel action from MatchUI's pause handler to this screen's resume. Resume
 * reverses that swap, destroys the screen and clears Match.pause. Quit fires OnGameQuit, clears
 * the match and goes to the main menu behind a fade.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePauseUI : SingletonBehaviour<GamePauseUI> {
	public Text pauseTitleText;
	public Button soundButton;
	public Text soundButtonText;
	public Button musicButton;
	public Text musicButtonText;
	public Button quitButton;
	public Text quitButtonText;
	public Button resumeButton;
	public Text resumeButtonText;
	public RectTransform questSetContainer;
	public QuestSetUI.QuestSetLookSettings questSetLookSettings;

	/// <summary>
	/// Static, so subscribers need no screen instance; it is invoked before the match is cleared.
	/// </summary>
	public static System.Action OnGameQuit;


	public static void InstantiateScreen() {
		SingletonBehaviour<UIManager>.Instance.InstantiateOnScreensContainer("Prefabs/UI/GamePauseUI");
	}

	protected override void Awake() {
		base.Awake();

		pauseTitleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GamePauseTitle);
		soundButton.onClick.AddListener(SoundButtonClicked);
		// The label reads On only at exactly 1. The click handlers switch on only from exactly 0,
		// so a volume of 0.5 shows Off and a click sets it to 0.
		if(AudioManager.Instance.SfxVolume == 1f) {
			soundButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.SoundOn);
		} else {
			soundButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.SoundOff);
		}

		musicButton.onClick.AddListener(MusicButtonClicked);
		if(AudioManager.Instance.MusicVolume == 1f) {
			musicButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MusicOn);
		} else {
			musicButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MusicOff);
		}

		quitButton.onClick.AddListener(QuitButtonClicked);
		quitButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GamePauseQuitButton);		
		resumeButton.onClick.AddListener(ContinueButtonClicked);
		resumeButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GamePauseResumeButton);		
		// Pushes resume before removing MatchUI's pause action, so the back input resumes instead
		// of pausing again.
		InputManager.Instance.PushCancelAction(ContinueButtonClicked, this);
		InputManager.Instance.RemoveCancelAction(MatchUI.Instance.PauseButtonClicked);
	}

	void Start() {
		QuestSetUI.InstantiateOnContainer(questSetContainer, questSetLookSettings, "GamePause");
	}

	void QuitButtonClicked() {
		// The pause action is not restored here because the match is being torn down.
		InputManager.Instance.RemoveCancelAction(ContinueButtonClicked);

		if(OnGameQuit != null) {
			OnGameQuit();
		}

		Match.Instance.ClearAll();
		Time.timeScale = 1;
		ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () => {
			MainMenuUI.InstantiateScreen();
			Destroy(gameObject);
			// Runs behind the fade, after the main menu has been created.
			Match.Instance.RemoveRemaining();
			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
		}, 0.15f);
	}

	void SoundButtonClicked() {
		if(AudioManager.Instance.SfxVolume == 0f) {
			AudioManager.Instance.SfxVolume = 1f;
			soundButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.SoundOn);
		} else {
			AudioManager.Instance.SfxVolume = 0f;
			soundButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.SoundOff);
		}
	}

	void MusicButtonClicked() {
		if(AudioManager.Instance.MusicVolume == 0f) {
			AudioManager.Instance.MusicVolume = 1f;
			musicButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MusicOn);
		} else {
			AudioManager.Instance.MusicVolume = 0f;
			musicButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MusicOff);
		}
	}

	void ContinueButtonClicked() {
		// Mirrors Awake: MatchUI's pause handler becomes the cancel action again before the screen
		// is destroyed and the match unpaused.
		InputManager.Instance.RemoveCancelAction(ContinueButtonClicked);
		InputManager.Instance.PushCancelAction(MatchUI.Instance.PauseButtonClicked, MatchUI.Instance);
		Destroy(gameObject);
		Match.Instance.pause = false;
	}
}
