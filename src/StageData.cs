/// <summary>
/// One stage of stages config: its menu card and the arena and hordes a match on it uses.
/// </summary>
public class StageData {
	public string iconPrefab;
	/// <summary>
	/// False shows the stage as "coming soon".
	/// </summary>
	public bool isAvailable = true;
	/// <summary>
	/// Quest sets the player must have generated (completed) before the stage unlocks.
	/// </summary>
	public int minRequiredQuestNumber;
	public bool showInMenu = true;
	/// <summary>
	/// Indexed by the wave reached; waves past the end use the last entry.
	/// </summary>
	public int[] percentageOfUsersPerMaxWave;
	/// <summary>
	/// Key of arenas config.
	/// </summary>
	public string arena;
	/// <summary>
	/// Key of hordes config: the waves played in order.
	/// </summary>
	public string hordes;
}
