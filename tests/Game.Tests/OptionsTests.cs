/*
 * Drives the game through GameRun and Engine with xUnit: each test launches it, clicks named
 * buttons, steps frames and often calls Boot again on the same PlayerPrefs to check what a later
 * launch keeps. The helpers open the options screen, tap points given in GUI coordinates, open the
 * cheat menu, and stage the enjoying-the-game prompt in place of the main menu. The tests cover
 * the option toggles, sign-in, language choice, the translator, character config, the newsletter
 * form, social achievements, quest notifications, the rating prompt, the cheat menu and the
 * exception overlay. Process-wide values such as the device language, an environment variable and
 * a resource file are put back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UTNotifications;
using Xunit;
using T = Translator.TranslatorKeys;

public class OptionsTests
{
	/// <summary>
	/// Expected texts go through the translator, so the assertions hold in whatever language is
	/// active.
	/// </summary>
	static string Tr(T key, params string[] p) { return Translator.Instance.Translate(key, p); }

	static OptionsUI OpenOptions()
	{
		// Waits until the options screen exists and the main menu is gone, then runs a little
		// longer so the screen has settled before the caller reads its fields.
		GameRun.Click(MainMenuUI.Instance, "optionsButton");
		Assert.True(GameRun.RunUntil(() => OptionsUI.HasInstance && !MainMenuUI.HasInstance, 5));
		GameRun.Run(1);
		return OptionsUI.Instance;
	}

	static void Tap(float x, float guiY)
	{
		// GUI coordinates count y from the top and input coordinates count it from the bottom, so
		// the point is flipped. With a screen height of 1000, guiY 950 becomes input y 50.
		var p = new Vector3(x, Screen.height - guiY, 0);
		// Press and release fall on separate steps, so the press and the release are each seen in
		// their own frame.
		Input.SetMouse(p, true);
		Engine.Step();
		Input.SetMouse(p, false);
		Engine.Step();
	}

	/// <summary>Opens the cheat menu with its corner button, then taps the button at row (and column) as CheatMenu.OnGUI lays them out.</summary>
	static void Cheat(int row, int column = 0)
	{
		// The font is 4% of the screen height and a row is two fonts high. At height 1000 that
		// gives font 40 and row 80, and the corner tap lands at guiY 960. The button tap is at x =
		// 90 plus half the width per column, and at guiY = 40 + 20 + row * 96 + 10, which is 70 +
		// 96 * row; row 6 gives 646.
		int font = (int)(Screen.height * 0.04f), height = font * 2;
		Tap(10, Screen.height - height * 0.5f);
		Tap(font * 2 + column * Screen.width / 2 + 10, Screen.height - height * 12 + font * 0.5f + row * height * 1.2f + 10);
	}

	/// <summary>What a match end does when the prompt is due: the prompt in place of the menu.</summary>
	static MultipleChoiceUI Prompt()
	{
		// Destroy takes effect at the end of the frame, so a step is run before the prompt is made
		// and the menu is truly gone.
		UnityEngine.Object.Destroy(MainMenuUI.Instance.gameObject);
		Engine.Step();
		EnjoyingGameUI.InstantiateScreen();
		return MultipleChoiceUI.Instance;
	}

	static List<string> SocialAchievements()
	{
		var ids = new List<string>();
		// The list is returned right after the call, so it only holds ids if the callback has
		// already run by then. Only completed achievements are kept.
		Social.LoadAchievements(a => ids.AddRange(a.Where(x => x.completed).Select(x => x.id)));
		return ids;
	}

	[Fact]
	public void OptionsTogglesSoundMusicNotificationsSignInAndReplaysTheTutorial()
	{
		// Notifications are enabled before launch so the options screen opens showing them as on.
		Manager.Instance.SetNotificationsEnabled(true);
		GameRun.Launch();
		var options = OpenOptions();
		Assert.Equal(Tr(T.SoundOn), options.soundButtonText.text);
		Assert.Equal(Tr(T.NotificationsOn), options.notificationsButtonText.text);
		Assert.Equal(Tr(T.SignedIn), options.gpgsButtonText.text);

		GameRun.Click(options, "soundButton");
		GameRun.Click(options, "musicButton");
		GameRun.Click(options, "notificationsButton");
		Assert.Equal(Tr(T.SoundOff), options.soundButtonText.text);
		Assert.Equal(Tr(T.MusicOff), options.musicButtonText.text);
		Assert.Equal(Tr(T.NotificationsOff), options.notificationsButtonText.text);
		// The default is 1, so reading 0 shows that the sound toggle really wrote the volume.
		Assert.Equal(0, PlayerPrefs.GetFloat("sfxVolume", 1));
		Assert.Equal("no", PlayerPrefs.GetString("NotificationsAllowed"));
		Assert.False(Manager.Instance.NotificationsEnabled());
		GameRun.Click(options, "notificationsButton");
		Assert.Equal(Tr(T.NotificationsOn), options.notificationsButtonText.text);
		Assert.Equal("yes", PlayerPrefs.GetString("NotificationsAllowed"));

		// Signing out also makes the leaderboards button non-interactable; signing in again is
		// checked through the button text.
		GameRun.Click(options, "gpgsButton");
		Assert.Equal(Tr(T.SignedOut), options.gpgsButtonText.text);
		Assert.False(Social.localUser.authenticated);
		Assert.False(options.leaderboardsButton.interactable);
		GameRun.Click(options, "gpgsButton");
		Assert.Equal(Tr(T.SignedIn), options.gpgsButtonText.text);
		GameRun.Click(options, "leaderboardsButton");
		GameRun.Click(options, "achievementsButton");
		// The show calls are checked through their entries in GameRun.Logs.
		Assert.Contains("Social.ShowLeaderboardUI", GameRun.Logs);
		Assert.Contains("Social.ShowAchievementsUI", GameRun.Logs);

		// The tutorial button leaves the options screen and starts a match that is flagged as a
		// tutorial.
		GameRun.Click(options, "tutorialButton");
		Assert.True(GameRun.RunUntil(() => SingletonBehaviour<Match>.HasInstance, 5));
		Assert.True(SingletonBehaviour<Match>.Instance.IsTutorial);
		Assert.False(OptionsUI.HasInstance);
		GameRun.AssertNoErrors();

		// A fresh launch on the same prefs must still show the sound as off.
		GameRun.Boot();
		Assert.Equal(Tr(T.SoundOff), OpenOptions().soundButtonText.text);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void AfterASignOutTheMainMenuButtonSignsInWithAClickSound()
	{
		GameRun.Launch();
		// The dedicated sign-in button only appears in the main menu once the player has signed
		// out.
		Assert.Null(GameRun.Find<DedicatedGoogleSignInButton>());
		GameRun.Click(OpenOptions(), "gpgsButton");
		GameRun.Boot();
		Assert.False(Social.localUser.authenticated);
		var button = GameRun.Find<DedicatedGoogleSignInButton>();
		GameRun.Click(button, "gpgsButton");
		// The click must start the button-click sound on some AudioSource.
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "sfxButtonClick");
		// A destroyed Unity object compares equal to null, so this waits for the button to go away
		// after sign-in. The time scale must be back at 1 afterwards.
		Assert.True(GameRun.RunUntil(() => button == null, 2));
		Assert.True(Social.localUser.authenticated);
		Assert.Equal(1f, Time.timeScale);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void PickedLanguageChangesTheTextsAndIsKeptOnTheNextLaunch()
	{
		GameRun.Launch();
		GameRun.Click(OpenOptions(), "languageButton");
		Assert.True(GameRun.RunUntil(() => LanguagesUI.HasInstance && !OptionsUI.HasInstance, 2));
		var items = UnityEngine.Object.FindObjectsOfType<LanguagesItemUI>();
		// One item per selectable language; the row is found by reading the private label field.
		Assert.Equal(10, items.Length);
		GameRun.Click(items.First(i => GameRun.Field<Text>(i, "label").text == "Español"), "button");
		Assert.True(GameRun.RunUntil(() => OptionsUI.HasInstance && !LanguagesUI.HasInstance, 2));
		// The options screen reopens already in Spanish, and the choice is stored under the
		// "language" pref.
		Assert.Equal("Opciones", OptionsUI.Instance.titleText.text);
		Assert.Equal("spanish", PlayerPrefs.GetString("language"));
		GameRun.AssertNoErrors();

		GameRun.Boot();
		Assert.Equal(Translator.Language.spanish, Translator.Instance.language);
		Assert.Equal("Opciones", OpenOptions().titleText.text);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void DeviceLanguageIsTakenOnFirstLaunchAndAnUnreadableSavedOneFallsBackToEnglish()
	{
		// The device language is saved first so the finally block can restore it for later tests.
		var device = Application.systemLanguage;
		try
		{
			Application.systemLanguage = SystemLanguage.Portuguese;
			GameRun.Launch();
			Assert.Equal(Translator.Language.brazilian, Translator.Instance.language);
			// The second boot ignores the new device language, because the language saved on first
			// launch wins.
			Application.systemLanguage = SystemLanguage.French;
			GameRun.Boot();
			Assert.Equal(Translator.Language.brazilian, Translator.Instance.language);

			// An unknown saved value falls back to English and logs an error that names the value.
			PlayerPrefs.SetString("language", "klingon");
			GameRun.Boot();
			Assert.Equal(Translator.Language.english, Translator.Instance.language);
			Assert.Contains(GameRun.Errors, e => e.Contains("savedLanguage: klingon"));
		}
		finally { Application.systemLanguage = device; }
	}

	[Fact]
	public void TranslatorFillsPlaceholdersAndReportsAndMarksMissingTexts()
	{
		// The German file is read before launch and rewritten without two entries. It is restored
		// in finally right after Boot, so the file is whole again even if the assertions fail. The
		// Replace patterns must match the file's indentation exactly, or nothing is removed.
		string file = System.IO.Path.Combine(Engine.ResourcesRoot, "Configs/Languages/german.bytes"), text = System.IO.File.ReadAllText(file);
		GameRun.Launch();
		try
		{
			System.IO.File.WriteAllText(file, text.Replace("  OK: \"OK\"\n", "").Replace("    bigNinja: \"Muskelbär\"\n", ""));
			PlayerPrefs.SetString("language", "german");
			GameRun.Boot();
		}
		finally { System.IO.File.WriteAllText(file, text); }
		Assert.Contains(GameRun.Errors, e => e.StartsWith("Dictionary german: missing key 'OK'"));
		Assert.Contains(GameRun.Errors, e => e.StartsWith("translation for 'CharacterName:bigNinja' exists in english but not in german"));
		var t = Translator.Instance;
		// A missing key translates to "<key> is undefined", for plain keys and for dictionary
		// elements alike.
		Assert.Equal("OK is undefined", t.Translate(T.OK));
		Assert.Equal("bigNinja is undefined", t.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.CharacterName, "bigNinja"));
		// Only as many placeholders are filled as parameters are given, so with two parameters %2%
		// stays in the text as it is.
		Assert.Equal("3/10 %2%", t.ReplaceParameters("%0%/%1% %2%", "3", "10"));
		string combo = t.Translate(T.GameEndStatsLongestCombo, "17");
		Assert.Contains("17", combo);
		Assert.DoesNotContain("%0%", combo);
	}

	[Fact]
	public void CharactersTakeTheSharedPlayerDataWhereTheyDoNotOverrideIt()
	{
		GameRun.Launch();
		// Each character falls back to the shared values where it sets none: thiefBear keeps scale
		// 1 and one health, while bigNinja overrides these with 1.3 and 2.
		var c = ConfigData.Instance.data.characters;
		Assert.Equal("thiefBear", c["thiefBear"].key);
		Assert.Equal(1f, c["thiefBear"].scale);
		Assert.Equal(1.3f, c["bigNinja"].scale);
		Assert.Equal(5, c["thiefBear"].numTokensToUnlock);
		Assert.Equal(3, c["teleportBear"].numTokensToUnlock);
		Assert.True(c["thiefBear"].store.ContainsKey("moveSpeed") && c["thiefBear"].store.ContainsKey("thiefRadius"));
		Assert.False(c["bigNinja"].store.ContainsKey("thiefRadius"));
		Assert.Equal(2f, c["bigNinja"].store["initialHealth"].baseValue);
		Assert.Equal(1f, c["thiefBear"].store["initialHealth"].baseValue);
		// Each character holds its own stat objects, so changing one character's moveSpeed cannot
		// change another's.
		Assert.NotSame(c["bigNinja"].store["moveSpeed"], c["thiefBear"].store["moveSpeed"]);
	}

	[Fact]
	public void NewsletterFormOfflineShowsErrorsAndItsRewardClosesIt()
	{
		// The sign-up posts to a fixed host, so the form is driven offline: the ping goes to a closed local port.
		string ping = Environment.GetEnvironmentVariable("PING_URL");
		GameRun.Launch();
		try
		{
			// Port 9 on the local host is closed, so any ping fails fast. The variable is set
			// before Boot so startup reads it, and it is restored afterwards.
			Environment.SetEnvironmentVariable("PING_URL", "http://127.0.0.1:9/");
			GameRun.Boot();
		}
		finally { Environment.SetEnvironmentVariable("PING_URL", ping); }
		var options = OpenOptions();
		GameRun.Click(options, "newsletterButton");
		var form = NewsletterUI.Instance;
		var error = GameRun.Field<Text>(form, "errorLabel");
		// An empty field, a malformed address and a valid address padded with spaces each give
		// their own error. The padded one passes validation and only fails on the missing
		// connection.
		foreach (var (email, key) in new[] { ("", T.NewsletterErrorNoEmail), ("not an email", T.NewsletterErrorInvalidEmail), (" bear@example.com ", T.NoInternetConnection) })
		{
			GameRun.Field<InputField>(form, "emailInput").text = email;
			GameRun.Click(form, "sendButton");
			Assert.True(error.enabled);
			Assert.Equal(Tr(key), error.text);
		}
		// No failed attempt may pay out or reach a WWW request.
		Assert.Equal(0, MetaGame.Instance.cash);
		Assert.DoesNotContain(GameRun.Logs, l => l.StartsWith("WWW"));

		// The reward pays 400 coins and marks the sign-up. Continuing the popup then closes the
		// form and hides the newsletter button.
		form.GiveBribe();
		Assert.Equal(400, MetaGame.Instance.cash);
		Assert.True(MetaGame.Instance.IsNewsletterSignedUp);
		GameRun.Click(GameRun.Find<DefaultPopup>(), "buttonContinue");
		GameRun.Run(0.5f);
		Assert.False(NewsletterUI.HasInstance);
		Assert.False(options.newsletterButton.gameObject.activeSelf);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void UnlockedBearsWavesAndCombosAreReportedToSocial()
	{
		GameRun.Launch();
		// Three tokens meet teleportBear's unlock count of 3 from its config.
		for (int i = 0; i < 3; i++) MetaGame.Instance.AddCharacterToken("teleportBear");
		var stats = new MatchStats("dojo");
		// Fifteen waves and combos, together with the unlock, must report exactly these four
		// achievements, in this order.
		for (int i = 0; i < 15; i++) { stats.IncreaseWave(); stats.IncreaseCombo(); }
		Assert.Equal(new[] { "CggI__PEnmYQAhAO", "CggI__PEnmYQAhAG", "CggI__PEnmYQAhAL", "CggI__PEnmYQAhAM" }, SocialAchievements());
		// Each reported achievement is also marked in PlayerPrefs under ach_done_ plus its id.
		Assert.Equal(1, PlayerPrefs.GetInt("ach_done_CggI__PEnmYQAhAG"));
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void AchievementsWaitForSignInAndAreNotReportedAgainOnALaterLaunch()
	{
		GameRun.Launch();
		// While signed out, ten waves report nothing and set no ach_done flag, so the achievement
		// waits.
		GameManager.Instance.socialControl.AttemptSignout();
		var stats = new MatchStats("dojo");
		for (int i = 0; i < 10; i++) stats.IncreaseWave();
		Assert.Equal(0, PlayerPrefs.GetInt("ach_done_CggI__PEnmYQAhAG"));
		GameManager.Instance.socialControl.AttemptAuthenticate();
		Engine.Step();
		// Signing in alone sends nothing; the pending achievement goes out on the next wave.
		Assert.Empty(SocialAchievements());
		stats.IncreaseWave();
		Assert.Equal(new[] { "CggI__PEnmYQAhAG" }, SocialAchievements());

		// After a reboot the loaded achievement list is seen again, so crossing the same wave with
		// a fresh MatchStats reports nothing new.
		GameRun.Boot();
		Assert.True(Social.localUser.authenticated);
		Assert.Contains("Social.LoadAchievements callback", GameRun.Logs);
		new MatchStats("dojo") { numWave = 10 }.IncreaseWave();
		Assert.Empty(SocialAchievements());
	}

	[Fact]
	public void NewQuestSetSchedulesTheDailyReminderUnlessNotificationsWereRefused()
	{
		var scheduled = Manager.Instance.Scheduled;
		// The list is cleared so only the reminders scheduled by this test are counted.
		scheduled.Clear();
		Manager.Instance.SetNotificationsEnabled(true);
		GameRun.Launch();
		GameRun.WaitForServerTime();
		Quests.Instance.CheckGenerateNewQuests();
		// Cheat row 6 gives a new quest set, which must schedule exactly one reminder.
		Cheat(6);
		var reminder = Assert.Single(scheduled);
		Assert.Equal(Tr(T.NotificationQuestReminder), reminder.text);
		// The reminder repeats every 24 * 60 * 60 = 86400 seconds, at 20:00, within the next day.
		Assert.Equal(24 * 60 * 60, reminder.intervalSeconds);
		Assert.Equal(20, reminder.when.Hour);
		Assert.InRange(reminder.when, DateTime.Now, DateTime.Now.AddDays(1));

		scheduled.Clear();
		// Once the player has refused notifications, the same cheat schedules nothing. They are
		// switched back on at the end for later tests.
		GameManager.Instance.notifications.notificationSender.EnableNotifications(false);
		Cheat(6);
		Assert.Empty(scheduled);
		Manager.Instance.SetNotificationsEnabled(true);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void CollectingQuestRewardsSchedulesTheNewQuestNoticeAndLaterReminders()
	{
		var scheduled = Manager.Instance.Scheduled;
		Manager.Instance.SetNotificationsEnabled(true);
		GameRun.Launch();
		GameRun.WaitForServerTime();
		Quests.Instance.CheckGenerateNewQuests();
		// Cheat row 7 leaves the current set ready for its rewards to be collected in the quest
		// menu.
		Cheat(7);
		GameRun.Click(MainMenuUI.Instance, "questsButton");
		Assert.True(GameRun.RunUntil(() => QuestMenuUI.HasInstance, 2));
		scheduled.Clear();
		GameRun.Click(QuestMenuUI.Instance, "collectRewardsButton");
		// Collecting schedules two notices. The first is at today plus 44 hours, which is 24 + 20,
		// so 20:00 tomorrow; the reminder is at 20:00 the day after.
		Assert.Equal(2, scheduled.Count);
		Assert.Equal(Tr(T.NotificationNewQuest), scheduled[0].text);
		Assert.Equal(DateTime.Today.AddHours(44), scheduled[0].when);
		Assert.Equal(DateTime.Today.AddDays(2).AddHours(20), scheduled[1].when);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void EnjoyingPromptAfterFiveGamesOpensTheStoreToRate()
	{
		GameRun.Launch();
		var meta = MetaGame.Instance;
		// The prompt is due from five completed games on: 4 gives false and 5 gives true.
		meta.numGamesCompleted = 4;
		Assert.False(meta.ShowEnjoyingTheGame());
		meta.numGamesCompleted = 5;
		Assert.True(meta.ShowEnjoyingTheGame());
		// Answering yes and then yes to rating opens the store page and marks the game as rated.
		var choice = Prompt();
		Assert.Equal(Tr(T.EnjoyingGameDescription), choice.descriptionText.text);
		GameRun.Click(choice, "option1Button");
		GameRun.Run(1);
		Assert.Equal(Tr(T.RateGameDescription), choice.descriptionText.text);
		GameRun.Click(choice, "option1Button");
		Assert.True(GameRun.RunUntil(() => MainMenuUI.HasInstance && !MultipleChoiceUI.HasInstance && !EnjoyingGameUI.HasInstance, 3));
		Assert.Contains("Application.OpenURL: market://details?id=com.veldenia.GiantSword", GameRun.Logs);
		Assert.True(meta.IsUserRatedTheGame);
		// Once the game is rated, the prompt never shows again, even at 100 games.
		meta.numGamesCompleted = 100;
		Assert.False(meta.ShowEnjoyingTheGame());
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void NotEnjoyingLeadsToAFeedbackMailAndTheNextPromptTenGamesLater()
	{
		GameRun.Launch();
		var meta = MetaGame.Instance;
		meta.numGamesCompleted = 5;
		var choice = Prompt();
		// The second option leads to the feedback question, whose first option opens the mail
		// link.
		GameRun.Click(choice, "option2Button");
		GameRun.Run(1);
		Assert.Equal(Tr(T.SendFeedbackDescription), choice.descriptionText.text);
		GameRun.Click(choice, "option1Button");
		// There must be exactly one mailto link. Its body carries the version, with the colon and
		// space percent-encoded, and the user id. Spaces must not be encoded as plus signs.
		string mail = Assert.Single(GameRun.Logs, l => l.StartsWith("Application.OpenURL: mailto:"));
		Assert.Contains("version%3A%20" + GameManager.Instance.info.Version, mail);
		Assert.Contains(GameManager.Instance.info.UserID, mail);
		Assert.DoesNotContain("+", mail);
		Assert.False(meta.IsUserRatedTheGame);
		// After feedback the next prompt waits ten more games: 14 gives false and 15 gives true.
		meta.numGamesCompleted = 14;
		Assert.False(meta.ShowEnjoyingTheGame());
		meta.numGamesCompleted = 15;
		Assert.True(meta.ShowEnjoyingTheGame());
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void CheatMenuAddsCoinsUnlocksEveryBearAndSkipsTheTutorials()
	{
		// Without the tutorial done, the launch starts straight in a tutorial match.
		GameRun.Launch(tutorialDone: false);
		Assert.True(SingletonBehaviour<Match>.Instance.IsTutorial);
		// Row 1 adds 100000 coins, row 3 unlocks every character, and row 0 of the second column
		// requests quit.
		Cheat(1);
		Assert.Equal(100000, MetaGame.Instance.cash);
		Cheat(3);
		Assert.All(ConfigData.Instance.data.characters.Keys, k => Assert.True(MetaGame.Instance.IsCharacterUnlocked(k)));
		Cheat(0, 1);
		Assert.True(Engine.QuitRequested);
		GameRun.AssertNoErrors();

		// A later boot goes to the main menu with the upgrades tutorial marked done.
		GameRun.Boot();
		Assert.True(MainMenuUI.HasInstance);
		Assert.True(MetaGame.Instance.IsUpgradesTutorialDone);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void ExceptionsShowInTheOverlayUntilItsCloseButton()
	{
		GameRun.Launch();
		var handler = GameRun.Find<ExceptionHandler>();
		// A logged exception is stored in the handler and turns the overlay on.
		Debug.LogException(new InvalidOperationException("overlay test"));
		Assert.Contains("overlay test", handler.exceptions);
		Assert.True(GameRun.Field<bool>(handler, "showExceptions"));
		// The close button sits 2 fonts above the bottom edge, with the font at 3% of the height.
		// At height 1000 the tap lands at input y 60 in the middle of the screen.
		int font = (int)(Screen.height * 0.03f);
		Tap(Screen.width / 2, Screen.height - font * 2);
		Assert.False(GameRun.Field<bool>(handler, "showExceptions"));
	}
}
