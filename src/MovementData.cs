using UnityEngine;

/// <summary>
/// One step of a movement sequence (Movement.Move). type: outOfGate, toPlayer, awayFromPlayer,
/// keepMoving, randomDirection, fixedDirection, randomTeleportation, stop, clearAllEnemies,
/// killByPlayer, keepDistanceFromPlayer. A step ends after seconds, at the synch beat, or past
/// distance; with none of them it lasts for ever.
/// </summary>
public class MovementData {
	public string type;
	public float speed;
	public Vector2 randomExtraSpeed;
	public float acceleration;
	public float seconds;
	public float synch;
	public float angle;
	public Vector2 randomExtraAngle;
	public float distance;
	public float maxDistance;
	public string[] createBulletsAtStart;
	public string[] createEnemiesAtStart;
	public string[] createLootAtStart;
	public float lootLifeSeconds;
	/// <summary>
	/// Animator state played when the step starts.
	/// </summary>
	public string animation;
	public bool selfDestroy;
	public bool canLeaveArena;
	public bool rebound;
	public bool forceNextMoveOnBorderHit;
	public float blinkSecondsFromStart;
	public float blinkSecondsBeforeEnd;
	/// <summary>
	/// Teleport area of randomTeleportation; null uses the arena's random loot limits.
	/// </summary>
	public PositionMinMax positionLimits;
	public SecondaryMovementData secondaryMovement;
}

/// <summary>
/// Orbit added on top of a step: type clockwiseRotation or anticlockwiseRotation, speed in radians
/// per second, distance as radius.
/// </summary>
public class SecondaryMovementData {
	public string type;
	public float speed;
	public float distance;
}
