using UnityEngine;

/// <summary>
/// The hands at the tip of a swipe. PathRecorder moves it with the finger, shows it once the path
/// has begun, turns the two arm pivots along the stroke and feeds its sword trail.
/// </summary>
public class PlayerCursor : MonoBehaviour
{
	public GameObject leftArmPivot;
	public GameObject rightArmPivot;
	public SwordTrail trail;

	/// <summary>
	/// A prefab without the arms or the trail (missing art) gets bare ones.
	/// </summary>
	void Awake()
	{
		if (leftArmPivot == null) leftArmPivot = Pivot("LeftArmPivot");
		if (rightArmPivot == null) rightArmPivot = Pivot("RightArmPivot");
		if (trail == null) trail = gameObject.AddComponent<SwordTrail>();
	}

	GameObject Pivot(string pivotName)
	{
		var pivot = new GameObject(pivotName);
		pivot.transform.SetParent(transform, false);
		return pivot;
	}
}
