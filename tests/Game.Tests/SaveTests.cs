/*
 * Tests the save and the guard around it with xUnit. Progress is written to PlayerPrefs as
 * uppercase hex under Scenes.SaveMetaGameKey and read back on a later Boot. DataAntiCheating keeps
 * a hash of a value; a change made outside ModifyValue is caught at the next check, which throws
 * and sets a static flag that then refuses every guarded change. Each catching test resets that
 * flag by reflection in finally. A save made under another "en-hash" key, or a truncated one, is
 * not read.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SaveTests
{
	/// <summary>A catch blocks every guarded change for the rest of the process; a new process starts clean.</summary>
	static void ClearCatch()
	{
		// The flag is static and private, so it can only be reset by reflection.
		typeof(DataAntiCheating).GetField("isCheating", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}

	[Fact]
	public void ProgressIsSavedEncryptedAndALaterLaunchReadsItBack()
	{
		GameRun.Launch();
		GameRun.WaitForServerTime();
		GameRun.Click(MainMenuUI.Instance, "questsButton");
		Quests.Instance.QuestCompleted(Quests.Instance.currentQuests[1]);
		var meta = MetaGame.Instance;
		string character = ConfigData.Instance.data.characters.Keys.First(c => !meta.IsCharacterUnlocked(c));
		meta.cash = 1234;
		meta.AddCharacterToken(character);
		meta.IsNewsletterSignedUp = true;
		// The save is stored as uppercase hex digits only.
		Assert.Matches("^[0-9A-F]+$", PlayerPrefs.GetString(Scenes.SaveMetaGameKey));

		GameRun.Boot();
		meta = MetaGame.Instance;
		Assert.Equal(1234, meta.cash);
		Assert.Equal(1, meta.GetCharacterSkill(character, SkillTypes.numTokens));
		Assert.True(meta.IsNewsletterSignedUp && meta.IsCompletedTutorial);
		Assert.Equal(new[] { "KillEnemies", "CollectLoot", "CompleteGames" }, Quests.Instance.currentQuests.Select(q => q.data.config.questType));
		// Only the second quest was completed, and its flag must come back after the reboot.
		Assert.Equal(new[] { false, true, false }, Quests.Instance.currentQuests.Select(q => q.data.completed));
		Assert.Equal(1, Quests.Instance.metagameData.numQuest);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void CashChangedBehindTheGuardIsCaughtAndNothingIsSavedAfter()
	{
		GameRun.Launch();
		var meta = MetaGame.Instance;
		meta.cash = 100;
		string saved = PlayerPrefs.GetString(Scenes.SaveMetaGameKey);
		// Cash is written into the private data directly, bypassing the guard, so its stored hash
		// no longer matches.
		object data = typeof(MetaGame).GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(meta);
		data.GetType().GetField("cash").SetValue(data, 100000);
		try
		{
			// The next guarded change throws, stops saving and shows the cheat popup. A later
			// change leaves the stored save untouched.
			Assert.ThrowsAny<Exception>(() => meta.cash += 10);
			Assert.True(meta.avoidSaving);
			var popup = GameRun.Field<GameObject>(SingletonBehaviour<UIManager>.Instance, "antiCheatPopup");
			Assert.Contains("tried to cheat", popup.GetComponent<DefaultPopup>().messageText.text);
			meta.IsNewsletterSignedUp = true;
			Assert.Equal(saved, PlayerPrefs.GetString(Scenes.SaveMetaGameKey));
		}
		finally { ClearCatch(); }
	}

	[Fact]
	public void CashChangedBehindTheGuardIsNotWrittenByTheNextSave()
	{
		GameRun.Launch();
		var meta = MetaGame.Instance;
		meta.cash = 100;
		object data = typeof(MetaGame).GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(meta);
		data.GetType().GetField("cash").SetValue(data, 100000);
		try
		{
			// An unrelated guarded setter is caught as well, and the reboot reads the save made
			// with cash 100.
			Assert.ThrowsAny<Exception>(() => meta.LatestSelectedStage = "dojo");
			GameRun.Boot();
			Assert.Equal(100, MetaGame.Instance.cash);
		}
		finally { ClearCatch(); }
	}

	[Fact]
	public void TheGuardTakesItsOwnChangesAndReloadsAndAfterACatchRefusesEveryChange()
	{
		GameRun.Launch();
		int value = 1;
		var guard = new DataAntiCheating("Test", () => "v" + value);
		try
		{
			// A change made through ModifyValue updates the hash, and UpdateStoredHash accepts a
			// change made outside it. Value 4 is caught because neither was used.
			guard.ModifyValue("value", () => value = 2);
			guard.CheckCheating("value", false);
			value = 3;
			guard.UpdateStoredHash();
			guard.CheckCheating("value", false);
			value = 4;
			Assert.ThrowsAny<Exception>(() => guard.CheckCheating("value", false));
			// After the catch, ModifyValue does not run its action, and MetaGame's cash refuses
			// changes too, since the flag is shared by all guards.
			guard.ModifyValue("value", () => value = 5);
			Assert.Equal(4, value);
			MetaGame.Instance.cash = 50;
			Assert.Equal(0, MetaGame.Instance.cash);
		}
		finally { ClearCatch(); }
	}

	[Fact]
	public void ASaveMadeWithAnotherKeyIsNotReadAndTheGameStartsAfresh()
	{
		GameRun.Launch();
		MetaGame.Instance.cash = 500;
		// Changing the stored key makes the save unreadable, so the game starts afresh and logs an
		// error.
		PlayerPrefs.SetString("en-hash", "another key");
		GameRun.Boot();
		Assert.Equal(0, MetaGame.Instance.cash);
		Assert.False(MetaGame.Instance.IsCompletedTutorial);
		Assert.Contains(GameRun.Errors, e => e.StartsWith("MetaGame: cannot load the save"));

		MetaGame.Instance.cash = 500;
		string saved = PlayerPrefs.GetString(Scenes.SaveMetaGameKey);
		// Dropping the last hex digit also makes the save unreadable.
		PlayerPrefs.SetString(Scenes.SaveMetaGameKey, saved.Substring(0, saved.Length - 1));
		GameRun.Boot();
		Assert.Equal(0, MetaGame.Instance.cash);
		Assert.Contains(GameRun.Errors, e => e.StartsWith("MetaGame: cannot load the save"));
	}
}
