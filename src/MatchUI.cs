/*
 * Drives the in-match HUD: the score label, wave banner, countdown bar, power-up timers and the
 * restart and game-over buttons. Awake wires the button clicks and subscribes to horde-manager and
 * score events. Player and power-up events are subscribed separately through AddPlayerDelegates,
 * which other code must call once Match.Instance.player is set. RemoveDelegates, also run from
 * OnDestroy, detaches both sets. Clicks leave through the OnRestartClicked and OnGameOverClicked
 * actions, which other code assigns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class is responsible for everything that is visible and happens on the match UI.
/// </summary>
public class MatchUI : SingletonBehaviour<MatchUI>
{
	// Referênces to UI elements changed along the match.
	public Text scoreText;
	public GameObject restartButton;
	public Button restartButtonButton;
	public Text restartButtonText;
	public GameObject gameOverButton;
	public Button gameOverButtonButton;
	public Text gameOverButtonText;
	public Button pauseButton;

	public Animator waveAnimator;
	public GameObject wavesWidget;
	public Text waveText;
	public Text oldWaveText;
	public Text flyingWaveText;

	public Transform powerUpTimerContainer;
	/// <summary>
	/// Holds one on-screen timer per active power-up type, keyed by type. Entries are created in
	/// OnPowerUpAdded and destroyed in OnPowerUpRemoved, so a type has at most one timer at a time.
	/// </summary>
	private Dictionary<PowerUpType, PowerUpTimer> powerUpTimers = new Dictionary<PowerUpType, PowerUpTimer>();

	public GameObject timeLeftWidget;
	public Image timeLeftBar;
	public Image timeLeftBarAlert;

	public VengeanceMode vengeanceMode;

	public GameObject tutorialGoogleSignUpShow;
	public GameObject tutorialGoogleSignUpHide;

	// External callbacks.
	public System.Action OnGameOverClicked;
	public System.Action OnRestartClicked;


	protected override void Awake ()
	{
		base.Awake();

		waveText.text = string.Empty;

		restartButton.SetActive(false);
		restartButtonButton.onClick.AddListener(RestartAfterHit);
		restartButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MatchRestartButton);

		gameOverButton.SetActive(false);
		gameOverButtonButton.onClick.AddListener(GameOverButtonClicked);
		gameOverButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MatchGameOverButton);

		tutorialGoogleSignUpShow.SetActive(false);

		// Until the tutorial is completed, the pause button is hidden and gets no listener, and
		// the sign-up prompt is shown in place of its counterpart. Pausing is bound to the
		// press-down event of UIButtonDown rather than to the Button click.
		if (MetaGame.Instance.IsCompletedTutorial)
		{
			var clicker = pauseButton.gameObject.GetComponent<UIButtonDown>();
			clicker.clickDownEvent.AddListener(PauseButtonClicked);
		}
		else
		{
			pauseButton.gameObject.SetActive(false);
			tutorialGoogleSignUpShow.SetActive(true);
			tutorialGoogleSignUpHide.SetActive(false);
		}

		wavesWidget.SetActive(!Match.Instance.IsTutorial);

		AddDelegates();
	}


	protected override void OnDestroy()
	{
		base.OnDestroy();
		RemoveDelegates();
	}


	public void AddPlayerDelegates ()
	{
		var player = Match.Instance.player;

		player.OnLiveLostCompleted += OnLiveLost;
		player.OnAllLivesLostForThisCharacter += OnAllLivesLostForThisCharacter;

		player.powerUpsController.OnPowerUpAdded += OnPowerUpAdded;
		player.powerUpsController.OnPowerUpRemoved += OnPowerUpRemoved;
		player.powerUpsController.OnPowerUpUpdate += OnPowerUpUpdate;
	}


	/// <summary>
	/// Subscribes only the horde and score events. Both the loot-stage tick and the horde countdown
	/// feed the same OnTimeLeftUpdate, so one bar serves either phase. Returns without subscribing
	/// when no Match exists.
	/// </summary>
	private void AddDelegates()
	{
		if (!Match.HasInstance)
		{
			return;
		}

		var hordeManager = Match.Instance.stageManager.hordeManager;
		hordeManager.OnNewHorde += OnNewHorde;
		hordeManager.OnLootStageStart += OnLootStageStart;
		hordeManager.OnLootStageUpdate += OnTimeLeftUpdate;
		hordeManager.OnHordeTimePassing += OnTimeLeftUpdate;

		MatchStats.OnChangeScore += OnChangeScore;
	}


	/// <summary>
	/// Detaches everything that AddDelegates and AddPlayerDelegates attach. Removing a handler that
	/// was never added is a no-op for C# events, so this also works when AddPlayerDelegates was
	/// never called, or when this method runs twice.
	/// </summary>
	public void RemoveDelegates ()
	{
		if (!Match.HasInstance)
		{
			return;
		}

		var player = Match.Instance.player;
		var hordeManager = Match.Instance.stageManager.hordeManager;

		MatchStats.OnChangeScore -= OnChangeScore;

		player.OnLiveLostCompleted -= OnLiveLost;
		player.OnAllLivesLostForThisCharacter -= OnAllLivesLostForThisCharacter;

		player.powerUpsController.OnPowerUpAdded -= OnPowerUpAdded;
		player.powerUpsController.OnPowerUpRemoved -= OnPowerUpRemoved;
		player.powerUpsController.OnPowerUpUpdate -= OnPowerUpUpdate;

		hordeManager.OnNewHorde -= OnNewHorde;
		hordeManager.OnLootStageStart -= OnLootStageStart;
		hordeManager.OnLootStageUpdate -= OnTimeLeftUpdate;
		hordeManager.OnHordeTimePassing -= OnTimeLeftUpdate;
	}


	/// <summary>
	/// Delegate for the MatchStats class. Called whenever the score changes.
	/// </summary>
	/// <param name="score">Score.</param>
	/// <param name="pointsThisTime">Points last added to score.</param>
	public void OnChangeScore (int score, int pointsThisTime)
	{
		// The n0 format adds the current culture's group separators and no decimals, so 1234567
		// becomes 1,234,567 under an English culture before it goes into the translated MatchScore
		// template.
		scoreText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MatchScore, score.ToString("n0"));
	}


	/// <summary>
	/// Coroutine that opens the tutorial screen, then waits until that screen reports a click.
	/// </summary>
	private IEnumerator ShowDontTouchEnemiesScreen()
	{
		var screen = TutorialDontTouchEnemies.InstantiateScreen();
		yield return screen.WaitForClick();
	}


	/// <summary>
	/// Shows the restart button after every life lost. In tutorial matches it may first show the
	/// don't-touch-enemies screen.
	/// </summary>
	public void OnLiveLost ()
	{
		if (Match.Instance.IsTutorial)
		{
			// Triggers when deaths from drawing over enemies this wave reach the configured limit,
			// or when two deaths happen on a wave below 3, for example numWave 1 with
			// numDeathsOnThisWave 2. Both counters are then zeroed, so the screen only reappears
			// after fresh failures.
			if (Match.Instance.matchStats.numDeathsBecauseOfDrawingOverEnemyThisWave >= ConfigData.Instance.data.tooCloseAlertNumTutorialFailures ||
				(Match.Instance.matchStats.numDeathsOnThisWave >= 2 && Match.Instance.matchStats.numWave < 3))
			{
				Match.Instance.matchStats.numDeathsBecauseOfDrawingOverEnemyThisWave = 0;
				Match.Instance.matchStats.numDeathsOnThisWave = 0;
				StartCoroutine(ShowDontTouchEnemiesScreen());
			}
		}

		restartButton.SetActive(true);
	}


	public void OnAllLivesLostForThisCharacter ()
	{
		restartButton.SetActive(false);

		// With continues left, the game-over button is skipped and GameOverButtonClicked runs at
		// once, which invokes OnGameOverClicked. With none left, the button waits for the player.
		if (Match.Instance.matchStats.numContinuesLeft > 0)
		{
			GameOverButtonClicked();
		}
		else
		{
			gameOverButton.SetActive(true);
		}
	}


	/// <summary>
	/// Copies the current text into oldWaveText before overwriting it, so the FlyingWaveText
	/// animation has both the previous and the new label. Also hides the countdown bar.
	/// </summary>
	private void ChangeWaveText (string newText)
	{
		timeLeftWidget.gameObject.SetActive(false);
		timeLeftBar.fillAmount = 0; // Avoid one frame with full bar.

		oldWaveText.text = waveText.text;
		flyingWaveText.text = newText;
		waveText.text = newText;
		waveAnimator.Play("FlyingWaveText");
	}


	public void OnNewHorde (int index, bool changeWaveText)
	{
		// A horde that doesn't change the wave leaves the banner as it is.
		if (!changeWaveText)
		{
			return;
		}

		ChangeWaveText(Translator.Instance.Translate(Translator.TranslatorKeys.MatchWave, Match.Instance.matchStats.numWave.ToString()));
	}


	public void OnLootStageStart (float secondsTotal)
	{
		ChangeWaveText(Translator.Instance.Translate(Translator.TranslatorKeys.MatchBonus));
	}


	public void OnTimeLeftUpdate (float secondsLeft, float secondsTotal)
	{
		// The bar stays hidden until secondsLeft falls to minSecondsForTimeLeftBar or below.
		if (secondsLeft > ConfigData.Instance.data.minSecondsForTimeLeftBar)
		{
			timeLeftWidget.gameObject.SetActive(false);
			return;
		}

		timeLeftWidget.gameObject.SetActive(true);

		// Fill is measured against that window, or against secondsTotal when the whole phase is
		// shorter. With a window of 10, 4 s left of 30 fills 0.4, and 4 s left of 8 fills 0.5.
		float fillAmountValue = ((secondsTotal > ConfigData.Instance.data.minSecondsForTimeLeftBar) ? (secondsLeft / ConfigData.Instance.data.minSecondsForTimeLeftBar) : (secondsLeft / secondsTotal));
		// Below timeLeftAlertBarThreshold the alert image replaces the normal bar. Both images get
		// the same fill, so switching between them shows no jump.
		timeLeftBar.gameObject.SetActive (fillAmountValue >= ConfigData.Instance.data.timeLeftAlertBarThreshold);
		timeLeftBarAlert.gameObject.SetActive (!timeLeftBar.gameObject.activeSelf);

		timeLeftBar.fillAmount = fillAmountValue;
		timeLeftBarAlert.fillAmount = fillAmountValue;
	}

	public void OnPowerUpAdded (PowerUpType powerupType, float secondsTotal)
	{
		var timerGO = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/PowerupTimer", powerUpTimerContainer);
		var timer = timerGO.GetComponent<PowerUpTimer>();
		// Dictionary.Add throws if the type already has a timer, so a power-up must be removed
		// before the same type is added again.
		powerUpTimers.Add(powerupType, timer);
		timer.Init(powerupType);
	}


	public void OnPowerUpRemoved (PowerUpType powerupType)
	{
		// The indexer throws for a type that has no timer. Destroying the object and removing the
		// entry together keeps the dictionary and the container in step.
		Destroy(powerUpTimers[powerupType].gameObject);
		powerUpTimers.Remove(powerupType);
	}


	public void OnPowerUpUpdate (PowerUpType powerupType, float secondsLeft, float secondsTotal)
	{
		powerUpTimers[powerupType].SetSeconds(secondsLeft, secondsTotal);
	}


	/// <summary>
	/// Lets the owner handle the restart first, then hides the button.
	/// </summary>
	private void RestartAfterHit ()
	{
		if (OnRestartClicked != null)
		{
			OnRestartClicked();
		}

		restartButton.SetActive(false);
	}


	/// <summary>
	/// Opens the pause screen, saves quest progress if it changed, and sets the match's pause flag.
	/// </summary>
	public void PauseButtonClicked ()
	{
		GamePauseUI.InstantiateScreen ();
		Quests.Instance.SaveIfChanged();

		Match.Instance.pause = true;
	}


	private void GameOverButtonClicked ()
	{
		gameOverButton.SetActive(false);

		if (OnGameOverClicked != null)
		{
			OnGameOverClicked();
		}
	}
}
