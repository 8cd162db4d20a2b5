/*
 * Plays whole matches and their single parts through GameRun's frame-by-frame engine. A swipe bot
 * moves the bear by dragging through what it can reach, and QuietMatch gives an arena whose hordes
 * are stopped, for checks that must count only what they spawn themselves. The facts cover the
 * tutorial flow, menus through to the end screen and home, stages unlocked by quests, score and
 * coin math, position limits, gate timing and movement steps. Each fact that runs the game starts
 * with GameRun.Launch, which clears statics and the logged errors, so AssertNoErrors sees only
 * that fact's run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchTests
{
	/// <summary>
	/// Read again on each use, so after a restart or a new launch it gives the current match.
	/// </summary>
	static Match M { get { return SingletonBehaviour<Match>.Instance; } }

	/// <summary>
	/// Swipe bot: press at the idle bear, drag through the (at most two) nearest enemies it can
	/// strike, loot or power-ups inside the brush limits, then back to the arena's start, release.
	/// </summary>
	static void Swipe()
	{
		Player p = M.player;
		// A drag is not started while the bear dashes or has lost a life; the caller's next round
		// tries again.
		if (p.IsDashing || p.IsLiveLost) return;
		PositionMinMax lim = M.arena.data.pathBrushLimits;
		Vector3 at = p.transform.position;
		// Keeps only points inside the brush limits, nearest to the bear first, at most two.
		// Example: an enemy 1 unit away, loot 2 away and a power-up 3 away give a path to the
		// enemy, then the loot.
		var targets = M.enemyFactory.elements.Where(e => e.CanBeHurt).Select(e => e.transform.position)
			.Concat(M.lootFactory.elements.Select(l => l.transform.position))
			.Concat(M.powerUpFactory.elements.Select(u => u.transform.position))
			.Where(v => lim.IsPointInsideBoundaries(v)).OrderBy(v => Vector3.Distance(v, at)).Take(2).ToList();
		// With nothing to reach there is no press, so an idle bear stays put.
		if (targets.Count == 0) return;
		// Added after Take(2), so the way back is always the last leg and never one of the two
		// targets.
		targets.Add(M.arena.data.playerInitPos);
		Camera cam = Camera.main;
		Vector3 from = cam.WorldToScreenPoint(at);
		// The press is held one frame at the bear before any move.
		Input.SetMouse(from, true); Engine.Step();
		foreach (Vector3 to in targets.Select(v => cam.WorldToScreenPoint(v)))
		{
			// Five frames per leg, at 1/5 up to 5/5 of the way, so each leg ends exactly on its
			// target; the next leg then starts from there.
			for (int i = 1; i <= 5; i++) { Input.SetMouse(Vector3.Lerp(from, to, i / 5f), true); Engine.Step(); }
			from = to;
		}
		// Released at the arena start, the end of the last leg.
		Input.SetMouse(from, false); Engine.Step();
	}

	/// <summary>A match on the stage, past its start screen, with the hordes stopped and the field empty.</summary>
	static void QuietMatch(string stage)
	{
		GameRun.Launch();
		// Opens the stage group directly instead of going through the menus.
		Match.InstantiateNewMatch(StageManager.GetStageGroupByName(stage));
		Assert.True(GameRun.RunUntil(() => GameStartUI.HasInstance, 5));
		GameRun.Click(GameStartUI.Instance, "startButton");
		// Done after the start tap, so tests see only the enemies they spawn, and an invincible
		// bear cannot lose a life meanwhile.
		M.stageManager.hordeManager.Stop();
		M.enemyFactory.ClearAll();
		M.player.invincible = true;
		Engine.Step();
	}

	static void Near(Vector2 expected, Vector2 actual)
	{
		// Frame steps can stop a little short of or past an exact point, so up to 0.15 units off
		// still passes.
		Assert.True(Vector2.Distance(expected, actual) < 0.15f, "expected " + expected + ", was " + actual);
	}

	[Fact]
	public void TutorialFromTheFirstLaunchShowsItsHintsAndEndsInTheMainMenu()
	{
		// The tutorial flags stay unset, so the only boot goes straight into the tutorial.
		GameRun.Launch(tutorialDone: false);
		UnityEngine.Random.InitState(1);
		Type[] hintTypes = { typeof(TutorialSwipeToAttackUI), typeof(TutorialSwordNotBodyUI), typeof(TutorialCollectLootUI), typeof(TutorialTapToDodgeUI),
			typeof(TutorialAttackInvadersUI), typeof(TutorialSummoningCirclesUI), typeof(TutorialWellDoneUI) };
		var hints = new HashSet<Type>();
		// Half-second rounds for up to 300 game seconds, ending early once the main menu is up.
		for (float t = 0; t < 300 && !MainMenuUI.HasInstance; t += 0.5f)
		{
			foreach (DefaultPopup popup in UnityEngine.Object.FindObjectsOfType<DefaultPopup>())
				if (popup.buttonContinue.gameObject.activeSelf) GameRun.Click(popup, "buttonContinue");
			// The set ignores repeats, so its count reaches seven only if every hint type showed
			// at least once.
			hints.UnionWith(hintTypes.Where(h => UnityEngine.Object.FindObjectOfType(h) != null));
			if (SingletonBehaviour<Match>.HasInstance && M.isPlaying) Swipe();
			GameRun.Run(0.5f);
		}
		Assert.True(MainMenuUI.HasInstance, "the tutorial did not end");
		Assert.Equal(hintTypes.Length, hints.Count);
		Assert.True(MetaGame.Instance.IsCompletedTutorial);
		Assert.False(SingletonBehaviour<Match>.HasInstance);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void TutorialHitsCostNoLifeAndTwoOnAnEarlyWaveBringTheDontTouchEnemiesHelp()
	{
		GameRun.Launch(tutorialDone: false);
		for (int hit = 0; hit < 2; hit++)
		{
			// Popups are closed inside the wait, so a hint shown at the start of a round cannot
			// stall it.
			Assert.True(GameRun.RunUntil(() => {
				foreach (DefaultPopup popup in UnityEngine.Object.FindObjectsOfType<DefaultPopup>())
					if (popup.buttonContinue.gameObject.activeSelf) GameRun.Click(popup, "buttonContinue");
				return M.isPlaying && !M.player.IsLiveLost;
			}, 10));
			int lives = M.player.livesLeft;
			// Hurt is called every frame until a life is lost, so a hit that is not taken is tried
			// again.
			Assert.True(GameRun.RunUntil(() => { M.player.Hurt(1, "test", true); return M.player.IsLiveLost; }, 5));
			Assert.True(GameRun.RunUntil(() => MatchUI.Instance.restartButton.activeSelf, 5));
			// Lives are unchanged, so a tutorial hit costs no life.
			Assert.Equal(lives, M.player.livesLeft);
			GameRun.Click(MatchUI.Instance, "restartButtonButton");
		}
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<TutorialDontTouchEnemies>());
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void MatchFromTheMainMenuRunsThroughWavesToTheEndScreenAndHome()
	{
		GameRun.Launch();
		UnityEngine.Random.InitState(2);
		// A best of 1 lets three waves set a new record, which is what brings up
		// Popup_NewHighestWave later.
		MetaGame.Instance.SetMaxRepelledWavesForStage("dojo", 1);
		int cashBefore = MetaGame.Instance.cash;
		GameRun.Click(MainMenuUI.Instance, "playButton");
		Assert.True(GameRun.RunUntil(() => StagesUI.HasInstance, 5));
		GameRun.Run(0.5f);
		StageItemUI[] cards = UnityEngine.Object.FindObjectsOfType<StageItemUI>();
		// The forest card is locked, so continue must leave the stages screen up and start no
		// match.
		GameRun.Click(cards.Single(c => c.stageName == "forest"), "fullAreaButton");
		GameRun.Run(1);
		GameRun.Click(StagesUI.Instance, "continueButton");
		GameRun.Run(1);
		Assert.True(StagesUI.HasInstance, "a locked stage started");
		Assert.False(SingletonBehaviour<Match>.HasInstance);
		GameRun.Click(cards.Single(c => c.stageName == "dojo"), "fullAreaButton");
		GameRun.Run(1);
		Assert.Equal("locked", GameRun.Field<string>(cards.Single(c => c.stageName == "forest").animator, "state"));
		Assert.Equal("selected", GameRun.Field<string>(cards.Single(c => c.stageName == "dojo").animator, "state"));
		GameRun.Click(StagesUI.Instance, "continueButton");
		Assert.True(GameRun.RunUntil(() => GameStartUI.HasInstance, 5));
		Assert.NotNull(GameRun.Find<CharacterSelectUI>());
		GameRun.Click(GameStartUI.Instance, "startButton");

		// Kept so the figures can still be read after the match has ended.
		MatchStats stats = M.matchStats;
		int loot = 0, lootStages = 0;
		bool powerUp = false;
		Loot.OnLootCollected += d => loot++;
		M.stageManager.hordeManager.OnLootStageStart += s => lootStages++;
		for (float t = 0; t < 150 && stats.numWave < 3; t += 0.3f)
		{
			Swipe();
			GameRun.Run(0.3f);
			// ORed in each round, so a power-up seen once keeps the flag set.
			powerUp |= M.player.powerUpsController.HasAnyActive();
		}
		Assert.Equal(3, stats.numWave);
		Assert.True(stats.longestCombo >= 2 && loot > 0 && lootStages > 0 && powerUp, "combo " + stats.longestCombo + " loot " + loot + " bonus " + lootStages + " power-up " + powerUp);

		// The bot stops; the bear is beaten and gives up on the continue screen.
		Assert.True(GameRun.RunUntil(() => GameContinueUI.HasInstance, 90));
		GameRun.Click(GameContinueUI.Instance, "gameEndButton");
		Assert.True(GameRun.RunUntil(() => GameRun.Find<Popup_NewHighestWave>() != null, 5));
		// The popup gets time to come in; Click asserts that its button is active and
		// interactable.
		GameRun.Run(1.2f);
		GameRun.Click(GameRun.Find<Popup_NewHighestWave>(), "fullscreenButton");
		Assert.True(GameRun.RunUntil(() => GameEndStatsUI.HasInstance, 5));
		GameEndStatsUI end = GameEndStatsUI.Instance;
		// Expected cash is the cash before, plus the match's coins, plus the donation cost when
		// the shrine tutorial is pending. Example: 500 + 120 + a cost of 100 gives 720.
		int bonus = MetaGame.Instance.IsShowShrineTutorial ? MetaGame.Instance.shrineDonationCost : 0;
		GameRun.Run(6);
		Assert.True(stats.coins > 0);
		Assert.Equal(cashBefore + stats.coins + bonus, MetaGame.Instance.cash);
		Assert.Equal(MetaGame.Instance.cash.ToString(), end.totalCoinsText.text);
		Assert.True(end.phase2Root.activeInHierarchy && !end.phase1Root.activeSelf, "phase 2 is not showing");
		// The stored best goes from 1 to 3.
		Assert.Equal(3, MetaGame.Instance.GetMaxRepelledWavesForStage("dojo"));
		Assert.Contains("3", end.highestWaveText.text);
		Assert.Equal(1, MetaGame.Instance.numGamesCompleted);
		GameRun.Click(end, "homeButton");
		Assert.True(GameRun.RunUntil(() => MainMenuUI.HasInstance, 5));
		Assert.False(SingletonBehaviour<Match>.HasInstance);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void StagesUnlockOnceEnoughQuestSetsAreDone()
	{
		GameRun.Launch();
		// Waits for the time server's reply before any quest is touched.
		GameRun.WaitForServerTime();
		Quests quests = Quests.Instance;
		quests.CheckGenerateNewQuests();
		Assert.True(StageManager.IsStageAvailableAndUnlocked("dojo"));
		Assert.False(StageManager.IsStageAvailableAndUnlocked("forest"));	// first set under way
		// Marking every current quest done opens forest without new quests being made.
		foreach (QuestBase q in quests.currentQuests) q.data.completed = true;
		Assert.True(StageManager.IsStageAvailableAndUnlocked("forest"));	// its quests all done
		quests.ClearCurrentQuestsAndWaitBeforeGeneratingNewOnes();
		Assert.True(StageManager.IsStageAvailableAndUnlocked("forest"));	// cleared, waiting for the next
		quests.GenerateNewQuests();
		Assert.True(StageManager.IsStageAvailableAndUnlocked("forest"));	// second set under way
		// Turning off availability in the config locks the stage, whatever the quests say.
		ConfigData.Instance.data.stages["forest"].isAvailable = false;
		Assert.False(StageManager.IsStageAvailableAndUnlocked("forest"));
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void MatchStatsScoreWithTheMultiplierCountCombosAndGiveCoinsForPoints()
	{
		GameRun.Launch();
		var stats = new MatchStats("dojo");
		int added = 0;
		MatchStats.OnChangeScore += (score, points) => added = points;
		// 125 adds 125 at the default multiplier; at multiplier 3 the next 125 adds 375, so the
		// score is 500 and the coins are 500 / 10 = 50. The 9 treasure points become 27, for 527.
		stats.AddScore(125, ScoreType.Enemy);
		stats.scoreMultiplier = 3;
		stats.AddScore(125, ScoreType.Combo);
		Assert.Equal(500, stats.score);
		Assert.Equal(375, added);
		Assert.Equal(50, stats.coins);
		stats.AddScore(9, ScoreType.Treasure);
		Assert.Equal(52, stats.coins);	// 527 points, rounded down

		// Three increases give 3; a reset starts over at 1, while the longest combo keeps 3.
		stats.IncreaseCombo(); stats.IncreaseCombo();
		Assert.Equal(3, stats.IncreaseCombo());
		stats.ResetCombo();
		Assert.Equal(1, stats.IncreaseCombo());
		Assert.Equal(3, stats.longestCombo);
	}

	[Fact]
	public void PositionLimitsClampEachAxisAndHoldTheirEdges()
	{
		var lim = new PositionMinMax { min = new Vector2(-4, -7), max = new Vector2(4, 7) };
		// Each axis is clamped on its own: x 9 becomes 4 and y -8 becomes -7.
		Assert.Equal(new Vector2(4, -7), lim.KeepWithinLimits(new Vector2(9, -8)));
		Assert.Equal(new Vector2(-1, 2), lim.KeepWithinLimits(new Vector2(-1, 2)));
		// Points on the edges count as inside; 7.1 is just past the max y of 7.
		Assert.True(lim.IsPointInsideBoundaries(new Vector2(4, -7)));
		Assert.False(lim.IsPointInsideBoundaries(new Vector2(0, 7.1f)));
	}

	[Fact]
	public void GateReleasesItsEnemiesAtTheirIntervalsAndWaitsOnWaitSteps()
	{
		QuietMatch("dojo");
		// Two goblins 1 s apart, a 2 s wait step, then one runner; their release times round to 0,
		// 1 and 4.
		var gate = new HordeGate { enemies = new[] {
			new HordeGateEnemies { type = "goblin", amount = 2, secondsBetweenEnemies = 1 },
			new HordeGateEnemies { type = HordeGate.WaitCommand, amount = 1, secondsBetweenEnemies = 2 },
			new HordeGateEnemies { type = "runner", amount = 1, secondsBetweenEnemies = 1 } } };
		float start = Time.time;
		var released = new List<float>();
		gate.Init("north");
		for (int count = 0; Time.time - start < 6; Engine.Step())
		{
			// Each new factory element gets the current time, so two released in the same frame
			// get the same time.
			for (; count < M.enemyFactory.elements.Count; count++) released.Add(Time.time - start);
			// The gate is still active after its last release at 4 s and is done by 6 s.
			if (Time.time - start > 4.5f && Time.time - start < 4.9f) Assert.True(gate.IsActive);
		}
		Assert.Equal(new[] { 0, 1, 4 }, released.Select(s => (int)Math.Round(s)));
		Assert.Equal("Enemy runner", M.enemyFactory.elements.Last().name);
		Assert.False(gate.IsActive);
	}

	[Fact]
	public void MovementRunsItsStepsForTheirSecondsThenCallsBackOrLoops()
	{
		QuietMatch("dojo");
		// One second east at speed 2 gives (2,0); half a second north gives (2,1). After 2 s the
		// looped mover has done its 1.5 s round plus 0.5 s of the first step again: (3,1).
		MovementData[] steps = {
			new MovementData { type = "fixedDirection", angle = 0, speed = 2, seconds = 1 },
			new MovementData { type = "fixedDirection", angle = 90, speed = 2, seconds = 0.5f } };
		var once = new GameObject("Once").AddComponent<Movement>();
		var looped = new GameObject("Looped").AddComponent<Movement>();
		int calls = 0;
		once.Move(steps, 0, false, () => calls++);
		looped.Move(steps, 0, true, () => calls++);
		GameRun.Run(1);
		Near(new Vector2(2, 0), once.transform.position);
		GameRun.Run(1);
		Near(new Vector2(2, 1), once.transform.position);
		Assert.False(once.IsMoving);
		// A single call after two seconds, even though the looped mover has passed the end of its
		// round at 1.5 s.
		Assert.Equal(1, calls);
		Assert.True(looped.IsMoving);
		Near(new Vector2(3, 1), looped.transform.position);	// second round, first step again
		GameRun.AssertNoErrors();
	}
}
