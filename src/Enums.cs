/// <summary>
/// Prefabs held by GameResources, looked up by value or by name (config strings must match a
/// name). Characters have a match bear (key), a menu bear (key + "Menu") and a popup model (key
/// + "Popup").
/// </summary>
public enum GameResourceName {
	none,
	// used in code
	node,
	popupMaster,
	popupMasterHappy,
	popupTutorial,
	replayKitPrefab,
	// match bears
	smallNinja, teleportBear, bigNinja, thiefBear, zombieBear, arrowBear, neoBear, chefBear,
	// menu bears
	smallNinjaMenu, teleportBearMenu, bigNinjaMenu, thiefBearMenu, zombieBearMenu, arrowBearMenu, neoBearMenu, chefBearMenu,
	// popup bears
	smallNinjaPopup, teleportBearPopup, bigNinjaPopup, thiefBearPopup, zombieBearPopup, arrowBearPopup, neoBearPopup, chefBearPopup,
	// player cursor and sword trails (swipes), menu icons of the swipes
	playerCursor,
	trailDefault, trailFire, trailIce, trailGold, trailShadow, trailRainbow,
	trailDefaultIcon, trailFireIcon, trailIceIcon, trailGoldIcon, trailShadowIcon, trailRainbowIcon,
	// enemies and bullets
	enemyBasic, enemyFast, enemyTank, enemyShooter,
	bulletArrow, bulletShuriken, bulletFireball,
	// loot and power-ups
	lootCoin, lootCoinBig, lootGem, lootChest,
	powerUpArmor, powerUpSlowMotion, powerUpInvincibility,
	// effects
	fxHit,
	// stage and quest icons
	stageIconDojo, stageIconForest,
	questIconEnemy, questIconLoot, questIconCombo, questIconGames, questIconScore, questIconShrine, questIconUpgrade, questIconWave,
}

/// <summary>
/// Audio clips held by GameResources, looked up by value or by name (config audio names).
/// </summary>
public enum GameResourceAudioName {
	none,
	sfxButtonClick,
	sfxCoinCollect,
	sfxComboCollect,
	sfxComboCount,
	sfxDojoBearSwitch,
	sfxDojoCardFlipBack,
	sfxDojoCardFlipOver,
	sfxDojoUpgrade,
	sfxEnemyHitSpecial,
	sfxFirework1,
	sfxFirework2,
	sfxFirework3,
	sfxFirework4,
	sfxLootAppear,
	sfxLootCollect,
	sfxNewHighest,
	sfxShrineCollect,
	sfxShrineDonate,
	sfxShrineWarmUp,
	sfxThemeMusic,
	// named by config (enemy hurt/killed, bullets, power-ups)
	sfxEnemyHit,
	sfxEnemyKilled,
	sfxBullet,
	sfxFinalAttack,
}

/// <summary>
/// Interrupted actions that can be saved and restored; stored by name (KeepState).
/// </summary>
public enum KeepStateTypes {
	none,
	replaceQuest,
	freeShrine,
	gameContinue,
}

/// <summary>
/// Names equal CustomizeItemData.type in customization config. The first is the one the
/// customize screen shows.
/// </summary>
public enum CustomizeItemCategory {
	swipe,
}

/// <summary>
/// Where a random item token is earned; names equal CustomizeItemData.canBeEarnedAt entries.
/// </summary>
public enum RandomItemFrom {
	quest,
	shrine,
}
