using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class LootData {
	public string prefabName;		// The prefab that this loot references and will be instantiated for display
	public string questIconPrefab;	// Displaying the icon for this loot in the quest UI

	// "textureName" is no longer supported. The code is left in here in case it happens to get used again. I don't think we want to have texture and models
	// simultaneously. But if we do, then we'll need to add more information about how to instantiate a texture object in "SpawnGameObjectFromLootDataHelper()"
	public string textureName;		// The texture name to display this Loot

	// Rest of the items are the same as a normal enemy display
	public float scale;		// Scale the texture/model by this much
	public int points;
	public float cameraDistance;
	public char code;
	public MovementData[] movements;
	public string type;
}

public class Loot : MonoBehaviour {
	
    public static Action<LootData> OnLootCollected;

	public LootData data;
	public Movement currentMovement;
	public float dissapearAt;
	public LootFactory factory;
	private bool alreadyCollected = false;
    /// <summary>
    /// In the last second before dissapearAt the renderers flash, on two frames and off two.
    /// </summary>
    void Update() {
        if(dissapearAt != 0) {
            if(dissapearAt - Time.time < 1) {
                Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
                foreach(Renderer r in renderers) {
                    r.enabled = Time.frameCount % 4 < 2;
                }
            }
            if(Time.time >= dissapearAt) {
                Destroy(gameObject);
            }
        }
    }
    void OnTriggerEnter2D(Collider2D other) {
		// Guards against a second trigger scoring the same loot twice before it is destroyed.
		if(alreadyCollected) {
			return;
		}
        if(other.gameObject.CompareTag("Player") || other.gameObject.CompareTag("Thief")) {
			alreadyCollected = true;
            if(OnLootCollected != null) {
                OnLootCollected(data);
            }
            ComboTexts.Instance.CreatePointsText(gameObject.transform.position, data.points, ScoreType.Treasure);
            // A thief pulls the loot toward the player before it is destroyed; the player destroys
            // it at once.
            if (other.gameObject.CompareTag("Thief")) {
                if(currentMovement != null) {
                    currentMovement.Stop();
                }
                StartCoroutine(CollectingCoroutine());
            } else {
                Destroy(gameObject);
            }

        }
    }
    IEnumerator CollectingCoroutine() {
        // This is a temporary fix to make the player see the thief collect the item
        {	// Change loot to a 3D model. The feature to have things come to the player is broken. This code is a bandaid fix
            float progress = 0;
            float duration = 0.25f;
            // Each frame lerps by a growing fraction, so the loot reaches the player in about 0.25
            // seconds.
            while(progress < 1f) {
                gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, Match.Instance.player.gameObject.transform.position, progress);
                progress += Time.deltaTime * (1f / duration);
                yield return null;
            }
        }
        Destroy(gameObject);
    }
    /// <summary>
    /// Plays the collect sound on every destroy, expiry included, and removes the loot from its
    /// factory list.
    /// </summary>
    void OnDestroy() {
		if(AudioManager.HasInstance) {
			AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxLootCollect));
		}
        factory.elements.Remove(this);
    }
    static public Dictionary<char, string> lootCodes;
    /// <summary>
    /// The code table is built once from config and cached; a code not in config throws
    /// KeyNotFoundException.
    /// </summary>
    public static string getLootName(char _code) {
        if(lootCodes == null) {
            lootCodes = new Dictionary<char, string>();
            foreach(var item in ConfigData.Instance.data.lootTypes) {
                LootData d = item.Value;
                lootCodes[d.code] = item.Key;
            }
        }
        return lootCodes[_code];
    }
}
