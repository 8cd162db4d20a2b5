/// <summary>
/// What hurt an enemy. Sword and final attack kills score through the player's combo, the others
/// score the enemy's points on their own.
/// </summary>
public enum eHurtType
{
	slash,
	finalAttack,
	playerBullet,
	clearAll,
}

/// <summary>
/// Where points come from, passed with them to MatchStats.AddScore.
/// </summary>
public enum ScoreType
{
	Enemy,
	Combo,
	Treasure,
}

/// <summary>
/// Names equal the power-up keys of config (powerup_types, PowerUpName, HordePowerUp, shrine
/// rewards).
/// </summary>
public enum PowerUpType
{
	armor,
	slowMotion,
	invincibility,
}
