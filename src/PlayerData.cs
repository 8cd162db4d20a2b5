/*
 * Holds one playable character's settings as public fields: prefab names, unlock cost, combat,
 * slash and final-attack tuning, and a string-keyed store of ItemData. Only the display name is
 * computed rather than stored.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerData
{
	public string key;
	public string prefabName;
	public string menuPrefab;
	public string popupPrefab;
	public string tokenPrefab;

	public int numTokensToUnlock;

	/// <summary>
	/// Each read asks Translator for the CharacterName entry matching key, so the name follows the
	/// current translation and depends on key being set.
	/// </summary>
	public string name { get { return Translator.Instance.TranslateDictionaryElement (Translator.TranslatorDictionaryKeys.CharacterName, key); } }

	// entity stats
	public int initialHealth = 1;
	public float scale;
	public float slashDamage;
	public float screenShakeHorizontal;
	public float screenShakeVertical;
	public float hurtTime;
	public float teleportDelay;
	public Vector2 teleportOffset;
	/// <summary>
	/// Defaults to 1.0, unlike scale and the other unassigned floats, which start at 0.
	/// </summary>
	public float teleportScale = 1.0f;

	public float attackDrawSpeed;

	public float normalAttackSwordTrailScale;
	public float finalAttackSwordTrailScale;

	public float finalAttackAngleSpeed;

	public float pathBrushScale;
	public float pathBrushMinWidth;
	public float pathBrushMaxWidth;
	public int maxAttackLength;

	public int minNodesToActivateFinalAttack;
	public int minComboToActivateFinalAttack;
	/// <summary>
	/// Starts as a one-element array holding 1.0 rather than null, so it has an entry even if never
	/// assigned.
	/// </summary>
	public float[] finalAttackSlowMotionSpeed = { 1.0f };
	public float slowMotionSpeed;
	public bool restartHordeAfterHit;
	public bool tapToRunInterruptsCachedPaths;
	public bool reflectBullets;
	public bool linearDash;
	public bool dashImmediately;

	public float slashAcceleration;
	public float slashDeceleration;
	public float slashDecelerationStart;
	public float slashDecelerationMinSpeed;

	public float slashVsPrecedingMovementRatio;

	public string[] deathAnimations;
	public float[] comboMultPerHit;

	public float[] minTrailWidthProportionPerNumberOfNodes;

	public string[][] finalAttackBullets;
	public string[][] finalAttackWaves;
	public string[] finalAttackAnimation;
	public string finalAttackAudio;
	public bool finalAttackIncludesSheatSwords;

	public Dictionary<string, ItemData> store;
}
