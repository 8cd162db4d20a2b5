/*
 * Taps through the shrine, upgrades, customize and market screens from the main menu, and checks
 * the MetaGame token, unlock and skill-cost rules behind them. Most facts launch, set MetaGame
 * fields and then Boot again, so the values are read the way a later launch reads them, with any
 * boot popup closed first. Screens are opened and left with Open and Home, which wait for the
 * fade. Serialized fields are read by reflection through GameRun.Field, and MetaGame state and
 * screen text are checked after each tap.
 */
using System.Collections.Generic;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The meta screens (shrine, upgrades, customize, market) driven from the main menu, and the token,
/// unlock and upgrade rules they rest on.
/// </summary>
public class MetaScreensTests
{
	/// <summary>
	/// Read again on each use, because a Boot clears the singleton instances.
	/// </summary>
	static MetaGame Meta { get { return MetaGame.Instance; } }

	/// <summary>A main menu button, then frames until its screen is up and the fade is over.</summary>
	static T Open<T>(string button) where T : SingletonBehaviour<T>
	{
		GameRun.Click(MainMenuUI.Instance, button);
		// Waits for both the new screen and the main menu being gone, then one more second so the
		// screen's buttons can be tapped.
		Assert.True(GameRun.RunUntil(() => SingletonBehaviour<T>.HasInstance && !MainMenuUI.HasInstance, 5));
		GameRun.Run(1);
		return SingletonBehaviour<T>.Instance;
	}

	static void Home(object screen)
	{
		GameRun.Click(screen, "homeButton");
		Assert.True(GameRun.RunUntil(() => MainMenuUI.HasInstance, 5));
		GameRun.Run(1);
	}

	/// <summary>
	/// Each donation puts its reward into this container; callers use Single to assert there is
	/// exactly one.
	/// </summary>
	static List<Transform> Rewards(ShrineUI s) { return GameRun.Field<GameObject>(s, "rewardsContainer").transform.Cast<Transform>().ToList(); }
	static T[] In<T>(object screen, string container) { return GameRun.Field<GameObject>(screen, container).GetComponentsInChildren<T>(); }
	static string Text(object o, string field) { return GameRun.Field<Text>(o, field).text; }
	static string Pose(Animator a) { return GameRun.Field<string>(a, "state"); }

	static void UnlockAll()
	{
		// Marks every configured character as unlocked.
		foreach (string c in ConfigData.Instance.data.characters.Keys) Meta.SetCharacterSkill(c, SkillTypes.isUnlocked, 1);
	}

	[Fact]
	public void ShrineTutorialDonationGivesATokenAndShowsTheBearItUnlocks()
	{
		GameRun.Launch();
		Meta.IsTutorialShrineCoinsDone = true;
		Meta.IsShowShrineTutorial = true;
		Meta.cash = Meta.shrineDonationCost;
		// Tokens are put on two bears, so the tutorial token ends in an unlock: after the donation
		// two characters count as unlocked.
		Meta.SetCharacterSkill("teleportBear", SkillTypes.numTokens, 2);
		Meta.SetCharacterSkill("bigNinja", SkillTypes.numTokens, 4);
		GameRun.Boot();
		GameRun.Click(GameRun.Find<DefaultPopup>(), "buttonContinue");
		var shrine = Open<ShrineUI>("shrineButton");
		// The shrine tutorial popup is up over the shrine.
		Assert.NotNull(GameRun.Find<DefaultPopup>());

		GameRun.Click(shrine, "donateButton");
		Assert.False(Meta.IsShowShrineTutorial);
		Assert.Null(GameRun.Find<DefaultPopup>());
		// Cash was exactly the cost, so the tutorial donation leaves nothing.
		Assert.Equal(0, Meta.cash);
		Assert.NotNull(Rewards(shrine).Single().GetComponent<RewardCharacterTokenUI>());
		Assert.Equal(2, Meta.numUnlockedCharacters);

		Assert.True(GameRun.RunUntil(() => GameRun.Find<Popup_NewBearUnlocked>() != null, 3));
		var popup = GameRun.Find<Popup_NewBearUnlocked>();
		GameRun.Run(1.5f);
		GameRun.Click(popup, "fullscreenButton");
		// The Unity null comparison turns true once the popup is destroyed.
		Assert.True(GameRun.RunUntil(() => popup == null, 2));
		// Back at zero, so the popup does not leave input blocked.
		Assert.Equal(0, InputManager.Instance.ignoreCallbacks);
		Home(shrine);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void PaidDonationsCostCoinsAndGiveEveryKindOfReward()
	{
		GameRun.Launch();
		Meta.IsTutorialShrineCoinsDone = true;
		Meta.cash = 100000;
		GameRun.Boot();
		var seen = new HashSet<string>();
		// Up to 60 donations, stopping once four different reward names have been seen.
		for (int i = 0; i < 60 && seen.Count < 4; i++)
		{
			var shrine = Open<ShrineUI>("shrineButton");
			int cash = Meta.cash;
			GameRun.Click(shrine, "donateButton");
			var reward = Rewards(shrine).Single();
			seen.Add(reward.name);
			// A coin reward gives back part of the cost, so cash ends above the plain cost
			// deducted; any other reward costs exactly the donation cost.
			if (reward.GetComponent<RewardCoinsUI>() != null) Assert.True(Meta.cash > cash - Meta.shrineDonationCost);
			else Assert.Equal(cash - Meta.shrineDonationCost, Meta.cash);
			if (reward.GetComponent<RewardPowerUpUI>() != null) Assert.NotNull(Meta.powerupAtGameStart);
			GameRun.Run(1.5f);
			Home(shrine);
		}
		Assert.Equal(4, seen.Count);

		// One coin short: the donate button is off, no reward is made and cash stays as it was.
		Meta.cash = Meta.shrineDonationCost - 1;
		var poor = Open<ShrineUI>("shrineButton");
		Assert.False(GameRun.Field<Button>(poor, "donateButton").interactable);
		Assert.Empty(Rewards(poor));
		Assert.Equal(Meta.shrineDonationCost - 1, Meta.cash);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void ShrineFallsBackToCoinsWhenNoTokenCanBeEarned()
	{
		GameRun.Launch();
		UnlockAll();
		Meta.IsTutorialShrineCoinsDone = true;
		Meta.IsShowShrineTutorial = true;
		Meta.cash = Meta.shrineDonationCost;
		GameRun.Boot();
		GameRun.Click(GameRun.Find<DefaultPopup>(), "buttonContinue");
		var shrine = Open<ShrineUI>("shrineButton");
		GameRun.Click(shrine, "donateButton");
		Assert.NotNull(Rewards(shrine).Single().GetComponent<RewardCoinsUI>());
		// Cash started at the cost, so what is left is the coin reward alone.
		Assert.Contains(Meta.cash, new[] { 100, 150 });
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void AnAdAfterAGameOpensAFreeDonationThatWaitsForItsTime()
	{
		GameRun.Launch();
		// With no bot playing, the bear loses within 60 s and the continue screen comes up.
		GameRun.StartStageMatch();
		Assert.True(GameRun.RunUntil(() => GameContinueUI.HasInstance, 60));
		GameRun.Run(1);
		GameRun.Click(GameContinueUI.Instance, "gameEndButton");
		Assert.True(GameRun.RunUntil(() => GameEndStatsUI.HasInstance, 5));
		GameRun.Run(1);
		int cash = Meta.cash;

		GameRun.Click(GameEndStatsUI.Instance, "watchAdButton");
		Assert.True(GameRun.RunUntil(() => ShrineUI.HasInstance, 5));
		GameRun.Run(1);
		GameRun.Click(ShrineUI.Instance, "donateButton");
		Assert.NotNull(Rewards(ShrineUI.Instance).Single().GetComponent<RewardCharacterTokenUI>());
		// The ad donation is free, so cash is unchanged.
		Assert.Equal(cash, Meta.cash);
		Assert.Equal(1, Meta.shrineAdPayoutNum);
		Assert.False(Meta.IsAdShrineAvailable());
		// Moving the last use back by exactly the configured gap makes the ad donation available
		// again; for example, with a 30 minute gap the time is set 30 minutes ago.
		Meta.latestShrineAdsUsageTime = System.DateTime.Now.AddMinutes(-ConfigData.Instance.data.minutesBetweenAdsShrine);
		Assert.True(Meta.IsAdShrineAvailable());
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void UpgradesShowTheTutorialAndSellLevelsPerBear()
	{
		GameRun.Launch();
		Meta.IsShowUpgradesTutorial = true;
		Meta.cash = 20000;
		Meta.SetCharacterSkill("bigNinja", SkillTypes.isUnlocked, 1);
		GameRun.Boot();
		GameRun.Click(GameRun.Find<DefaultPopup>(), "buttonContinue");
		var store = Open<StoreUI>("upgradeButton");
		// The upgrades tutorial shows two popups on the store; both are closed.
		for (int i = 0; i < 2; i++) GameRun.Click(GameRun.Find<DefaultPopup>(), "buttonContinue");
		Assert.Null(GameRun.Find<DefaultPopup>());
		Assert.False(Meta.IsShowUpgradesTutorial);
		Assert.True(Meta.IsUpgradesTutorialDone);

		var cards = In<StoreItemUI>(store, "itemsContainer");
		Assert.Equal(5, cards.Length);
		Assert.Equal("1/6", Text(cards[0], "frontLevel"));
		// The fifth card cannot be bought even with 20,000 in cash.
		Assert.Equal("8,000", Text(cards[0], "frontCostText"));
		Assert.False(GameRun.Field<Button>(cards[4], "buyButton").interactable);
		GameRun.Click(cards[0], "buyButton");
		// 20,000 - 8,000 = 12,000. The next level costs 16,000, more than is left, so the button
		// turns off.
		Assert.Equal(12000, Meta.cash);
		Assert.Equal("2/6", Text(cards[0], "frontLevel"));
		Assert.Equal("16,000", Text(cards[0], "frontCostText"));
		Assert.Equal("12,000", Text(store, "cashAmount"));
		Assert.False(GameRun.Field<Button>(cards[0], "buyButton").interactable);

		var bears = In<CharacterUI>(store, "characterSelectContainer");
		GameRun.Click(bears.Single(b => b.characterName == "bigNinja"), "fullAreaButton");
		GameRun.Run(1);
		// Levels are kept per bear: the newly chosen bear starts again at 1/6.
		Assert.Equal("bigNinja", Meta.character);
		cards = In<StoreItemUI>(store, "itemsContainer");
		Assert.Equal("1/6", Text(cards[0], "frontLevel"));
		Assert.True(GameRun.Field<Text>(bears[2], "titleText").gameObject.activeSelf);
		Home(store);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void CustomizeSavesUnlockedSwipesPerBearAndShowsLockedOnesLocked()
	{
		GameRun.Launch();
		Meta.SetItemTokens("trailFire", 3);
		Meta.SetCharacterSkill("bigNinja", SkillTypes.isUnlocked, 1);
		var screen = Open<CustomizeUI>("customizeButton");
		var items = In<CustomizeItemUI>(screen, "itemSelectContainer");
		var fire = items.Single(i => i.itemName == "trailFire");
		var ice = items.Single(i => i.itemName == "trailIce");
		Assert.Equal(6, items.Length);
		// Three tokens are what a trail needs: fire, with 3, has no counter, while ice, with none,
		// shows 0/3 and is locked.
		Assert.Equal("0/3", Text(ice, "requiredTokensText"));
		Assert.Equal("locked", Pose(ice.animator));
		Assert.Equal("", Text(fire, "requiredTokensText"));

		GameRun.Click(fire, "fullAreaButton");
		GameRun.Run(1);
		Assert.Equal("trailFire", Meta.GetCharacterItem("smallNinja", CustomizeItemCategory.swipe));
		Assert.Equal("selected", Pose(fire.animator));
		// Tapping a locked trail leaves the bear's chosen trail as it was.
		GameRun.Click(ice, "fullAreaButton");
		GameRun.Run(1);
		Assert.Equal("trailFire", Meta.GetCharacterItem("smallNinja", CustomizeItemCategory.swipe));
		Assert.Equal("locked", Pose(ice.animator));

		GameRun.Click(In<CharacterUI>(screen, "characterSelectContainer")[2], "fullAreaButton");
		GameRun.Run(1);
		// Each bear keeps its own swipe choice.
		Assert.Equal("trailDefault", Meta.GetCharacterItem("bigNinja", CustomizeItemCategory.swipe));
		Assert.Equal("trailFire", Meta.GetCharacterItem("smallNinja", CustomizeItemCategory.swipe));
		GameRun.Click(In<CharacterUI>(screen, "characterSelectContainer")[0], "fullAreaButton");
		GameRun.Run(1);
		Assert.Equal("selected", Pose(In<CustomizeItemUI>(screen, "itemSelectContainer").Single(i => i.itemName == "trailFire").animator));
		// The item carousel was rebuilt twice; a choice is still reported once.
		int changes = 0;
		GameRun.Field<CustomizeSelectUI>(screen, "customizeSelectUI").OnItemChanged += _ => changes++;
		GameRun.Click(In<CustomizeItemUI>(screen, "itemSelectContainer").Single(i => i.itemName == "trailDefault"), "fullAreaButton");
		Assert.Equal(1, changes);
		Home(screen);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void MarketPurchaseIsUnpaidUntilATestPaysAndRestoreFindsNothing()
	{
		GameRun.Launch();
		var market = Open<MarketUI>("storeButton");
		var row = In<MarketItemUI>(market, "itemsContainer").Single();
		// The market shows one row only while an unlocked bear is chosen; the locked-bear fact
		// below sees none.
		Assert.Equal("$4.99", Text(row, "buyButtonText"));
		// The first purchase is left unpaid: no ads-free continues, no popup and no blocked input.
		GameRun.Click(row, "buyButton");
		GameRun.Run(1);
		Assert.False(Meta.GetAdsFreeContinues());
		Assert.Null(GameRun.Find<DefaultPopup>());
		Assert.Equal(0, InputManager.Instance.ignoreCallbacks);

		GameRun.Click(market, "restorePurchasesButton");
		Assert.Equal(Translator.Instance.Translate(Translator.TranslatorKeys.NoPurchasesFound), GameRun.Find<DefaultPopup>().messageText.text);
		GameRun.Click(GameRun.Find<DefaultPopup>(), "buttonContinue");
		Assert.False(Meta.GetAdsFreeContinues());

		// The next purchase goes through, turning on ads-free continues and the purchased mark.
		SoomlaStore.TestPaysNextPurchase = true;
		GameRun.Click(row, "buyButton");
		GameRun.Run(1);
		Assert.True(Meta.GetAdsFreeContinues());
		Assert.True(GameRun.Field<GameObject>(row, "purchasedObject").activeSelf);
		Assert.Equal(0, InputManager.Instance.ignoreCallbacks);
		Home(market);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void RestoreAnswersWhileALockedBearIsChosen()
	{
		GameRun.Launch();
		Meta.character = "teleportBear";
		var market = Open<MarketUI>("storeButton");
		// With a locked bear chosen the market lists no items, and restore must still answer with
		// a popup that can be closed.
		Assert.Empty(In<MarketItemUI>(market, "itemsContainer"));
		GameRun.Click(market, "restorePurchasesButton");
		GameRun.Click(GameRun.Find<DefaultPopup>(), "buttonContinue");
		Assert.Equal(0, InputManager.Instance.ignoreCallbacks);
		GameRun.AssertNoErrors();
	}

	[Fact]
	public void TokensUnlockOnceAndOnlyWhatCanStillBeEarnedDrops()
	{
		GameRun.Launch();
		var unlocked = new List<string>();
		Meta.OnCharacterUnlocked += unlocked.Add;
		// At the start only these two bears can drop a token.
		for (int i = 0; i < 50; i++) Assert.Contains(Meta.GetRandomCharacterToken(), new[] { "teleportBear", "bigNinja" });
		for (int i = 0; i < 4; i++) Meta.AddCharacterToken("teleportBear");
		// Four tokens unlock teleportBear, and the event fires once; it then leaves the pool and
		// other bears come in.
		Assert.Equal(new[] { "teleportBear" }, unlocked);
		for (int i = 0; i < 50; i++) Assert.Contains(Meta.GetRandomCharacterToken(), new[] { "bigNinja", "thiefBear", "arrowBear" });

		// The shrine and quest pools differ.
		for (int i = 0; i < 50; i++) Assert.Contains(Meta.GetRandomItemToken(RandomItemFrom.shrine), new[] { "trailFire", "trailIce", "trailShadow", "trailRainbow" });
		for (int i = 0; i < 50; i++) Assert.Contains(Meta.GetRandomItemToken(RandomItemFrom.quest), new[] { "trailFire", "trailGold", "trailRainbow" });
		Meta.SetItemTokens("trailIce", 3);
		Meta.SetCharacterSkill("neoBear", SkillTypes.isUnlocked, 1);
		// After these two changes trailIce and trailShadow no longer drop from the shrine.
		for (int i = 0; i < 50; i++) Assert.Contains(Meta.GetRandomItemToken(RandomItemFrom.shrine), new[] { "trailFire", "trailRainbow" });

		UnlockAll();
		Meta.SetItemTokens("trailFire", 3);
		Meta.SetItemTokens("trailRainbow", 8);
		Assert.Null(Meta.GetRandomCharacterToken());
		Assert.Null(Meta.GetRandomItemToken(RandomItemFrom.shrine));
		// After every bear is unlocked the event has fired seven times in total.
		Assert.Equal(7, unlocked.Count);
	}

	[Fact]
	public void SkillLevelsCostMoreEachLevelAndStopAtTheMax()
	{
		GameRun.Launch();
		var store = Meta.currentCharacterStore;
		var speed = store[SkillTypes.moveSpeed];
		Meta.cash = speed.costForNextLevel - 1;
		Assert.Equal(8000, speed.costForNextLevel);
		Assert.False(speed.CanBuyIt());
		Meta.cash = 8000;
		Assert.True(speed.CanBuyIt());
		// The cost grows by 8,000 per level: 8,000, then 16,000, and 24,000 at level 3.
		Meta.SetCurrentCharacterSkill(SkillTypes.moveSpeed, 3);
		Assert.Equal(24000, speed.costForNextLevel);
		Assert.Equal(1.3f, speed.nextValue, 3);
		Meta.cash = 1000000;
		Meta.SetCurrentCharacterSkill(SkillTypes.moveSpeed, speed.maxLevel);
		// At the max level no cash is enough.
		Assert.False(speed.CanBuyIt());
		Assert.False(store[SkillTypes.finalSwordSize].CanBuyIt());
		Assert.Equal(2f, store[SkillTypes.initialHealth].nextValue);
	}
}
