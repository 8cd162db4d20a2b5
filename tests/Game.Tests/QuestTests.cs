/*
 * Tests the quest system end to end with xUnit: giving sets, counting progress in matches,
 * collecting rewards, renewing after the reset time, swapping a quest, random choice and the clock
 * check. Types lists the current quest types in order, and Items lists the quest menu rows.
 * SetServerTime switches the connection monitor off so it cannot overwrite the value, then sets
 * LastServerTime by reflection. Config builds a minimal quest that needs an amount of 1 and pays
 * 10 coins, so tests can replace the random pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class QuestTests
{
	static Quests Q { get { return Quests.Instance; } }
	static string[] Types() { return Q.currentQuests.Select(q => q.data.config.questType).ToArray(); }
	static QuestItemUI[] Items() { return QuestMenuUI.Instance.itemsContainer.GetComponentsInChildren<QuestItemUI>(); }
	static string T(Translator.TranslatorKeys key) { return Translator.Instance.Translate(key); }

	/// <summary>Stops the connection monitor and sets the server time it reports.</summary>
	static void SetServerTime(DateTime time)
	{
		var monitor = SingletonBehaviour<InternetConnectionMonitor>.Instance;
		// The monitor is disabled first; otherwise it could replace the forced time with a real
		// one.
		monitor.enabled = false;
		typeof(InternetConnectionMonitor).GetProperty("LastServerTime").SetValue(monitor, time);
	}

	static QuestConfig Config(string type, int spawnChance, QuestConditionals conditionals = null)
	{
		return new QuestConfig { questType = type, spawnChance = spawnChance, conditionals = conditionals,
			parameters = new Dictionary<string, string> { { "amount", "1" } }, rewards = new[] { new PossibleRewards { coins = new[] { 10 } } } };
	}

	[Fact]
	public void QuestSetsAreGivenCountedInMatchesCollectedAndRenewedAfterTheResetTime()
	{
		GameRun.Launch();
		GameRun.WaitForServerTime();
		GameRun.Click(MainMenuUI.Instance, "questsButton");
		// The first set is fixed, in this order, and its rewards total 350 coins.
		Assert.Equal(new[] { "KillEnemies", "CollectLoot", "CompleteGames" }, Types());
		Assert.Equal(3, Items().Length);
		Assert.Equal("x350", QuestMenuUI.Instance.coinsAmount.text);
		GameRun.Click(QuestMenuUI.Instance, "homeButton");
		Assert.True(GameRun.RunUntil(() => !QuestMenuUI.HasInstance, 2));

		var completed = new List<QuestBase>();
		Quests.OnQuestCompleted += completed.Add;
		var match = GameRun.StartStageMatch();
		QuestBase kills = Q.currentQuests[0];
		// Each round waits for enemies, hurts them all with 999 and steps, for up to 30 rounds
		// until the kill quest completes. It must finish at exactly 10 kills and fire the event
		// once.
		for (int i = 0; i < 30 && !kills.data.completed; i++)
		{
			Assert.True(GameRun.RunUntil(() => match.enemyFactory.elements.Count > 0, 20));
			match.enemyFactory.HurtAll(999);
			Engine.Step();
		}
		Assert.Equal(10, kills.data.currentAmount);
		Assert.Equal(new[] { kills }, completed);
		Assert.NotNull(GameRun.Find<QuestPopupUI>());
		// The other quests are completed directly so the whole set is finished.
		foreach (QuestBase q in Q.currentQuests.Skip(1)) Q.QuestCompleted(q);

		// Back in the main menu the finished set opens the quest menu, whose boxes pay out.
		Input.PressKey(KeyCode.Escape);
		GameRun.Run(0.2f);
		GameRun.Click(GamePauseUI.Instance, "quitButton");
		Assert.True(GameRun.RunUntil(() => QuestMenuUI.HasInstance, 5));
		int cash = MetaGame.Instance.cash;
		// Tokens are summed over every character, so a single token reward shows as +1 whichever
		// character gets it.
		Func<int> tokens = () => ConfigData.Instance.data.characters.Keys.Sum(c => MetaGame.Instance.GetCharacterSkill(c, SkillTypes.numTokens));
		int tokensBefore = tokens();
		GameRun.Click(QuestMenuUI.Instance, "collectRewardsButton");
		Assert.Equal(cash + 350, MetaGame.Instance.cash);
		Assert.Equal(tokensBefore + 1, tokens());
		var boxes = QuestRewardUI.Instance.itemsContainer.GetComponentsInChildren<QuestRewardItemUI>();
		Assert.Equal(2, boxes.Length);
		foreach (var box in boxes) GameRun.Click(box, "openButton");
		GameRun.Click(QuestRewardUI.Instance, "closeButton");
		Assert.True(GameRun.RunUntil(() => !QuestMenuUI.HasInstance && !QuestRewardUI.HasInstance, 3));
		// Once the boxes are opened and closed, the set waits until midnight tomorrow.
		Assert.True(Q.isWaitingForNextQuests);
		Assert.Equal(DateTime.Today.AddDays(1), Q.metagameData.currentQuestsResetTime);

		// A later launch counts down to the reset time, then gives the second set.
		GameRun.Boot();
		GameRun.Click(MainMenuUI.Instance, "questsButton");
		Assert.True(QuestMenuUI.Instance.noQuests.activeSelf);
		Assert.Equal(T(Translator.TranslatorKeys.NewQuestsTomorrow), QuestMenuUI.Instance.noQuestsText.text);
		// The countdown is shown as hours:minutes:seconds.
		Assert.Matches(@"^\d+:\d\d:\d\d$", QuestMenuUI.Instance.noQuestsCountdown.text);
		GameRun.Click(QuestMenuUI.Instance, "homeButton");
		Assert.True(GameRun.RunUntil(() => !QuestMenuUI.HasInstance, 2));
		// Moving the reset time into the past lets the next server-time check give the second set,
		// which is number 2.
		Q.metagameData.currentQuestsResetTime = DateTime.Now.AddSeconds(-1);
		GameRun.WaitForServerTime();
		GameRun.Click(MainMenuUI.Instance, "questsButton");
		Assert.Equal(new[] { "ReachWave", "GetOneComboOfSize", "UsePaidShrine" }, Types());
		Assert.Equal(2, Q.metagameData.numQuest);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void AQuestIsReplacedAfterARewardedAdAndTheSwapRestsTillTomorrow()
	{
		GameRun.Launch();
		GameRun.WaitForServerTime();
		// Setting numQuest past the initial sets makes the next set a random one, where swapping
		// is offered on every row.
		Q.metagameData.numQuest = ConfigData.Instance.data.initialQuests.Length;
		Q.GenerateNewQuests();
		GameRun.Click(MainMenuUI.Instance, "questsButton");
		Assert.All(Items(), item => Assert.True(item.swapButton.gameObject.activeSelf));
		var before = Q.currentQuests.ToArray();
		GameRun.Click(Items()[1], "swapButton");
		GameRun.Click(QuestReplaceDialogUI.Instance, "replaceQuestButtonYes");
		// Confirming yes swaps row 1 for a quest whose config is not in the old set. Swapping then
		// rests until midnight tomorrow, every swap button is hidden, and no keep-state data is
		// left behind.
		Assert.True(GameRun.RunUntil(() => Q.currentQuests[1] != before[1], 2));
		Assert.DoesNotContain(Q.currentQuests[1].data.config, before.Select(q => q.data.config));
		Assert.Equal(DateTime.Today.AddDays(1), Q.metagameData.resetTimeForUsingQuestReplacementAgain);
		Engine.Step();
		Assert.Equal(3, Items().Length);
		Assert.All(Items(), item => Assert.False(item.swapButton.gameObject.activeSelf));
		Assert.Null(MetaGame.Instance.GetKeepStateData());
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void RandomSetsFollowSpawnChanceAndConditionsAndLeaveOutTheLatestQuests()
	{
		GameRun.Launch();
		// KillEnemies has a spawn chance of 0 and CollectLoot needs more than 4 repelled waves, so
		// neither can be picked on a fresh save. CompleteGames weighs 1 against 100000, so the
		// three heavy quests win the first set.
		ConfigData.Instance.data.randomQuests = new[] {
			Config("KillEnemies", 0),
			Config("CollectLoot", 100000, new QuestConditionals { maxRepelledWavesBiggerThan = 4 }),
			Config("CompleteGames", 1, new QuestConditionals()),
			Config("Score", 100000), Config("EarnPoints", 100000), Config("ReachWave", 100000) };
		Q.metagameData.numQuest = ConfigData.Instance.data.initialQuests.Length;
		Q.GenerateNewQuests();
		var heavy = new[] { "EarnPoints", "ReachWave", "Score" };
		Assert.Equal(heavy, Types().OrderBy(t => t));
		// When every quest was used lately, the whole pool is open again.
		Q.metagameData.randomQuestsToIgnore.Add(2);
		Q.GenerateNewQuests();
		Assert.Equal(heavy, Types().OrderBy(t => t));
		// The latest three are left out: only the light one with unset conditions is left.
		Q.GenerateNewQuests();
		Assert.Equal(new[] { "CompleteGames" }, Types());
		GameRun.Boot();
		Assert.Equal(new[] { "CompleteGames" }, Types());
		// The set and the ignore list both survive a reboot.
		Assert.Equal(new List<int> { 2 }, Q.metagameData.randomQuestsToIgnore);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void TheResetTimeWaitsForAClockWithin26HoursOfTheServerThenMovesADayAtATime()
	{
		GameRun.Launch();
		GameRun.WaitForServerTime();
		Q.CheckGenerateNewQuests();
		QuestBase first = Q.currentQuests[0];
		// The local clock is accepted within 26 hours of the server: 25 hours off passes, while 27
		// hours off in either direction fails.
		SetServerTime(DateTime.Now.AddHours(-25));
		Assert.True(Q.IsConnectedAndLocalTimeMakesSense());
		SetServerTime(DateTime.Now.AddHours(-27));
		Assert.False(Q.IsConnectedAndLocalTimeMakesSense());
		SetServerTime(DateTime.Now.AddHours(27));
		Assert.False(Q.IsConnectedAndLocalTimeMakesSense());

		string checkClock = T(Translator.TranslatorKeys.CheckDeviceTimeToGenerateQuestsResetTime);
		// With a clock that is off, a swap is refused with a popup and the quest stays the same
		// object.
		Q.ReplaceQuestWithRandomQuest(0, "test");
		Assert.Same(first, Q.currentQuests[0]);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<DefaultPopup>(), p => p.messageText.text == checkClock);
		// Clearing then only sets a flag to compute the reset time later, and the menu asks the
		// player to check the device time.
		Q.ClearCurrentQuestsAndWaitBeforeGeneratingNewOnes();
		Assert.True(Q.metagameData.hasToGenerateQuestsResetTime);
		GameRun.Click(MainMenuUI.Instance, "questsButton");
		Assert.Equal(checkClock, QuestMenuUI.Instance.noQuestsText.text);

		// Once the clock agrees again, the reset time becomes midnight tomorrow. Each further
		// clear moves it on by exactly one day.
		SetServerTime(DateTime.Now);
		Q.CheckGenerateNewQuests();
		Assert.False(Q.metagameData.hasToGenerateQuestsResetTime);
		Assert.Equal(DateTime.Today.AddDays(1), Q.metagameData.currentQuestsResetTime);
		Assert.True(Q.isWaitingForNextQuests);
		Q.ClearCurrentQuestsAndWaitBeforeGeneratingNewOnes();
		Assert.Equal(DateTime.Today.AddDays(2), Q.metagameData.currentQuestsResetTime);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void TokensThatCannotBeEarnedArePaidAs50CoinsEach()
	{
		GameRun.Launch();
		var meta = MetaGame.Instance;
		// With every character unlocked and every item at 99 tokens, no token can be earned, so
		// each one is paid as 50 coins: 100 + 3 * 50 = 250.
		foreach (string c in ConfigData.Instance.data.characters.Keys) meta.SetCharacterSkill(c, SkillTypes.isUnlocked, 1);
		foreach (string item in ConfigData.Instance.data.customization.Keys) meta.SetItemTokens(item, 99);
		int cash = meta.cash;
		QuestRealRewards real = Q.ComputeAndGiveRealRewards(new QuestRewards { coins = 100, characterTokens = 2, itemTokens = 1 });
		Assert.Equal(250, real.coins);
		Assert.Empty(real.characterTokens);
		Assert.Empty(real.itemTokens);
		Assert.Equal(cash + 250, meta.cash);
	}
}
