/*
 * Runs the end-of-match screen. Awake reads the match stats, may flag one of two tutorials, and
 * fills labels and wires buttons through ShowGameOver; Start then adds the quest set.
 * CoinsConversionCoroutine counts the score down into coins, spawning floating coins as it goes.
 * It then slides the score panel away, moves the coin panel onto the total, and hands off to
 * FadeToPhase2, which fades phase 1 out and phase 2 in. Tapping the phase 1 fullscreen button sets
 * skipToPhase2; each coroutine loop checks it every frame and jumps straight to the fade.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GameEndStatsUI : SingletonBehaviour<GameEndStatsUI> {
	public Text scoreText;
	public Text coinScoreText;
	public Text bestComboText;
	
	public Text watchAdText;
	public Button watchAdButton;
	public Button watchAdButtonOverlay;
	public GameObject watchAdImage;

	public GameObject hintsRoot;

	public Button continueButton;
	public Button homeButton;
	public Animator homeButtonAnimator;
	public Animator continueButtonAnimator;
	public Text tryAgainText;
	public Text senseiTipText;

	public RectTransform floatingCoinsStart;
	public RectTransform floatingCoinsEnd;

	public Text wavesRepelledThisMatchText;
	public Text newHighestWaveText;
	public Text highestWaveText;

	public RectTransform questSetContainer;
	public QuestSetUI.QuestSetLookSettings questSetLookSettings;

	public Button phase1FullscreenButton;
	public GameObject phase1Root;
	public GameObject phase2Root;
	public Text totalCoinsText;
	public RectTransform floatingTotalEnd;

	/// <summary>
	/// Taken from Match in Awake and shared by ShowGameOver and the coroutine; ShowGameOver also
	/// writes adOffered back into it.
	/// </summary>
	MatchStats matchStats;
	/// <summary>
	/// Set by the phase 1 fullscreen button. The coroutine resets it after its 0.5 second delay, so
	/// a tap during that delay is cleared.
	/// </summary>
	bool skipToPhase2;

	public int baselineScore = 10000;		// used to determine the duration of the coins exchange. Better coins exchange happens with a higher score

	public static void InstantiateScreen() {
		SingletonBehaviour<UIManager>.Instance.InstantiateOnScreensContainer("Prefabs/UI/GameEndStatsUI");
	}

	protected override void Awake() {
		base.Awake();

		matchStats = Match.Instance.matchStats;

		// The upgrades tutorial needs the shrine tutorial already done, and the shrine branch is
		// an else, so at most one tutorial is flagged per game end. The done flag set here makes
		// this condition false on later checks.
		if(!MetaGame.Instance.IsUpgradesTutorialDone && MetaGame.Instance.IsTutorialShrineCoinsDone && MetaGame.Instance.numGamesCompleted - MetaGame.Instance.NumGamesCompletedWhenShrineTutorialWasDone >= ConfigData.Instance.data.minGamesAfterShrineTutorialToShowUpgradesTutorial && MetaGame.Instance.cash >= ConfigData.Instance.data.minCoinsNeededToShowUpgradesTutorial) {
			MetaGame.Instance.IsUpgradesTutorialDone = true;
			MetaGame.Instance.IsShowUpgradesTutorial = true;
		}
		// Force trigger shrine tutorial after at least 3 waves repelled or 4 games played
		else if(!MetaGame.Instance.IsTutorialShrineCoinsDone && (matchStats.numWave >= 3 || MetaGame.Instance.numGamesCompleted >= 4)) {
			// Setting the done flag makes this branch's condition false afterwards. Cash is
			// credited with exactly the shrine donation cost.
			MetaGame.Instance.IsTutorialShrineCoinsDone = true;

			MetaGame.Instance.IsShowShrineTutorial = true;
			MetaGame.Instance.cash += MetaGame.Instance.shrineDonationCost;
		}

		// Runs after the tutorial flags are set because ContinueButtonClicked later reads
		// IsShowShrineTutorial and IsShowUpgradesTutorial.
		ShowGameOver();

		// Uses cash after any shrine bonus above. Example: last recorded 200 and a config step of
		// 100 turn the animation on at 300 or more.
		if( MetaGame.Instance.cash >= MetaGame.Instance.numCoinsWhenLastDrawAttentionToHomeButton + ConfigData.Instance.data.numCoinsToDrawAttentionToHomeButton ) {
			homeButtonAnimator.SetBool("DrawAttention", true);
		}

	}

	void Start() {
		QuestSetUI.InstantiateOnContainer(questSetContainer, questSetLookSettings, "GameEnd");
	}

	void ShowGameOver() {
		homeButton.onClick.AddListener(HomeButtonClicked);
		// Makes the back/cancel input act like Home; OnDestroy removes it.
		InputManager.Instance.PushCancelAction(HomeButtonClicked, this);

		continueButton.onClick.AddListener(ContinueButtonClicked);

		tryAgainText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameEndTryAgain);

		// Shows the full score first; the coroutine then counts it down to 0 while coins count up.
		scoreText.text = matchStats.score.ToString("n0");
		coinScoreText.text = "0";
		StartCoroutine(CoinsConversionCoroutine());

		bestComboText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameEndStatsLongestCombo, matchStats.longestCombo.ToString("n0"));

		watchAdButton.onClick.AddListener(WatchAdButtonClicked);
		watchAdButtonOverlay.onClick.AddListener(WatchAdButtonClicked);
		watchAdText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameEndStatsWatchAdText);
		
		// The ad widgets and the hints panel are mutually exclusive, and matchStats records
		// whether the ad was offered.
		bool adOffered = MetaGame.Instance.IsAdShrineAvailable();
		matchStats.adOffered = adOffered;
		
		watchAdButton.gameObject.SetActive(adOffered);
		watchAdText.gameObject.SetActive(adOffered);
		watchAdImage.SetActive(adOffered);
		hintsRoot.SetActive(!adOffered);
		
		if(hintsRoot.activeSelf) {
			// Initial hints are shown in order, one per game end, by advancing initialHintsIndex.
			// With 3 hints, ends 1 to 3 show hints 0, 1 and 2, and the third sets
			// IsInitialHintsDone so random hints follow. An empty array sets the flag without
			// changing the text.
			if(MetaGame.Instance.IsInitialHintsDone) {
				string[] hints = Translator.Instance.GetArray(Translator.TranslatorArrayKeys.RandomHints);
				senseiTipText.text = hints[Random.Range(0, hints.Length)];
			} else {
				string[] hints = Translator.Instance.GetArray(Translator.TranslatorArrayKeys.InitialHints);
				if(MetaGame.Instance.initialHintsIndex < hints.Length)
					senseiTipText.text = hints[MetaGame.Instance.initialHintsIndex++];
				if(MetaGame.Instance.initialHintsIndex >= hints.Length)
					MetaGame.Instance.IsInitialHintsDone = true;
			}
		}

		// Exactly one wave uses the singular text; any other count, including 0, uses the stage
		// name and number.
		if(matchStats.numWave == 1) {
			wavesRepelledThisMatchText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameEndWaveThisMatchSingular);
		} else {
			wavesRepelledThisMatchText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameEndWaveThisMatch, Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.StageName, matchStats.stage), matchStats.numWave.ToString());
		}

		// On a new record the stored best is updated and the record label replaces the
		// highest-wave label. The text below is read after the update, so it already holds the new
		// value.
		if(matchStats.numWave > MetaGame.Instance.GetMaxRepelledWavesForStage(matchStats.stage)) {
			MetaGame.Instance.SetMaxRepelledWavesForStage(matchStats.stage, matchStats.numWave);
			highestWaveText.gameObject.SetActive(false);
			newHighestWaveText.gameObject.SetActive(true);
		}

		highestWaveText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameEndHighestWave, MetaGame.Instance.GetMaxRepelledWavesForStage(matchStats.stage).ToString());
		newHighestWaveText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameEndNewHighestWave);

		SocialMatchController socialMatchController = UnityEngine.Object.FindObjectOfType<SocialMatchController>();
		// Reports only when a SocialMatchController exists and the user is signed in, and passes
		// the stored best for the stage, not this match's count.
		if(socialMatchController && Social.localUser.authenticated) {
			int maxWavesForStage = MetaGame.Instance.GetMaxRepelledWavesForStage(matchStats.stage);
			socialMatchController.OnCompletedMatch(matchStats.stage, maxWavesForStage);
		}

		phase1FullscreenButton.onClick.AddListener(() => {
			skipToPhase2 = true;
		});

		// Stays hidden until FadeToPhase2 activates it.
		phase2Root.SetActive(false);
	}
		
	IEnumerator CoinsConversionCoroutine() {
		
		// 0.5 seconds initial delay before changing the count. Avoiding this delay can result in a smoother experience if score has been 0
		yield return new WaitForSeconds(0.5f);

		int latestCoins = 0;
		int score = matchStats.score;
		float latestCoinCreationTime = 0;
		
		float startTime = Time.time;
		float deltaTime = 2f;		// 2 seconds at baseline
		
		// Under the baseline the duration shrinks linearly toward 1 second; over it, it grows with
		// the square root. Examples: score 0 gives 1 s, 5000 gives 1.5 s, 10000 gives 2 s, 40000
		// gives 2 + 2 - 1 = 3 s.
		if(score < baselineScore)
			deltaTime -= 1 - (float)score / baselineScore;
		else
			deltaTime += Mathf.Sqrt((float)score / baselineScore) - 1f;
		skipToPhase2 = false;

		// t is computed inside the body, so the last pass runs with t past 1. Mathf.Lerp clamps t,
		// so the final display is exactly all coins and 0 points. The int casts truncate.
		for(float t = 0; t <= 1; ) {
			t = (Time.time - startTime) / deltaTime;
			
			int currentCoins = (int)Mathf.Lerp(0, matchStats.coins, t);
			int currentPoints = (int)Mathf.Lerp(score, 0, t);
			
			coinScoreText.text = currentCoins.ToString("n0");
			scoreText.text = currentPoints.ToString("n0");
			
			// A coin is spawned only when the displayed count changed and at least 0.1 s has
			// passed, so large coin totals still spawn at most about ten per second.
			if(currentCoins != latestCoins && Time.time - latestCoinCreationTime >= 0.1f) {
				latestCoinCreationTime = Time.time;
				
				latestCoins = currentCoins;
				
				FloatingCoinUI floatingCoinUI = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/FloatingCoinUI", floatingCoinsEnd.transform.parent).GetComponent<FloatingCoinUI>();
				// Start and end points are random spots within each rect's width and height,
				// centred on its position.
				Vector2 startPos = new Vector2(floatingCoinsStart.position.x + Random.Range(-floatingCoinsStart.rect.width * 0.5f, floatingCoinsStart.rect.width * 0.5f), floatingCoinsStart.position.y + Random.Range(-floatingCoinsStart.rect.height * 0.5f, floatingCoinsStart.rect.height * 0.5f));
				Vector2 endPos = new Vector2(floatingCoinsEnd.position.x + Random.Range(-floatingCoinsEnd.rect.width * 0.5f, floatingCoinsEnd.rect.width * 0.5f), floatingCoinsEnd.position.y + Random.Range(-floatingCoinsEnd.rect.height * 0.5f, floatingCoinsEnd.rect.height * 0.5f));
				floatingCoinUI.Init(startPos, endPos);
			}
			
			if(skipToPhase2) {
				StartCoroutine(FadeToPhase2());
				yield break;
			}

			yield return null;
		}
		
		// Shows cash minus this match's coins; FadeToPhase2 replaces it with the full cash.
		totalCoinsText.text = (MetaGame.Instance.cash - matchStats.coins).ToString();

		float tweenTimes = 1f;

		// iTween slides the score panel right by its own width over 1 second. The loop only waits
		// out that time while watching for a skip.
		float moveSize = scoreText.transform.parent.transform.GetComponent<RectTransform>().sizeDelta.x;
		iTween.MoveTo(scoreText.transform.parent.gameObject, iTween.Hash("position", scoreText.transform.parent.localPosition + (Vector3.right * moveSize), "time", tweenTimes, "easetype", iTween.EaseType.linear, "islocal", true));
		startTime = Time.time;
		for(float t = 0; t <= 1; ) {
			t = (Time.time - startTime) / (tweenTimes);
			if(skipToPhase2) {
				StartCoroutine(FadeToPhase2());
				yield break;
			}
			yield return null;
		}

		// The coin panel then moves and scales toward floatingTotalEnd in half that time, 0.5 s.
		tweenTimes *= 0.5f;

		Vector3 coinsFrom = coinScoreText.transform.parent.position;
		startTime = Time.time;
		for(float t = 0; t <= 1; ) {
			t = (Time.time - startTime) / (tweenTimes);
			coinScoreText.transform.parent.position = Vector2.Lerp(coinsFrom, floatingTotalEnd.position, t);
			coinScoreText.transform.parent.localScale = Vector2.Lerp(Vector3.one, floatingTotalEnd.localScale, t);
			if(skipToPhase2) {
				StartCoroutine(FadeToPhase2());
				yield break;
			}
			yield return null;
		}

		// Every path through the coroutine, skipped or not, starts FadeToPhase2 exactly once.
		StartCoroutine(FadeToPhase2());
	}
	
	/// <summary>
	/// Hides both counting panels and shows the full cash with a punch scale, then fades each
	/// CanvasRenderer under phase1Root from 1 to 0 over 0.5 s.
	/// </summary>
	IEnumerator FadeToPhase2() {
		float fadeTime = 0.5f;
		float startTime = Time.time;
		
		scoreText.transform.parent.gameObject.SetActive(false);
		coinScoreText.transform.parent.gameObject.SetActive(false);
		
		totalCoinsText.text = MetaGame.Instance.cash.ToString();
		iTween.PunchScale(totalCoinsText.gameObject, Vector3.one * 1.2f, fadeTime * 2f);
		
		CanvasRenderer[] renderers1 = phase1Root.GetComponentsInChildren<CanvasRenderer>();
		for(float t = 0; t <= 1; t = (Time.time - startTime) / fadeTime) {
			foreach(CanvasRenderer renderer in renderers1) {
				// Skips renderers destroyed since the array was taken.
				if(renderer)
					renderer.SetAlpha(1 - t);
			}
			yield return null;
		}
		
		// The first loop's last pass uses a t of at most 1, so alpha may not reach 0; deactivating
		// the root hides phase 1 regardless.
		phase1Root.SetActive(false);
		phase2Root.SetActive(true);
		CanvasRenderer[] renderers2 = phase2Root.GetComponentsInChildren<CanvasRenderer>();
		// Start with alpha = 0
		foreach(CanvasRenderer renderer in renderers2) {
			// Zeroing first makes the phase 2 fade start from invisible.
			renderer.SetAlpha(0f);
		}
		startTime = Time.time;
		for(float t = 0f; t <= 1f; t = (Time.time - startTime) / fadeTime) {
			foreach(CanvasRenderer renderer in renderers2) {
				if(renderer)
					renderer.SetAlpha(t);
			}
			yield return null;
		}
		// The loop stops once t passes 1, so the end value is set here.
		foreach(CanvasRenderer renderer in renderers2) {
			if(renderer)
				renderer.SetAlpha(1f);
		}
	}
	
	protected override void OnDestroy() {
		// Removes the cancel action pushed in ShowGameOver so the back input no longer calls into
		// this destroyed screen.
		InputManager.Instance.RemoveCancelAction(HomeButtonClicked);
		base.OnDestroy();
	}
	
	/// <summary>
	/// Fades in over 0.15 s; behind the fade it opens the enjoying-the-game prompt or the main
	/// menu, destroys this screen and fades out over 0.6 s.
	/// </summary>
	void HomeButtonClicked() {
		ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () => {
			if(MetaGame.Instance.ShowEnjoyingTheGame())
				EnjoyingGameUI.InstantiateScreen();
			else
				MainMenuUI.InstantiateScreen();
			Destroy(gameObject);
			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
		}, 0.15f);
	}
	
	void ContinueButtonClicked() {
		// The enjoying-the-game prompt takes priority and opens with no transition. A pending
		// shrine or upgrades tutorial routes through the Home path. Otherwise a new match starts
		// after the fade.
		if(MetaGame.Instance.ShowEnjoyingTheGame()) {
			EnjoyingGameUI.InstantiateScreen();
			Destroy(gameObject);
		} else {
			if(MetaGame.Instance.IsShowShrineTutorial || MetaGame.Instance.IsShowUpgradesTutorial) {
				HomeButtonClicked();
			} else {
				ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () => {
					Match.InstantiateNewMatch(StageManager.StageGroup.autoselectFromLatestSelected);
					Destroy(gameObject);
				}, 0.15f);
			}
		}
	}

	void WatchAdButtonClicked() {
		
		// Availability is checked again at click time.
		if(!MetaGame.Instance.IsAdShrineAvailable())
			return;
		
		// Subscribes before playing. If PlayAVideo returns false, the failure is handled at once,
		// which also unsubscribes.
		AdsManager.Instance.OnAdFinished += OnAdFinished;
		if(!AdsManager.Instance.PlayAVideo("FreeShrine", KeepStateTypes.freeShrine))
			OnAdFinished(false, string.Empty, string.Empty);
	}

	void OnAdFinished(bool success, string adProvider, string location) {
		// Unsubscribing first means repeated ad attempts never stack handlers. On failure the
		// screen stays open; on success it is replaced by the shrine screen.
		AdsManager.Instance.OnAdFinished -= OnAdFinished;
		
		if(success) {
			Destroy(gameObject);
			ShrineUI.InstantiateScreen(false);
			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
		}
	}
}
