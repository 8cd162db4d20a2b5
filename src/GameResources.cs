/*
 * Maps GameResourceName and GameResourceAudioName values to the prefabs and audio clips set in the
 * inspector arrays. PreLoad, run during GameManager's start-up, fills the lookup dictionaries and
 * logs duplicate and missing entries. It builds the string-to-enum tables, then instantiates and
 * destroys every enemy, loot, powerup and fx prefab once, yielding whenever a batch passes 0.1 s
 * of real time. The CreateInstance family resolves by enum, by enum name or by string, falling
 * back to a Resources path. Update forces a garbage collection every 1800 frames. OnEnable keeps
 * the object across scene loads and takes the sibling GameResourcesTextures used for sprite
 * objects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameResources : SingletonBehaviour<GameResources> {

	[Serializable] public struct PrefabData {
		public GameResourceName resource;
		public GameObject prefab;
	}

	[Serializable] public class AudioData {
		public GameResourceAudioName resource;
		public AudioClip clip;
	}

	[SerializeField] private PrefabData[] bears;
	[SerializeField] private PrefabData[] menuBears;
	[SerializeField] private PrefabData[] trails;
	[SerializeField] private PrefabData[] menuTrails;
	[SerializeField] private PrefabData[] enemies;
	[SerializeField] private PrefabData[] loot;
	[SerializeField] private PrefabData[] powerup;
	[SerializeField] private PrefabData[] fx;
	[SerializeField] private PrefabData[] popups;
	[SerializeField] private PrefabData[] questIcons;
	[SerializeField] private PrefabData[] stageIcons;
	[SerializeField] private PrefabData[] other;
	[SerializeField] private AudioData[] clipsData;	
	/// <summary>
	/// Filled by PreLoad; the none key is present and maps to null.
	/// </summary>
	private Dictionary<GameResourceName, GameObject> prefabs = new Dictionary<GameResourceName, GameObject>();
	/// <summary>
	/// Keyed by each enum value's ToString(); empty until PreLoad runs, so HasPrefab and
	/// CreateInstanceByName see nothing before then.
	/// </summary>
	private Dictionary<string, GameResourceName> prefabStrings = new Dictionary<string, GameResourceName>();
	private Dictionary<GameResourceAudioName, AudioClip> audioClips = new Dictionary<GameResourceAudioName, AudioClip>();
	private Dictionary<string, GameResourceAudioName> audioClipStrings = new Dictionary<string, GameResourceAudioName>();
	/// <summary>
	/// Starts at 0, so the first forced collection happens once frameCount passes 1800.
	/// </summary>
	private int lastCollectedFrame;
	private const int maxCollectFrames = 1800;

	private GameResourcesTextures textures;

	public void GarbageCollect() {
		GC.Collect();
		lastCollectedFrame = Time.frameCount;
	}

	public void Update(){
		// Example: last collected at frame 200, the next forced collection runs at frame 2001, the
		// first frame greater than 2000.
		if( Time.frameCount > lastCollectedFrame + maxCollectFrames ){
			GarbageCollect();
		}
	}

	/// <summary>
	/// On a duplicate resource, the first prefab is kept and each later one is logged and skipped.
	/// </summary>
	private void AddDataToPrefabs( PrefabData[] data ){
		foreach( var d in data ){
			if( prefabs.ContainsKey( d.resource ) ){
				Debug.LogError( "Prefabs already contains data for resource: " + d.resource.ToString() );
			}
			else {
				prefabs.Add( d.resource, d.prefab );
			}
		}
	}

	public System.Collections.IEnumerator PreLoad(){
		prefabs.Clear();
		// none is stored explicitly as null so CreateInstance(none) takes the null-prefab branch.
		// Any inspector entry that uses none is then logged as a duplicate.
		prefabs[GameResourceName.none] = null;
		AddDataToPrefabs( bears );
		AddDataToPrefabs( menuBears );
		AddDataToPrefabs( trails );
		AddDataToPrefabs( menuTrails );
		AddDataToPrefabs( enemies );
		AddDataToPrefabs( loot );
		AddDataToPrefabs( powerup );
		AddDataToPrefabs( fx );
		AddDataToPrefabs( popups );
		AddDataToPrefabs( questIcons );
		AddDataToPrefabs( stageIcons );
		AddDataToPrefabs( other );

		audioClips.Clear();
		audioClips[GameResourceAudioName.none] = null;
		foreach(var clipData in clipsData){
			// Dictionary.Add throws ArgumentException on a repeated audio resource, including any
			// entry set to none, because none was inserted above.
			audioClips.Add(clipData.resource, clipData.clip);
		}

		// Each enum value except none must have a clip; a gap is only logged here, and
		// GetAudioClip throws for it later.
		foreach( GameResourceAudioName gameResAudio in Enum.GetValues(typeof(GameResourceAudioName)) ){
			if( gameResAudio == GameResourceAudioName.none ){
				continue;
			}
			// The indexer overwrites instead of throwing, so calling PreLoad again does not fail
			// on these string tables.
			audioClipStrings[ gameResAudio.ToString() ] = gameResAudio;
			if( !audioClips.ContainsKey( gameResAudio ) ){
				Debug.LogError("audioClip missing for " + gameResAudio );
			}
		}

		foreach( GameResourceName gameRes in Enum.GetValues(typeof(GameResourceName)) ){
			if( gameRes == GameResourceName.none ){
				continue;
			}
			prefabStrings[ gameRes.ToString() ] = gameRes;
			if( !prefabs.ContainsKey( gameRes ) ){
				Debug.LogError( "prefab missing for " + gameRes );
			}
		}

		// Only enemies, loot, powerup and fx are warmed; the other arrays are not instantiated
		// here.
		List<GameResourceName> preLoadList = new List<GameResourceName>();
		// predefined preload list. Things in this list are created at the start of the game and destroyed right away, just to see if pre-loading helps with dynamically loading resources
		foreach( PrefabData data in enemies ){
			preLoadList.Add( data.resource );
		}
		foreach( PrefabData data in loot ){
			preLoadList.Add( data.resource );
		}
		foreach( PrefabData data in powerup ){
			preLoadList.Add( data.resource );
		}
		foreach( PrefabData data in fx ){
			preLoadList.Add( data.resource );
		}

		// Lets one frame pass before the warm-up loop starts.
		yield return null;
		float latestYieldReturn = Time.realtimeSinceStartup;
		foreach( GameResourceName gameRes in preLoadList ){
			GameObject go = CreateInstance(gameRes);
			go.transform.SetParent( GameManager.Instance.transform );
			Destroy( go );
			// Yields once more than 0.1 s of real time has passed since the last yield, spreading
			// the instantiations over several frames.
			if( Time.realtimeSinceStartup - latestYieldReturn > 0.1f ){
				latestYieldReturn = Time.realtimeSinceStartup;
				yield return null;
			}
		}
	}

	/// <summary>
	/// An unloadable path is logged, and a Prefabs/MissingAsset instance is returned in its place.
	/// </summary>
	private GameObject CreateInstanceFromFilename(string filename) {
		var fileResource = Resources.Load<GameObject>( filename );
		if( fileResource == null ){
			Debug.LogError("CreateInstanceFromFilename: missing filename or something's wrong with it: "+filename);
			var fb = Resources.Load<GameObject>( "Prefabs/MissingAsset" );
			return Instantiate(fb);
		}
		return Instantiate(fileResource);
	}

	/// <summary>
	/// Returns null, after logging, both for a key PreLoad never added and for a key mapped to
	/// null, such as none.
	/// </summary>
	public GameObject CreateInstance( GameResourceName name ){
		if( !prefabs.ContainsKey( name ) ){
			Debug.LogError("missing game resource prefab: "+name);
			return null;
		}
		var prefab = prefabs[ name ];
		if( prefab == null ){
			Debug.LogError("null game resource for prefab: "+name);
			return null;
		}
		return Instantiate( prefab );
	}

	/// <summary>
	/// The name has to resolve to a non-null prefab, since the result's transform is used directly.
	/// </summary>
	public GameObject CreateInstance( GameResourceName name, Vector3 pos ){
		var go = CreateInstance( name );
		go.transform.position = pos;
		return go;
	}

	/// <summary>
	/// An unmatched name resolves to none, so this logs and returns null.
	/// </summary>
	public GameObject CreateInstanceByEnumName( string enumName ){
		GameResourceName gameResourceName = GetGameResourceEnumByName(enumName);
		return CreateInstance( gameResourceName );
	}

	/// <summary>
	/// A string that is not an enum name is treated as a full, case-sensitive Resources path.
	/// </summary>
	public GameObject CreateInstanceByName(string name) {
		if( !prefabStrings.ContainsKey( name ) ){
			Debug.LogError("CreateInstanceByName: missing game resource prefab: "+ name+". Trying to instantiate without preprocessing (requires full path, case sensitive)");
			return CreateInstanceFromFilename(name);
		}
		return CreateInstance( prefabStrings[ name ] );
	}

	/// <summary>
	/// True only for enum names, and only after PreLoad has filled prefabStrings.
	/// </summary>
	public bool HasPrefab( string name ){
		return prefabStrings.ContainsKey( name );
	}

	/// <summary>
	/// Creates a new empty GameObject and gives it a SpriteRenderer through the textures component
	/// taken in OnEnable.
	/// </summary>
	public GameObject InstantiateFromTexture(string _textureName) {
		GameObject inst = new GameObject();
		textures.ChangeSprite(inst,_textureName);
		return inst;
	}

	/// <summary>
	/// Linear scan with an ordinal, case-sensitive comparison; returns none when no value matches.
	/// </summary>
	public GameResourceName GetGameResourceEnumByName( string name ){
		foreach( GameResourceName gameResource in Enum.GetValues( typeof(GameResourceName) ) ){
			if( gameResource.ToString() == name ){
				return gameResource;
			}
		}
		return GameResourceName.none;
	}

	/// <summary>
	/// Throws for none, for a missing key and for a null clip.
	/// </summary>
	public AudioClip GetAudioClip(GameResourceAudioName gameResourceAudioName) {
		if(audioClips.ContainsKey(gameResourceAudioName) && audioClips[gameResourceAudioName] != null){
			return audioClips[gameResourceAudioName];
		}
		throw new Exception("cant find audioClip for  " + gameResourceAudioName);
	}

	/// <summary>
	/// Returns null for an unknown name, but throws through GetAudioClip when the name is known and
	/// has no clip.
	/// </summary>
	public AudioClip GetAudioClipByName(string name) {
		foreach( GameResourceAudioName audioClipResource in Enum.GetValues( typeof(GameResourceAudioName) ) ){
			if( audioClipResource.ToString() == name ){
				return GetAudioClip(audioClipResource);
			}
		}
		return null;
	}

	/// <summary>
	/// Runs on every enable, taking the textures component again each time.
	/// </summary>
	private void OnEnable() {
        DontDestroyOnLoad(gameObject);
		textures = GetComponent<GameResourcesTextures>();		
	}
}
