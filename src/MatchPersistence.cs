/// <summary>
/// What MatchStats needs to resume a match (saved as JSON with a game continue).
/// </summary>
public class MatchStatesPersistenceData {
	public string stage;
	public int score;
	public int longestCombo;
	public int numWave;
	public int numContinuesTotal;
	public int numContinuesLeft;
}

/// <summary>
/// Where the horde manager was: the horde to run and whether its wave was already counted.
/// </summary>
public class HordePersistenceData {
	public int hordeIndex;
	public bool isWaveCounted;
	public string latestHordeTypeName;
}
