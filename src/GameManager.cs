/*
 * Boots the game and holds the shared services that other code reaches through
 * GameManager.Instance. Awake creates the resources prefab, InstanceInfo and RaygunMediator. Start
 * starts Facebook where the platform needs it and launches the Initialize coroutine. That
 * coroutine loads config, loads MetaGame, adds the gameplay and social components to this object,
 * preloads resources and waits for social sign-in. It then restores saved state, or opens the main
 * menu or the tutorial match. The component properties stay null until Initialize reaches the line
 * that sets them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using UnityEngine.SocialPlatforms;

public class GameManager : SingletonBehaviour<GameManager> {

	public InstanceInfo info { get; private set; }
	public PhantasmMediator phantasmMediator { get; private set; }
	public RaygunMediator raygunMediator { get; private set; }
	public SocialController socialControl { get; private set; }
	public SocialMatchController socialMatchControl { get; private set; }
	public SignInToSocialOnBoot social { get; private set; }
	public Achievements achievements { get; private set; }
	public NotificationUses notifications { get; private set; }
	public ReplayKitMediator replayKit { get; private set; }

	[SerializeField] public string saveMetaGameKey; 
	[SerializeField] private GameObject cudlrPrefab;
	[SerializeField] private GameObject resourcesPrefab;
	[SerializeField] private GameObject resourceMonitorPrefab;

	/// <summary>
	/// info and raygunMediator exist from Awake on, before every component Initialize adds later.
	/// </summary>
	protected override void Awake(){
		base.Awake();
		Instantiate(resourcesPrefab);
		info = new InstanceInfo();
		raygunMediator = new RaygunMediator();
	}

	/// <summary>
	/// Facebook setup is asynchronous. FBActivateApp runs either now or from the Init callback, and
	/// Initialize starts in this same frame without waiting for it.
	/// </summary>
	private void Start(){
		if( PlatformSpecifics.HasToInitFB() ){
			// Connect to facebook
			if( FB.IsInitialized ){
				// Already initialized, signal an app activation App Event
				this.FBActivateApp();
			}
			else {
				FB.Init( () => {
					this.FBActivateApp();	
				} );
			}
		}
		StartCoroutine( Initialize() );
	}

	/// <summary>
	/// Only logs the deferred app-link URL; a null or empty Url logs a fixed message instead.
	/// </summary>
	void DeepLinkCallback(IAppLinkResult result){
        if (!String.IsNullOrEmpty(result.Url))
            Debug.Log("DeepLinkCallback: " + result.Url);
        else
            Debug.Log("DeepLinkCallback is Null or Empty");
    }

	/// <summary>
	/// Order matters: config must load before MetaGame, components and preloading read it, and the
	/// loader is destroyed only after WaitForSocialSignIn finishes.
	/// </summary>
	private IEnumerator Initialize(){
		// Reuses a LoadingController already in the scene, else instantiates the one under
		// Resources.
		LoadingController loaderObject = FindObjectOfType<LoadingController>();
		if( loaderObject == null ){
			var go = Instantiate( Resources.Load<GameObject>( "Prefabs/UI/LoadingController" ) );
			loaderObject = go.GetComponent<LoadingController>();
		}
		loaderObject.SetText( "Loading config...");
		yield return StartCoroutine( new ConfigPreloader().Load() );
		// MetaGame reads its save under saveMetaGameKey, and only after the config coroutine has
		// finished.
		MetaGame.Instance.Init(saveMetaGameKey);
		MetaGame.Instance.AttemptLoad();
	    MetaGame.Instance.TestAll();
		// Components are attached to this GameObject, so they share its DontDestroy/singleton
		// lifetime; each property is null before its line runs.
		gameObject.AddComponent<Quests>();
		gameObject.AddComponent<Phantasm>();
		phantasmMediator = gameObject.AddComponent<PhantasmMediator>();
		socialControl = gameObject.AddComponent<SocialController>();
		socialMatchControl = gameObject.AddComponent<SocialMatchController>();
		social = gameObject.AddComponent<SignInToSocialOnBoot>();
		achievements = gameObject.AddComponent<Achievements>();
		notifications = gameObject.AddComponent<NotificationUses>();
		loaderObject.SetText( "Processing...");
		yield return StartCoroutine(GameResources.Instance.PreLoad());

		// Camera size and position come from config, so they need ConfigPreloader to have
		// finished.
		Camera.main.orthographicSize = ConfigData.Instance.data.cameraOrthographicSize;
		Camera.main.transform.position = ConfigData.Instance.data.cameraPosition;
		yield return StartCoroutine(loaderObject.WaitForSocialSignIn( social ));
		Destroy( loaderObject.gameObject );

		GameObject resMon = Instantiate( resourceMonitorPrefab );
		resMon.transform.SetParent( SingletonBehaviour<UIManager>.Instance.highPriorityPopups.transform, false );
		GameObject replayKitObj = GameResources.Instance.CreateInstance(GameResourceName.replayKitPrefab);
		replayKit = replayKitObj.AddComponent<ReplayKitMediator>();
		SingletonBehaviour<AudioManager>.Instance.PlayMusic(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxThemeMusic), 0.2f, true);
		// When RestoreState returns true, neither the main menu nor the tutorial is created.
		if(!KeepState.RestoreState()){
			if( MetaGame.Instance.IsCompletedTutorial )
			{
				MainMenuUI.InstantiateScreen();

				// Auto sign-in is tried only when the user is not yet authenticated,
				// SocialController allows it, and the game runs outside the editor on a platform
				// other than Android.
				if(!Social.localUser.authenticated && SocialController.CanTryAutoSignIn && !Application.isEditor && Application.platform != RuntimePlatform.Android ){
					GameManager.Instance.socialControl.AttemptAuthenticate();
				}
			}
			else {
				Match.InstantiateNewMatch( StageManager.StageGroup.tutorial ) ;
			}
		}
	}

	/// <summary>
	/// pauseStatus false means the app resumed; each resume signals activation again. Platforms
	/// without Facebook return at once.
	/// </summary>
	private void OnApplicationPause( bool pauseStatus ){
		if( !PlatformSpecifics.HasToInitFB() ){
			return;
		}
		
		if( !pauseStatus ){
			// App resume
			if( FB.IsInitialized ){
				// Already initialized, signal an app activation App Event
				this.FBActivateApp();
			}
			else {
				FB.Init( () => {
					this.FBActivateApp();	
				} );
			}
		}
	}

	/// <summary>
	/// Deferred app-link data is delivered to DeepLinkCallback.
	/// </summary>
	private void FBActivateApp(){
		FB.ActivateApp();
		FB.Mobile.FetchDeferredAppLinkData(DeepLinkCallback);
	}

}
