/// <summary>
/// One power-up type of powerup_types.bytes: its pickup on the field and how long it lasts once
/// taken.
/// </summary>
public class PowerUpData
{
	/// <summary>
	/// GameResources name of the pickup's prefab.
	/// </summary>
	public string prefabName;
	public float scale = 1;
	public float cameraDistance;
	/// <summary>
	/// Seconds the power-up stays active on the player.
	/// </summary>
	public float seconds;
	/// <summary>
	/// Seconds the pickup waits on the field before it goes; 0 keeps it until taken.
	/// </summary>
	public float secondsOnField;
}
