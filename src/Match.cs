using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One game on one stage: builds the field (arena, gates, factories, player), the HUD and the
/// stage's hordes, and leads from the start screen through lost lives and continues to the end
/// screens. Horde coroutines run on this component.
/// </summary>
public class Match : SingletonBehaviour<Match>
{
	public static Action OnMatchStart;
	public static Action<string> OnGameOver;
	public static Action OnMatchClearAll;

	public Player player;
	public MatchStats matchStats;
	public StageManager stageManager;
	public Arena arena;
	public BulletFactory bulletFactory;
	public LootFactory lootFactory;
	public EnemyFactory enemyFactory;
	public PowerUpFactory powerUpFactory;
	public GateFactory gateFactory;

	public bool IsTutorial { get; private set; }
	public bool isPlaying { get; private set; }
	bool isAResumedMatch;

	bool paused;
	float timeScaleBeforePause = 1f;
	/// <summary>
	/// Stops scaled time while true and gives back the time scale it found.
	/// </summary>
	public bool pause {
		get { return paused; }
		set {
			if(value == paused) return;
			paused = value;
			if(paused) {
				timeScaleBeforePause = Time.timeScale;
				Time.timeScale = 0;
			} else {
				Time.timeScale = timeScaleBeforePause;
			}
		}
	}

	/// <summary>
	/// A resumed match takes its stats and horde progress from the saved continue state.
	/// </summary>
	public static void InstantiateNewMatch(StageManager.StageGroup group, bool isAResumedMatch = false, GameContinuePersistenceData gameContinuePersistenceData = null) {
		if(HasInstance) {
			Debug.LogWarning("InstantiateNewMatch: removing the previous match");
			Instance.ClearAll();
			Instance.RemoveRemaining();
		}
		Time.timeScale = 1;
		var match = new GameObject("Match").AddComponent<Match>();
		match.Build(group.GetStageName(), isAResumedMatch ? gameContinuePersistenceData : null);
		ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
	}

	void Build(string stage, GameContinuePersistenceData resumeData) {
		IsTutorial = stage == StageManager.TutorialStage;
		isAResumedMatch = resumeData != null;
		if(isAResumedMatch) {
			matchStats = new MatchStats(resumeData.matchStatsPersistenceData);
			// The state was saved while an ad paid for a continue, so that continue is spent.
			matchStats.numContinuesLeft--;
		} else {
			matchStats = new MatchStats(stage);
		}

		arena = Arena.Create(StageManager.GetArenaData(stage));
		arena.transform.parent = transform;
		gateFactory = new GateFactory(transform);
		gateFactory.CreateAll(ConfigData.Instance.data.gates);
		bulletFactory = new BulletFactory(transform);
		lootFactory = new LootFactory(transform);
		enemyFactory = new EnemyFactory(transform);
		powerUpFactory = new PowerUpFactory(transform);
		EffectManagers.Create(transform);

		stageManager = new StageManager(stage, !IsTutorial, isAResumedMatch ? resumeData.hordePersistenceData : null);

		if(IsTutorial) {
			UIManager.Instance.InstantiateMultiStepMessage(Translator.TranslatorMultistepKeys.BeforeFirstTutorial, null, StartMatch);
		} else {
			GameStartUI.InstantiateScreen().OnStartButtonClicked += StartMatch;
		}
	}

	/// <summary>
	/// The player is made here, after the start screen, so it is the character chosen there.
	/// </summary>
	void StartMatch() {
		CreatePlayer();
		var ui = UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/MatchUI").GetComponent<MatchUI>();
		ui.AddPlayerDelegates();
		ui.OnRestartClicked += RestartAfterHit;
		ui.OnGameOverClicked += GameOverClicked;
		if(MatchStats.OnChangeScore != null) MatchStats.OnChangeScore(matchStats.score, 0);

		if(!IsTutorial && !isAResumedMatch) {
			if(Quests.HasInstance) Quests.Instance.ResetQuestsThatHaveToBeCompletedOnASingleGame();
			// A power-up won at the shrine is for the next game only.
			if(!string.IsNullOrEmpty(MetaGame.Instance.powerupAtGameStart)) {
				player.powerUpsController.AddPowerUp(MetaGame.Instance.powerupAtGameStart);
				MetaGame.Instance.powerupAtGameStart = null;
			}
		}

		isPlaying = true;
		PushPauseCancelAction();
		if(OnMatchStart != null) OnMatchStart();
		stageManager.hordeManager.StartHordes(isAResumedMatch);
	}

	void CreatePlayer() {
		var go = new GameObject("Player");
		go.tag = "Player";
		go.transform.parent = transform;
		player = go.AddComponent<Player>();
		player.Init(ConfigData.Instance.GetCharacterData(MetaGame.Instance.character));
		player.OnLiveLost += OnPlayerLiveLost;
		player.OnAllLivesLostForThisCharacter += OnAllLivesLost;
	}

	void OnPlayerLiveLost() {
		matchStats.numDeathsOnThisWave++;
		stageManager.hordeManager.Stop();
	}

	/// <summary>
	/// Runs before the HUD's handler, so the continue screen already finds the character resting.
	/// </summary>
	void OnAllLivesLost() {
		if(!IsTutorial) MetaGame.Instance.SetCharacterDefeated(player.data.key);
	}

	void PushPauseCancelAction() {
		if(!IsTutorial && MatchUI.HasInstance) InputManager.Instance.PushCancelAction(MatchUI.Instance.PauseButtonClicked, MatchUI.Instance);
	}

	void RemovePauseCancelAction() {
		if(MatchUI.HasInstance) InputManager.Instance.RemoveCancelAction(MatchUI.Instance.PauseButtonClicked);
	}

	void RestartAfterHit() {
		ClearField();
		player.Restart();
		stageManager.hordeManager.RestartAfterHit();
	}

	/// <summary>
	/// All lives are lost: the tutorial simply goes on; otherwise a continue is offered while
	/// any is left, else the game ends.
	/// </summary>
	void GameOverClicked() {
		if(IsTutorial) {
			ContinueMatch();
		} else if(matchStats.numContinuesLeft > 0) {
			RemovePauseCancelAction();
			var continueUI = GameContinueUI.InstantiateScreen();
			continueUI.OnContinueButtonClicked += () => { matchStats.numContinuesLeft--; ContinueMatch(); PushPauseCancelAction(); };
			continueUI.OnGiveUpButtonClicked += () => EndGame("gaveUp");
		} else {
			EndGame("noContinuesLeft");
		}
	}

	void ContinueMatch() {
		ClearField();
		// The player takes the character chosen on the continue screen.
		player.Continue();
		stageManager.hordeManager.ContinueAfterDefeat();
	}

	/// <summary>
	/// Points become coins, the game counts as completed and quest progress is saved before the
	/// end screens read them.
	/// </summary>
	void EndGame(string reason) {
		isPlaying = false;
		RemovePauseCancelAction();
		if(OnGameOver != null) OnGameOver(reason);
		MetaGame.Instance.cash += matchStats.coins;
		MetaGame.Instance.numGamesCompleted++;
		if(Quests.HasInstance) Quests.Instance.SaveIfChanged();
		ClearAll();
		RemoveMatchUI();
		StartCoroutine(ShowEndScreens());
	}

	IEnumerator ShowEndScreens() {
		int best = MetaGame.Instance.GetMaxRepelledWavesForStage(matchStats.stage);
		if(best > 0 && matchStats.numWave > best) {
			yield return Popup_NewHighestWave.InstantiateScreen(player.data.key).WaitForClick();
		}
		GameEndStatsUI.InstantiateScreen();
		RemoveRemaining();
	}

	/// <summary>
	/// Called by the horde manager when a stage without endless hordes has run them all.
	/// </summary>
	public void OnAllHordesCompleted() {
		if(!isPlaying) return;
		if(!IsTutorial) {
			Debug.LogError("Match: stage '" + matchStats.stage + "' ran out of hordes");
			return;
		}
		isPlaying = false;
		MetaGame.Instance.IsCompletedTutorial = true;
		MetaGame.Instance.IsFirstPlayDone = true;
		UIManager.Instance.InstantiateMultiStepMessage(Translator.TranslatorMultistepKeys.TutorialFirstPlay, null, () => {
			ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () => {
				ClearAll();
				MainMenuUI.InstantiateScreen();
				RemoveRemaining();
				ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
			}, 0.15f);
		});
	}

	void ClearField() {
		enemyFactory.ClearAll();
		bulletFactory.DestroyAll();
		foreach(Loot loot in lootFactory.elements) {
			Destroy(loot.gameObject);
		}
		powerUpFactory.ClearAll();
	}

	/// <summary>
	/// Stops the hordes and empties the field; the match object stays until RemoveRemaining.
	/// </summary>
	public void ClearAll() {
		isPlaying = false;
		StopAllCoroutines();
		if(OnMatchClearAll != null) OnMatchClearAll();
		ClearField();
		gateFactory.ClearAll();
	}

	void RemoveMatchUI() {
		if(!MatchUI.HasInstance) return;
		MatchUI.Instance.RemoveDelegates();
		Destroy(MatchUI.Instance.gameObject);
	}

	/// <summary>
	/// Destroys the HUD and the match with everything under it (arena, player, factories).
	/// </summary>
	public void RemoveRemaining() {
		RemoveMatchUI();
		Destroy(gameObject);
	}
}
