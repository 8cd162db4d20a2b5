using System;
using UnityEngine;

/// <summary>
/// Score, combos, waves and continues of one match.
/// </summary>
public class MatchStats
{
	public static Action<int, int> OnChangeScore;	// score, points added this time
	public static Action<int> OnComboIncrease;		// combo length
	public static Action<int> OnNumWaveIncrease;	// wave number

	public string stage;
	public int score;
	public int combo;
	public int longestCombo;
	public int numWave;
	public int numContinuesTotal;
	public int numContinuesLeft;
	public int numDeathsOnThisWave;
	public int numDeathsBecauseOfDrawingOverEnemyThisWave;
	public bool adOffered;
	/// <summary>
	/// Applied to every score added, e.g. by a vengeance mode.
	/// </summary>
	public float scoreMultiplier = 1f;

	/// <summary>
	/// Coins earned by the points: score times config pointsToCoinsRatio, rounded down.
	/// </summary>
	public int coins { get { return Mathf.FloorToInt(score * ConfigData.Instance.data.pointsToCoinsRatio); } }

	public MatchStats(string stage) {
		this.stage = stage;
		numContinuesTotal = numContinuesLeft = ConfigData.Instance.data.maxNumContinues;
	}

	public MatchStats(MatchStatesPersistenceData data) {
		stage = data.stage;
		score = data.score;
		longestCombo = data.longestCombo;
		numWave = data.numWave;
		numContinuesTotal = data.numContinuesTotal;
		numContinuesLeft = data.numContinuesLeft;
	}

	public void AddScore(int points, ScoreType type) {
		points = Mathf.RoundToInt(points * scoreMultiplier);
		score += points;
		if(OnChangeScore != null) OnChangeScore(score, points);
	}

	public int IncreaseCombo() {
		combo++;
		longestCombo = Mathf.Max(longestCombo, combo);
		if(OnComboIncrease != null) OnComboIncrease(combo);
		return combo;
	}

	public void ResetCombo() {
		combo = 0;
	}

	/// <summary>
	/// A new wave starts: its number goes up and the per-wave death counters restart.
	/// </summary>
	public void IncreaseWave() {
		numWave++;
		numDeathsOnThisWave = 0;
		numDeathsBecauseOfDrawingOverEnemyThisWave = 0;
		if(OnNumWaveIncrease != null) OnNumWaveIncrease(numWave);
	}

	public MatchStatesPersistenceData GetPersistenceData() {
		return new MatchStatesPersistenceData { stage = stage, score = score, longestCombo = longestCombo, numWave = numWave, numContinuesTotal = numContinuesTotal, numContinuesLeft = numContinuesLeft };
	}
}
