using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The trail a swipe leaves behind the cursor. It is as wide as the player's sword, thins as the
/// path uses up maxAttackLength (never below the character's minTrailWidthProportionPerNumberOfNodes
/// for that many points) and narrows away when the swipe ends.
/// </summary>
public class SwordTrail : MonoBehaviour
{
	LineRenderer line;
	List<Vector3> points = new List<Vector3>();
	int maxAttackLength;
	float width;

	bool finishing;
	float finishStartTime;
	float finishSeconds;
	float finishStartWidth;
	float finishEndWidth;

	/// <summary>
	/// A maxAttackLength of zero means no limit, so the trail keeps its full width.
	/// </summary>
	public void Init(int _maxAttackLength)
	{
		maxAttackLength = _maxAttackLength;
		if (line == null)
		{
			line = gameObject.AddComponent<LineRenderer>();
		}

		finishing = false;
		points.Clear();
		line.SetVertexCount(0);
		line.enabled = true;
	}

	public void PathTraveled(int numPoints)
	{
		Player player = SingletonBehaviour<Match>.Instance.player;
		float proportion = maxAttackLength > 0 ? 1f - (float)numPoints / maxAttackLength : 1f;
		float[] minimums = player.data.minTrailWidthProportionPerNumberOfNodes;
		if (minimums != null && minimums.Length > 0)
		{
			proportion = Mathf.Max(proportion, minimums[Mathf.Min(numPoints, minimums.Length - 1)]);
		}
		width = player.SwordReach * proportion;

		points.Add(transform.position);
		line.SetWidth(width, width);
		line.SetVertexCount(points.Count);
		for (int i = 0; i < points.Count; i++)
		{
			line.SetPosition(i, points[i]);
		}
	}

	/// <summary>
	/// Narrows the trail to startWidth at its start and endWidth at its end over seconds, then hides
	/// it. It runs in Update, so hiding the cursor stops it and the next Init starts afresh.
	/// </summary>
	public void Finish(float startWidth, float endWidth, float seconds)
	{
		if (line == null) return;

		finishing = true;
		finishStartTime = Time.time;
		finishSeconds = seconds;
		finishStartWidth = startWidth;
		finishEndWidth = endWidth;
	}

	void Update()
	{
		if (!finishing) return;

		float k = finishSeconds > 0 ? Mathf.Clamp01((Time.time - finishStartTime) / finishSeconds) : 1f;
		line.SetWidth(Mathf.Lerp(width, finishStartWidth, k), Mathf.Lerp(width, finishEndWidth, k));
		if (k >= 1f)
		{
			finishing = false;
			line.enabled = false;
		}
	}
}
