using UnityEngine;

/// <summary>
/// Reports match results to the social platform: one leaderboard per stage, named by the stage key.
/// </summary>
public class SocialMatchController : MonoBehaviour
{
	public void OnCompletedMatch(string stage, int maxWaves)
	{
		Social.ReportScore(maxWaves, stage, success =>
		{
			Debug.Log("ReportScore " + stage + " " + maxWaves + ": " + success);
		});
	}
}
