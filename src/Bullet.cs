/*
 * Drives one bullet whose data and factory BulletFactory.Create sets, moving it along a Movement
 * that Awake attaches. A player bullet, or one reflected off a player whose data allows it,
 * damages enemies. Any other bullet hurts or halts the player, or is turned back. OnDestroy
 * releases the managed audio source, stops the movement and leaves the factory's list.
 */
using UnityEngine;

public class Bullet : MonoBehaviour 
{
	public BulletData data;
	public Movement currentMovement;
	public BulletFactory factory;
	public AudioSource audioSource;

	private bool wasConvertedToPlayerBullet;

	void Awake()
	{
		currentMovement = gameObject.AddComponent<Movement>();
		currentMovement.stepInitCallBack = MovementStepInitCallback;

		// A Match instance must exist when the bullet is created.
		currentMovement.player = SingletonBehaviour<Match>.Instance.player;
	}

	public void MovementStepInitCallback(MovementData _m)
	{
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if(data.isPlayerBullet || wasConvertedToPlayerBullet)
		{
			if(other.gameObject.CompareTag("Enemy"))
			{
				Enemy enemy = other.gameObject.GetComponent<Enemy>();
				// Enemies with no health left, or for which IsSummoining returns true, are passed
				// through, so the bullet is not spent on them.
				if(enemy.health > 0 && enemy.IsSummoining() == false)
				{
					enemy.Hurt(eHurtType.playerBullet, 1, false);

					SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxEnemyHitSpecial));

					if(data.destroyOnHit)
						DestroySelf();
				}
			}
		}
		else if(other.gameObject.CompareTag("Player"))
		{
			Player player = other.gameObject.GetComponent<Player>();

			if(player.data.reflectBullets && data.canBeReflected)
			{
				// Conversion comes first, so the reversed bullet already counts as a player bullet
				// on its next contact and can hit enemies.
				TurnIntoPlayerBullet();
				InvertDirection();
			}
			else
			{
				if(data.haltsPlayerMovement)
					player.HaltMovement();

				if(data.damage != 0)
					player.Hurt(data.damage, gameObject.name, true);

				if (data.destroyOnHit) 
				{
					DestroySelf ();
				} 
				else if (data.onHitMovements != null) 
				{
					currentMovement.Move (data.onHitMovements, 0f, false, () => 
						{
							DestroySelf ();
						});
				}
			}
		}
	}

	public void DestroySelf()
	{
		Destroy (gameObject);
	}

	void OnDestroy()
	{
		if (audioSource != null) 
		{
			SingletonBehaviour<AudioManager>.Instance.RemoveManagedAudioSource (audioSource);
		}

		if (currentMovement!=null) 
		{
			currentMovement.Stop ();
		}
		factory.elements.Remove(this);
	}

	void TurnIntoPlayerBullet()
	{
		wasConvertedToPlayerBullet = true;
		SetPlayerBulletComponents ();
	}

	void InvertDirection()
	{
		MovementData[] movements = new []
		{
			new MovementData()
		};
		MovementData m = movements[0];
		// Reverses the heading: a movement vector of (0, 1) is 90°, so the new angle is 270°. The
		// bullet flies back at the same speed for 5 seconds, then destroys itself.
		m.angle      = 180 + (Mathf.Atan2 (currentMovement.movementVector.y, currentMovement.movementVector.x) * Mathf.Rad2Deg);
		m.speed      = currentMovement.data.speed;
		m.seconds    = 5f;
		m.canLeaveArena = true;
		m.type       = "fixedDirection";

		currentMovement.Move(movements, 0f, false, () => 
			{
				DestroySelf();
			});

		RotateGraphic();
	}

	public void RotateGraphic()
	{
		if(data.rotateWithMovement)
		{
			// Subtracting 90 makes a heading of 90° (moving up) give rotation 0, and a heading of
			// 0° (moving right) give -90.
			float angle = Mathf.Atan2(currentMovement.movementVector.y, currentMovement.movementVector.x) * Mathf.Rad2Deg - 90;
			transform.rotation = Quaternion.Euler (0, 0, angle);
		}
	}

	public void SetPlayerBulletComponents()
	{
		var go = gameObject;

		// Unity sends trigger messages only when at least one of the two colliders has a
		// Rigidbody2D, so one is added if missing.
		if (go.GetComponent<Rigidbody2D>() == null)
		{
			var rigidBody = go.AddComponent<Rigidbody2D>();
			rigidBody.isKinematic = false;
			rigidBody.gravityScale = 0f;
			rigidBody.mass = 1f;
			rigidBody.drag = 100f;
			rigidBody.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
		}

		CircleCollider2D collider = go.GetComponent<CircleCollider2D>();
		if(collider != null) collider.isTrigger = true;
	}
}
