/*
 * Wraps the Supersonic rewarded-video agent behind one entry point, PlayAVideo, and reports start,
 * finish and failure through three public actions. PlayAVideo checks availability, optionally
 * saves a KeepState snapshot into MetaGame, records the screen location, blocks input and shows
 * either the real video or, in the editor, a fake popup. Provider callbacks set wasRewarded and
 * the placement, and the close callback or the fake popup's button ends in AdFinished, which
 * clears the saved state, restores input and raises OnAdFinished. One ad at a time is tracked
 * through the shared fields.
 */
using UnityEngine;

public class AdsManager : SingletonBehaviour<AdsManager>
{	
	//Actions:
	//Note that we send the provider name as param
	//because we know exactly who started/finished the ad, in case of failure.
	//In success, the rewarded placement may have more useful info
	
	public System.Action<string, string> OnAdStarted;
	public System.Action<bool, string, string> OnAdFinished; //wasReward, providerINFO, screenLocationInGame
	public System.Action<string, string> OnAdFail;


	/// <summary>
	/// Set to "Supersonic" by Initialize; used as the placement-name prefix and as the provider
	/// name passed to OnAdStarted and OnAdFail.
	/// </summary>
	string CurrentProviderName = string.Empty;
	string CurrentScreenLocation = string.Empty;

	/// <summary>
	/// Set only by the rewarded callback and read only when wasRewarded is true.
	/// </summary>
	SupersonicPlacement rewardedPlacement = null;
	private bool wasRewarded = false;
	/// <summary>
	/// Ensures this manager holds at most one increment of InputManager.ignoreCallbacks at a time.
	/// </summary>
	private bool isIgnoringInput = false;
	DefaultPopup fakeAdPopup;
	
	
	public bool showFakeAds = false;
	
	private void Start() 
	{
		Initialize();
	}
	
	public void Initialize() 
	{
		//In the editor we use fake ads
		showFakeAds = Application.isEditor;

		//Init the correct Type
		CurrentProviderName = "Supersonic";

		// The agent is started before rewarded video is initialized with the key and the
		// GameManager user ID, so GameManager must already exist.
		Supersonic.Agent.start();

		string userId = SingletonBehaviour<GameManager>.Instance.info.UserID;
		// Production key
		string key = "YOUR_SUPERSONIC_APP_KEY";
		Supersonic.Agent.initRewardedVideo(key, userId);		
	}

	/// <summary>
	/// Forwards app pause and resume to the agent.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus) {
			Supersonic.Agent.onPause();
		} else {
			Supersonic.Agent.onResume();
		}
	}

	
	/// <summary>
	/// Subscriptions are added here and removed in OnDisable with the same handlers, so a disabled
	/// manager ignores provider events.
	/// </summary>
	void OnEnable() {
		// Add Rewarded Video Events

		//Supersonic
		SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent;
		SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;
		SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
		SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
		SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
		SupersonicEvents.onVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
		SupersonicEvents.onVideoStartEvent += VideoStartEvent;
		SupersonicEvents.onVideoEndEvent += VideoEndEvent;
	}


	void OnDisable() {
		// Remove Rewarded Video Events

		//Supersonic
		SupersonicEvents.onRewardedVideoInitSuccessEvent -= RewardedVideoInitSuccessEvent;
		SupersonicEvents.onRewardedVideoInitFailEvent -= RewardedVideoInitFailEvent;
		SupersonicEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
		SupersonicEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
		SupersonicEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
		SupersonicEvents.onVideoAvailabilityChangedEvent -= VideoAvailabilityChangedEvent;
		SupersonicEvents.onVideoStartEvent -= VideoStartEvent;
		SupersonicEvents.onVideoEndEvent -= VideoEndEvent;
	}


	// Implement Rewarded Video Events

	void RewardedVideoInitSuccessEvent() {
		Debug.Log ("RewardedVideoInitSuccessEvent()");
	}
	
	void RewardedVideoInitFailEvent(SupersonicError error) {
		Debug.LogError ("Init rewarded video error: " + error.ToString());
	}

	void RewardedVideoAdOpenedEvent() {
		Debug.Log ("RewardedVideoAdOpenedEvent()");
	}
	
	/// <summary>
	/// Reads the reward state at close time: if the rewarded callback has already fired, the name
	/// becomes "Supersonic_" plus its placement name, otherwise just "Supersonic".
	/// </summary>
	void RewardedVideoAdClosedEvent() {
		Debug.Log ("RewardedVideoAdClosedEvent()");
		
		string usedPlacementName = CurrentProviderName;
		
		if (wasRewarded)
		{
			usedPlacementName += "_" + rewardedPlacement.getPlacementName();
		}
		
		AdFinished(usedPlacementName);
	}
	
	/// <summary>
	/// Shared end point for real and fake ads; OnAdFinished receives the location recorded by
	/// PlayAVideo, which is cleared afterwards.
	/// </summary>
	void AdFinished (string placementName)
	{
		//Set the temporary state to null to avoid duplicate rewards
		MetaGame.Instance.SetKeepStateData(null);
		
		StopIgnoringInput();
		
		if (this.OnAdFinished != null)
		{
			this.OnAdFinished(wasRewarded, placementName, CurrentScreenLocation);
		}
		
		CurrentScreenLocation = string.Empty;
	}
	
	void VideoAvailabilityChangedEvent(bool available) {
		Debug.Log ("VideoAvailabilityChangedEvent " + available);
	}
	
	
	void VideoStartEvent() {
		Debug.Log ("VideoStartEvent()");
	}

	void VideoEndEvent() {
		Debug.Log ("VideoEndEvent()");
	}

	/// <summary>
	/// Only records the result; the finish is signalled later by the close callback.
	/// </summary>
	void RewardedVideoAdRewardedEvent(SupersonicPlacement placement) {
		
		Debug.Log("On Video Finished.");
		Debug.Log("placement.getPlacementName() " + placement.getPlacementName());
		Debug.Log("placement.getRewardName() " + placement.getRewardName());
		Debug.Log("placement.getRewardAmount() " + placement.getRewardAmount());
		
		rewardedPlacement = placement;				
		wasRewarded = true;
	}
	

	public bool PlayAVideo(string screenLocation, KeepStateTypes keepStateType) 
	{		
		// In the editor showFakeAds bypasses the availability check entirely.
		if (!Supersonic.Agent.isRewardedVideoAvailable() && !showFakeAds)
		{
			if (this.OnAdFail != null)
			{
				this.OnAdFail(CurrentProviderName, screenLocation);
			}
			
			Debug.LogWarning("Video Not Available (supersonic). ScreenLocation: " + screenLocation);
						
			// The popup text depends on connectivity: NoAdsAvailable when connected,
			// NoInternetConnection otherwise.
			string reason = Translator.Instance.Translate( SingletonBehaviour<InternetConnectionMonitor>.Instance.IsConnected ? Translator.TranslatorKeys.NoAdsAvailable : Translator.TranslatorKeys.NoInternetConnection);
			
			SingletonBehaviour<UIManager>.Instance.InstantiateDefaultPopup(reason, Translator.Instance.Translate(Translator.TranslatorKeys.OK), null);
			
			return false;
		}
		
		// none means no state is saved for this ad.
		if (keepStateType != KeepStateTypes.none)
		{
			KeepStateBase keepState = KeepState.Create(keepStateType);
			
			keepState.save();
			
			MetaGame.Instance.SetKeepStateData(keepState.data);
		}
		
		//initialize values
		wasRewarded = false;
		CurrentScreenLocation = screenLocation;
		
		if (this.OnAdStarted != null)
		{
			this.OnAdStarted(CurrentProviderName, CurrentScreenLocation);
		}
		
		// Input stays blocked until AdFinished; the flag in IgnoreInput makes a repeated call
		// harmless.
		IgnoreInput();

		if (showFakeAds) 
		{
			// Closing this popup plays the part of both provider callbacks: it marks a reward and
			// finishes the ad.
			fakeAdPopup = SingletonBehaviour<UIManager>.Instance.InstantiateDefaultPopup("This is a fake ad for test pursoses", "Ok", FakeAdPopupClose);
		}
		else 
		{
			Debug.Log("Play Supersonic Video");
			
			Supersonic.Agent.showRewardedVideo();
		}

		return true;		
	}

	void FakeAdPopupClose() {
		wasRewarded = true;
		AdFinished("Fake Ad");
		
		// The popup is destroyed only after listeners have run through AdFinished.
		Destroy(fakeAdPopup.gameObject);
	}
	
	
	// helper method, so we call it from multiple places
	void IgnoreInput()
	{
		if (isIgnoringInput)
		{
			return;
		}
		
		// For example, a counter at 0 becomes 1 here and returns to 0 in StopIgnoringInput.
		SingletonBehaviour<InputManager>.Instance.ignoreCallbacks++;
		isIgnoringInput = true;
	}
	
	void StopIgnoringInput()
	{
		if (!isIgnoringInput)
		{
			return;
		}
		
		SingletonBehaviour<InputManager>.Instance.ignoreCallbacks--;
		isIgnoringInput = false;
	}
}
