using UnityEngine;

public class LootFactory {
    GameObject lootContainer = null;
    public MonoBehaviourList<Loot> elements = new MonoBehaviourList<Loot>();

    public LootFactory(Transform parentObject) {
        lootContainer = new GameObject("Loot");
        lootContainer.transform.parent = parentObject;
    }

	// With the new Loot Data, we can generate either a texture OR a game object (like an enemy) - Loot will either have
	// a textureName or a prefab name to load our data
    public Loot Create(string _type, float _dissapear_at, Vector2 _position) {
        // The type must exist in config or this throws.
        LootData lootData = ConfigData.Instance.data.lootTypes[_type];
        GameObject go = null;
        if(lootData.prefabName != null) {
            go = GameResources.Instance.CreateInstanceByName(lootData.prefabName);
        } else {
			Debug.LogError("textureName no longer supported on LOOT. Loot type '" + _type + "' texture name '" + lootData.textureName + "'");
            go = GameResources.Instance.InstantiateFromTexture(lootData.textureName);
            go.gameObject.AddComponent<PolygonCollider2D>();
        }
        // The tag is set on the spawned object itself for anything that looks up loot by tag.
        go.tag = "Loot";

        go.name = "Loot " + _type;
        go.transform.parent = lootContainer.transform;
        go.transform.localScale = new Vector3(lootData.scale, lootData.scale, lootData.scale);
        // z is taken from cameraDistance, which sets how far the loot sits from the camera.
        go.transform.position = new Vector3(_position.x, _position.y, lootData.cameraDistance);
        Loot l = go.AddComponent<Loot>();
        l.data = lootData;
		// data is the shared config object, so writing type here changes it for every loot of this
		// type.
		l.data.type = _type;
        l.factory = this;
        l.dissapearAt = _dissapear_at;
        // Registered here and removed in Loot.OnDestroy, so the list holds only live loot.
        elements.Add(l);
        // movement setup
        if(lootData.movements != null) {
            l.currentMovement = go.AddComponent<Movement>();
            l.currentMovement.player = Match.Instance.player;
			// Movement starts with the first entry and gets the player reference it may follow.
			l.currentMovement.Move(lootData.movements, 0, true, null);
        }
        return l;
    }
}
