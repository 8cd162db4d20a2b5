/*
 * Drives whole game flows through the engine: each test launches or boots the game with GameRun,
 * runs frames, clicks buttons by name and sends the back key through Input.PressKey. It then
 * checks the singletons, Time.timeScale, PlayerPrefs, the kept state and the logged errors.
 * LoseAllLives and Escape are shared helpers. LoseAllLives hurts the bear frame by frame,
 * restarting after each lost life, until the continue screen opens. Escape queues the key and then
 * runs frames so that the game sees it. Within a test, the order of steps matters: a later check
 * often relies on state that an earlier click or run left behind.
 */
using UnityEngine;
using Xunit;

/// <summary>Pause, continue after defeat, the state kept over an interrupted ad, the back key.</summary>
public class FlowTests
{
	/// <summary>
	/// An empty behaviour used only as the owner passed to PushCancelAction, so a test can destroy
	/// an owner and see its action drop out.
	/// </summary>
	class Owner : MonoBehaviour { }

	/// <summary>Hurts the bear until it has no life left (restarting after each lost one); ends on the continue screen.</summary>
	static GameContinueUI LoseAllLives()
	{
		while (true)
		{
			var player = Match.Instance.player;
			// The hurt sits inside the predicate, so it repeats on every frame RunUntil checks
			// until IsLiveLost turns true; a false result from RunUntil fails the test.
			Assert.True(GameRun.RunUntil(() => { player.Hurt(1, "test", true); return player.IsLiveLost; }, 5));
			// After a lost life, either the restart button shows or the continue screen opens; the
			// loop goes on only when it was the restart button.
			Assert.True(GameRun.RunUntil(() => MatchUI.Instance.restartButton.activeSelf || GameContinueUI.HasInstance, 5));
			if (GameContinueUI.HasInstance) break;
			GameRun.Click(MatchUI.Instance, "restartButtonButton");
		}
		GameRun.Run(0.5f);
		return GameContinueUI.Instance;
	}

	static void Escape()
	{
		// The Input class makes GetKeyDown(Escape) true during the next frame only, so the short
		// run that follows is what delivers the key, and each further press needs its own call.
		Input.PressKey(KeyCode.Escape);
		GameRun.Run(0.2f);
	}

	[Fact]
	public void PauseTogglesSoundAndMusicShowsTheQuestsResumesAndQuitsToTheMenu()
	{
		GameRun.Launch();
		// The menu makes the quests once the time server has answered (real time), as on its next visit.
		GameRun.WaitForServerTime();
		Quests.Instance.CheckGenerateNewQuests();
		// Quests must already exist before the match starts, because the pause screen later has
		// its quest items counted against GetCurrentQuests.
		Assert.False(Quests.Instance.isWaitingForNextQuests);
		var match = GameRun.StartStageMatch();
		GameRun.Run(2);
		// Called with null event data because no pointer events are raised here; the pause comes
		// from the pointer-down handler rather than from a Button onClick.
		MatchUI.Instance.pauseButton.GetComponent<UIButtonDown>().OnPointerDown(null);
		GameRun.Run(0.2f);
		var pause = GamePauseUI.Instance;
		Assert.True(match.pause);
		// With timeScale 0, Time.Advance gives deltaTime = dt * 0 = 0, so every update that runs
		// on scaled time (iTween tweens among them) stops while unscaled time still moves.
		Assert.Equal(0f, Time.timeScale);
		var questSet = pause.questSetContainer.GetComponentInChildren<QuestSetUI>();
		Assert.True(questSet.currentQuests.activeSelf);
		// The container holds one quest item child for each current quest.
		Assert.Equal(Quests.Instance.GetCurrentQuests().Count, questSet.questItemsContainer.transform.childCount);

		// Each button flips its setting and stores it in PlayerPrefs at once; the values are read
		// back with a default of 1, so a key that was never written would fail these checks.
		GameRun.Click(pause, "soundButton");
		GameRun.Click(pause, "musicButton");
		Assert.Equal(0f, AudioManager.Instance.SfxVolume);
		Assert.Equal(0f, PlayerPrefs.GetFloat("sfxVolume", 1));
		Assert.Equal(0f, PlayerPrefs.GetFloat("musicVolume", 1));
		Assert.Equal(Translator.Instance.Translate(Translator.TranslatorKeys.MusicOff), pause.musicButtonText.text);
		// A second press turns the sound back on at volume 1, while music stays off.
		GameRun.Click(pause, "soundButton");
		Assert.Equal(1f, AudioManager.Instance.SfxVolume);

		GameRun.Click(pause, "resumeButton");
		Assert.False(GamePauseUI.HasInstance);
		Assert.False(match.pause);
		Assert.Equal(1f, Time.timeScale);

		// The back key pauses, resumes, and pauses again: the pause and the match hand it to each other.
		Escape();
		Assert.True(GamePauseUI.HasInstance && match.pause);
		Escape();
		Assert.False(GamePauseUI.HasInstance || match.pause);
		// The third Escape leaves the pause screen open so its quit button can be clicked.
		Escape();
		GameRun.Click(GamePauseUI.Instance, "quitButton");
		// Leaving for the menu takes several frames; the last check confirms that the paused
		// timeScale of 0 has not carried over into the menu.
		Assert.True(GameRun.RunUntil(() => MainMenuUI.HasInstance && !Match.HasInstance && !MatchUI.HasInstance, 3));
		Assert.Equal(1f, Time.timeScale);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void DefeatOffersAContinueWithAnotherBearAndTheLastContinueIsPaidByARewardedAd()
	{
		GameRun.Launch();
		// Unlocks a second bear so the continue screen has a rested one to switch to once
		// smallNinja is defeated.
		MetaGame.Instance.SetCharacterSkill("teleportBear", SkillTypes.isUnlocked, 1);
		var match = GameRun.StartStageMatch();
		Assert.Equal("smallNinja", match.player.data.key);
		var screen = LoseAllLives();
		// A bear that has lost all its lives is no longer selectable.
		Assert.False(MetaGame.Instance.IsCharacterSelectable("smallNinja"));

		// The defeated bear cannot continue: the first press picks a rested one, the second continues.
		GameRun.Click(screen, "continueButton");
		Assert.True(GameContinueUI.HasInstance);
		Assert.Equal("teleportBear", MetaGame.Instance.character);
		GameRun.Click(screen, "continueButton");
		Assert.False(GameContinueUI.HasInstance);
		Assert.Equal("teleportBear", match.player.data.key);
		Assert.True(match.player.livesLeft > 0 && match.isPlaying);
		// The first continue leaves 1 continue; the ad-paid continue after the second defeat
		// brings it down to 0.
		Assert.Equal(1, match.matchStats.numContinuesLeft);

		screen = LoseAllLives();
		// With the last continue left, the button offers an ad and names the current bear.
		Assert.Equal(Translator.Instance.Translate(Translator.TranslatorKeys.AdContinueButtonText, MetaGame.Instance.currentCharacterData.name), screen.continueButtonText.text);
		GameRun.Click(screen, "continueButton");
		// While the ad plays, a keep-state of type gameContinue is saved and input callbacks are
		// blocked, with ignoreCallbacks at 1; once the ad ends, both are cleared. The next test
		// relies on that saved state when the ad never finishes.
		Assert.Equal("gameContinue", MetaGame.Instance.GetKeepStateData().type);
		Assert.Equal(1, InputManager.Instance.ignoreCallbacks);
		Assert.True(GameRun.RunUntil(() => !GameContinueUI.HasInstance, 2));
		Assert.Null(MetaGame.Instance.GetKeepStateData());
		Assert.Equal(0, InputManager.Instance.ignoreCallbacks);
		Assert.Equal(0, match.matchStats.numContinuesLeft);
		Assert.True(match.player.livesLeft > 0 && match.isPlaying);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void GivingUpOnTheContinueScreenEndsTheGame()
	{
		GameRun.Launch();
		GameRun.StartStageMatch();
		GameRun.Click(LoseAllLives(), "gameEndButton");
		// Giving up ends the match and counts exactly one completed game.
		Assert.True(GameRun.RunUntil(() => GameEndStatsUI.HasInstance && !Match.HasInstance, 3));
		Assert.Equal(1, MetaGame.Instance.numGamesCompleted);
		GameRun.Run(5);
		GameRun.Click(GameEndStatsUI.Instance, "continueButton");
		// Continue on the stats screen should start a new match; if it does not, the message is
		// reported.
		Assert.True(GameRun.RunUntil(() => Match.HasInstance && !GameEndStatsUI.HasInstance, 3), "play again started no match");
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void AnAdCutShortByTheAppClosingResumesTheMatchAtTheNextLaunch()
	{
		GameRun.Launch();
		var match = GameRun.StartStageMatch();
		match.player.invincible = true;
		// The bear is kept invincible while every enemy is hurt on each frame until wave 2 is
		// reached, so no life is lost on the way; hurting is then allowed again.
		Assert.True(GameRun.RunUntil(() => { match.enemyFactory.HurtAll(99); return match.matchStats.numWave >= 2; }, 60));
		match.player.invincible = false;
		GameRun.Click(LoseAllLives(), "continueButton");
		var screen = LoseAllLives();
		// Stats and horde are serialized just before the ad continue is pressed, so they hold the
		// state that the keep-state captures.
		var stats = LitJson.JsonMapper.ToJson(match.matchStats.GetPersistenceData());
		var horde = LitJson.JsonMapper.ToJson(match.stageManager.hordeManager.GetPersistenceData());
		GameRun.Click(screen, "continueButton");

		// Booting again without the ad ever finishing plays the part of the app closing mid-ad;
		// the launch should restore the match and clear the kept state.
		GameRun.Boot();
		match = Match.Instance;
		Assert.Null(MetaGame.Instance.GetKeepStateData());
		// Restored stats must match the captured ones except for numContinuesLeft, which went from
		// 1 to 0 when the ad continue was spent; for example, "numContinuesLeft":1 in the captured
		// JSON becomes "numContinuesLeft":0.
		Assert.Equal(stats.Replace("\"numContinuesLeft\":1", "\"numContinuesLeft\":0"), LitJson.JsonMapper.ToJson(match.matchStats.GetPersistenceData()));
		Assert.Equal(horde, LitJson.JsonMapper.ToJson(match.stageManager.hordeManager.GetPersistenceData()));
		Assert.True(match.matchStats.score > 0);
		GameRun.Run(1);
		// A restored match waits on the start screen; only after startButton is clicked do enemies
		// appear again.
		GameRun.Click(GameStartUI.Instance, "startButton");
		Assert.True(GameRun.RunUntil(() => match.isPlaying && match.enemyFactory.elements.Count > 0, 10));
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void AKeptStateOfNoRestorableTypeIsDroppedAndTheMenuOpens()
	{
		GameRun.Launch();
		// A keep-state of type "none" has no restore path: boot logs the RestoreState error, drops
		// the state and opens the menu. AssertNoErrors is left out here because that error is
		// expected.
		MetaGame.Instance.SetKeepStateData(new KeepStateData { type = "none" });
		GameRun.Boot();
		Assert.True(MainMenuUI.HasInstance);
		Assert.Null(MetaGame.Instance.GetKeepStateData());
		Assert.Contains(GameRun.Errors, e => e.StartsWith("RestoreState: unknown type: none"));
	}

	[Fact]
	public void EscapeAtTheMainMenuAsksBeforeQuitting()
	{
		GameRun.Launch();
		GameRun.Run(1);
		// The first Escape opens the quit confirmation; a second Escape while it is open must not
		// add another popup.
		Escape();
		var popup = GameRun.Find<ConfirmationPopup>();
		Assert.Equal(Translator.Instance.Translate(Translator.TranslatorKeys.QuitConfirm), popup.messageText.text);
		Escape();
		Assert.Single(UnityEngine.Object.FindObjectsOfType<ConfirmationPopup>());
		// buttonNo closes the popup without quitting, and buttonContinue confirms;
		// Application.Quit in the engine is what sets Engine.QuitRequested.
		GameRun.Click(popup, "buttonNo");
		Assert.Null(GameRun.Find<ConfirmationPopup>());
		Assert.True(MainMenuUI.HasInstance);
		Assert.False(Engine.QuitRequested);
		Escape();
		GameRun.Click(GameRun.Find<ConfirmationPopup>(), "buttonContinue");
		Assert.True(Engine.QuitRequested);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void TheBackKeyRunsOnlyTheTopLiveCancelActionAndNothingWhileInputIsBlocked()
	{
		GameRun.Launch();
		// The menu is destroyed so that only the test's two cancel actions can answer the back
		// key, and a frame is stepped before relying on that.
		UnityEngine.Object.Destroy(MainMenuUI.Instance.gameObject);
		Engine.Step();
		var input = InputManager.Instance;
		int a = 0, b = 0;
		var ownerA = new GameObject("A").AddComponent<Owner>();
		var ownerB = new GameObject("B").AddComponent<Owner>();
		// Cancel actions stack: only the last one pushed, B's, runs on Escape, so (a, b) goes from
		// (0, 0) to (0, 1).
		input.PushCancelAction(() => a++, ownerA);
		input.PushCancelAction(() => b++, ownerB);
		Escape();
		Assert.Equal((0, 1), (a, b));
		// Once B's owner is destroyed, its action drops out and the next Escape reaches A, giving
		// (1, 1).
		UnityEngine.Object.Destroy(ownerB.gameObject);
		Engine.Step();
		Escape();
		Assert.Equal((1, 1), (a, b));
		// While ignoreCallbacks is above 0, the back key runs nothing; back at 0, A runs again and
		// gives (2, 1), which shows that running an action does not remove it.
		input.ignoreCallbacks++;
		Escape();
		Assert.Equal((1, 1), (a, b));
		input.ignoreCallbacks--;
		Escape();
		Assert.Equal((2, 1), (a, b));
	}
}
