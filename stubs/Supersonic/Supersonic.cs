// Stand-in for the Supersonic rewarded-video ads SDK: a video is always available; showing it raises opened, rewarded and closed over the next frames.
using System;
using System.Collections;
using UnityEngine;

public class Supersonic
{
	public static readonly Supersonic Agent = new Supersonic();

	static SupersonicPlayer player;

	public void start() {}
	public void onPause() {}
	public void onResume() { Debug.Log("Supersonic: resume"); }

	/// <summary>Raises init success, then availability true.</summary>
	public void initRewardedVideo(string appKey, string userId)
	{
		// Both events are raised at once and the app key and user id are ignored; the real SDK
		// initializes asynchronously and may report failure.
		SupersonicEvents.onRewardedVideoInitSuccessEvent();
		SupersonicEvents.onVideoAvailabilityChangedEvent(true);
	}

	public bool isRewardedVideoAvailable()
	{
		// Always true here, while the real SDK answers whether a video is loaded and ready to
		// show.
		return true;
	}

	/// <summary>Next frame: opened, video start; the frame after: video end, rewarded, closed.</summary>
	public void showRewardedVideo()
	{
		if(player == null) {
			var go = new GameObject("SupersonicVideo");
			UnityEngine.Object.DontDestroyOnLoad(go);
			player = go.AddComponent<SupersonicPlayer>();
		}
		player.StartCoroutine(player.Play());
	}
}

/// <summary>Runs the shown video over frames.</summary>
public class SupersonicPlayer : MonoBehaviour
{
	internal IEnumerator Play()
	{
		yield return null;
		SupersonicEvents.onRewardedVideoAdOpenedEvent();
		SupersonicEvents.onVideoStartEvent();
		yield return null;
		SupersonicEvents.onVideoEndEvent();
		SupersonicEvents.onRewardedVideoAdRewardedEvent(new SupersonicPlacement("DefaultRewardedVideo", "Virtual Item", 1));
		SupersonicEvents.onRewardedVideoAdClosedEvent();
	}
}

public static class SupersonicEvents
{
	public static Action onRewardedVideoInitSuccessEvent = delegate {};
	public static Action<SupersonicError> onRewardedVideoInitFailEvent = delegate {};
	public static Action onRewardedVideoAdOpenedEvent = delegate {};
	public static Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent = delegate {};
	public static Action onRewardedVideoAdClosedEvent = delegate {};
	public static Action<bool> onVideoAvailabilityChangedEvent = delegate {};
	public static Action onVideoStartEvent = delegate {};
	public static Action onVideoEndEvent = delegate {};
}

public class SupersonicPlacement
{
	readonly string placementName, rewardName;
	readonly int rewardAmount;

	public SupersonicPlacement(string placementName, string rewardName, int rewardAmount)
	{
		this.placementName = placementName;
		this.rewardName = rewardName;
		this.rewardAmount = rewardAmount;
	}

	public string getPlacementName() { return placementName; }
	public string getRewardName() { return rewardName; }
	public int getRewardAmount() { return rewardAmount; }
}

public class SupersonicError { }
