using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One enemy of a config type (EnemyData). It is summoned where it is created, stays invincible and
/// still a moment after, leaves its gate with its out-of-gate movements and then loops its normal
/// movements. The player's sword and bullets take its health; a hit it survives gives it a
/// recovery time and its after-hit movements.
/// </summary>
public class Enemy : MonoBehaviour
{
	/// <summary>
	/// (enemy, byFinalAttack): raised once for each enemy killed.
	/// </summary>
	public static Action<Enemy, bool> OnEnemyKilled;

	public EnemyData data;
	public EnemyFactory factory;
	public Movement currentMovement;
	public EnemyWeapon weapon;
	public float health;

	float summonEndTime;
	float recoverEndTime;
	float moveAngle;
	bool dead;

	public bool IsSummoining()
	{
		return Time.time < summonEndTime;
	}

	/// <summary>
	/// Alive and out of its summoning: it touches the player and can be struck.
	/// </summary>
	public bool IsActive { get { return !dead && !IsSummoining(); } }

	/// <summary>
	/// Active and past both the invincibility after summoning and the recovery after a hit.
	/// </summary>
	public bool CanBeHurt
	{
		get { return IsActive && Time.time >= summonEndTime + data.invincibilitySecondsAfterSummoining && Time.time >= recoverEndTime; }
	}

	/// <summary>
	/// Awake runs inside AddComponent, before the factory calls Init.
	/// </summary>
	void Awake()
	{
		currentMovement = gameObject.AddComponent<Movement>();
		currentMovement.player = SingletonBehaviour<Match>.Instance.player;
	}

	/// <summary>
	/// A gate enemy (fromGate) leaves along angle with its outOfGate movements; a negative
	/// summoiningSeconds takes the config default.
	/// </summary>
	public void Init(EnemyData _data, bool fromGate, float angle)
	{
		data = _data;
		health = data.health;
		moveAngle = angle;
		summonEndTime = Time.time + (data.summoiningSeconds < 0 ? ConfigData.Instance.data.defaultSummoiningSeconds : data.summoiningSeconds);

		// Player bullets find the enemy through a trigger on this object.
		if (GetComponent<Collider2D>() == null)
		{
			gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
		}

		CreateShadow();
		CreateWeapon();
		StartCoroutine(Appear(fromGate));
	}

	IEnumerator Appear(bool fromGate)
	{
		while (Time.time < summonEndTime + data.immobilitySecondsAfterSummoining)
		{
			yield return null;
		}

		// A hit during the wait may already have started the after-hit movements.
		if (dead || currentMovement.IsMoving) yield break;

		if (fromGate && data.outOfGateMovements != null)
		{
			currentMovement.Move(data.outOfGateMovements, moveAngle, false, Walk);
		}
		else
		{
			Walk();
		}
	}

	void Walk()
	{
		if (!dead && data.movements != null)
		{
			currentMovement.Move(data.movements, moveAngle, true, null);
		}
	}

	void CreateShadow()
	{
		if (data.shadow == null || data.shadow.textureName == null) return;

		GameObject shadow = SingletonBehaviour<GameResources>.Instance.InstantiateFromTexture(data.shadow.textureName);
		shadow.name = "Shadow";
		shadow.transform.SetParent(transform, false);
		shadow.transform.localScale = new Vector3(data.shadow.scale.x, data.shadow.scale.y, 1);
		shadow.transform.localPosition = new Vector3(data.shadow.offset.x, data.shadow.offset.y, 0);
		Vector3 p = shadow.transform.position;
		shadow.transform.position = new Vector3(p.x, p.y, ConfigData.Instance.data.shadowCameraDistance);
	}

	void CreateWeapon()
	{
		EnemyWeaponData weaponData = data.weapon;
		if (weaponData == null) return;

		GameObject go = weaponData.prefabName != null
			? SingletonBehaviour<GameResources>.Instance.CreateInstanceByName(weaponData.prefabName)
			: SingletonBehaviour<GameResources>.Instance.InstantiateFromTexture(weaponData.textureName);
		go.name = "Weapon";
		go.transform.SetParent(transform, false);
		go.transform.localScale = new Vector3(weaponData.scale, weaponData.scale, weaponData.scale);
		if (go.GetComponent<Collider2D>() == null)
		{
			go.AddComponent<CircleCollider2D>().isTrigger = true;
		}

		weapon = go.AddComponent<EnemyWeapon>();
		weapon.enemy = this;
		weapon.data = weaponData;
		PlaceWeapon();
	}

	void Update()
	{
		if (weapon != null) PlaceWeapon();
	}

	/// <summary>
	/// The weapon sits distance away from offset at initRotation degrees; with rotateWithEnemy the
	/// angle also follows the direction the enemy moves.
	/// </summary>
	void PlaceWeapon()
	{
		EnemyWeaponData weaponData = data.weapon;
		Vector2 v = currentMovement.movementVector;
		float angle = weaponData.initRotation;
		if (weaponData.rotateWithEnemy && (v.x != 0 || v.y != 0))
		{
			angle += Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
		}

		weapon.transform.localPosition = weaponData.offset + new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0) * weaponData.distance;
		weapon.transform.localRotation = Quaternion.Euler(0, 0, angle);
	}

	/// <summary>
	/// EnemyWeapon forwards its trigger contacts with the player. A weapon hitWithPlayerSword meets
	/// the sword of a dashing player and does no harm then.
	/// </summary>
	public void WeaponHit(Collider2D other)
	{
		Player player = other.gameObject.GetComponent<Player>();
		if (player == null || !IsActive || data.weapon.damage == 0) return;
		if (data.weapon.hitWithPlayerSword && player.IsDashing) return;

		player.Hurt(data.weapon.damage, gameObject.name, true);
	}

	/// <summary>
	/// force ignores the invincibility after summoning and the recovery after a hit.
	/// </summary>
	public void Hurt(eHurtType hurtType, float amount, bool force)
	{
		if (dead || (!force && !CanBeHurt)) return;

		health -= amount;
		if (health <= 0)
		{
			Die(hurtType);
			return;
		}

		PlaySound(data.hurtAudioName);
		recoverEndTime = Time.time + data.recoverTimeAfterHit;

		if (data.afterHitMovements != null)
		{
			// The angle given is away from the player, for outOfGate-type steps.
			Vector3 away = transform.position - SingletonBehaviour<Match>.Instance.player.transform.position;
			currentMovement.Stop();
			currentMovement.Move(data.afterHitMovements, Mathf.Atan2(away.y, away.x) * Mathf.Rad2Deg, false, Walk);
		}
	}

	void Die(eHurtType hurtType)
	{
		dead = true;
		health = 0;
		currentMovement.Stop();

		PlaySound(data.killedAudioName);
		DropLoot();

		// Sword and final attack kills score through the player's combo.
		if (hurtType != eHurtType.slash && hurtType != eHurtType.finalAttack && data.points > 0)
		{
			ComboTexts.Instance.CreatePointsText(transform.position, data.points, ScoreType.Enemy);
		}

		if (OnEnemyKilled != null)
		{
			OnEnemyKilled(this, hurtType == eHurtType.finalAttack);
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// lootChance is a percentage; an empty or "null" entry of lootDrop drops nothing.
	/// </summary>
	void DropLoot()
	{
		if (data.lootDrop == null || data.lootDrop.Length == 0 || UnityEngine.Random.Range(0, 100) >= data.lootChance) return;

		string lootType = data.lootDrop[UnityEngine.Random.Range(0, data.lootDrop.Length)];
		if (string.IsNullOrEmpty(lootType) || lootType == "null") return;

		SingletonBehaviour<Match>.Instance.lootFactory.Create(lootType, data.lootSeconds > 0 ? Time.time + data.lootSeconds : 0, transform.position);
		SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxLootAppear));
	}

	static void PlaySound(string audioName)
	{
		if (audioName == null) return;

		AudioClip clip = SingletonBehaviour<GameResources>.Instance.GetAudioClipByName(audioName);
		if (clip != null) SingletonBehaviour<AudioManager>.Instance.PlaySound(clip);
	}

	void OnDestroy()
	{
		factory.elements.Remove(this);
	}
}
