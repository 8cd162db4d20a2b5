/*
 * Data types for enemies as read from configuration, plus the component that reports an enemy
 * weapon's contact with the player.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyWeaponData {
	public string textureName = null;
	public string prefabName = null;
	public float scale;
	public Vector3 offset;
	public float distance;
	public float initRotation;
	public bool rotateWithEnemy;
	public bool hitWithPlayerSword;
	public float damage;
}
public class EnemyWeapon : MonoBehaviour {
	public Enemy enemy;
	public EnemyWeaponData data;
	/// <summary>
	/// Only colliders tagged Player are forwarded; the owning enemy decides what the hit does.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other) {
		if (other.gameObject.CompareTag("Player")) {
			enemy.WeaponHit(other);
		}
	}
}

public class ShadowData {
	public string textureName;
	public Vector2 scale;
	public Vector2 offset;
}

public class EnemyData {
	/// <summary>
	/// The effective type is considerTypeAs when set, otherwise realType, so an enemy can be
	/// counted as another type.
	/// </summary>
	public string type { get { return considerTypeAs == null ? realType : considerTypeAs; } }
	public string textureName;
	public string prefabName;
	public string questIconPrefab;
	public int points;
	public float scale;
	public float health;
	public float recoverTimeAfterHit;
	public EnemyWeaponData weapon;
	public MovementData[] outOfGateMovements;
	public MovementData[] movements;
	public MovementData[] afterHitMovements;
	public float cameraDistance;
	public char code;
	public ShadowData shadow;
	public string[] lootDrop;
	public int lootChance;
	public float lootSeconds;
	public string[] tauntAnimations;
	public float summoiningSeconds = -1;
	public float invincibilitySecondsAfterSummoining = 0.25f;
	public float immobilitySecondsAfterSummoining = 1;

	public string hurtAudioName;
	public string killedAudioName;

	public string considerTypeAs;
	public string realType;
	public string isAltTypeOf;

	/// <summary>
	/// Matches either the effective type or the isAltTypeOf name. With realType "bat", no
	/// considerTypeAs and isAltTypeOf "bird", both "bat" and "bird" return true, while "bird" never
	/// matches an enemy whose isAltTypeOf is null.
	/// </summary>
	public bool isTypeOrAltType(string testType){
		if(testType == type) return true;
		if(isAltTypeOf != null && testType == isAltTypeOf) return true;
		return false;
	}
}
