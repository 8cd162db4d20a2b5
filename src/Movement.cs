/*
 * Moves a game object through a sequence of steps, each described by a MovementData record. Move
 * starts a coroutine that calls Init once per step, then calls UpdateMovement every frame until it
 * returns false or a border hit ends the step, then advances to the next step, wrapping round when
 * looping, and finally runs the callback. Init picks the speed, direction and end time and fires
 * one-off spawns and effects; UpdateMovement moves the object, handles blinking, teleporting,
 * arena clamping and an orbiting offset, and reports whether the step goes on. The static
 * initTimer, set by Reinit, is a time origin shared by all instances so synchronized steps end
 * together, and losing a life pauses movement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Movement : MonoBehaviour
{
	public MovementData data;
	
	/// <summary>
	/// Transform position when the step starts; its z is kept on every frame and it is the origin
	/// for the travel-distance limit.
	/// </summary>
	private Vector3 initPosition;
	private float angle;
	/// <summary>
	/// Absolute time at which the current step ends; zero means the step has no time limit.
	/// </summary>
	private float waitUntil;
	/// <summary>
	/// Orbit angle in radians for the secondary rotation; it is not reset between steps.
	/// </summary>
	private float secondaryAngle;
	/// <summary>
	/// Moves toward desiredSpeed at data.acceleration units per second; with zero acceleration Init
	/// sets it equal to desiredSpeed.
	/// </summary>
	private float currentSpeed;
	private float desiredSpeed;
	/// <summary>
	/// Makes the teleport happen only once per step.
	/// </summary>
	private bool alreadyTeleported;
	private float startedAt;
	public Action<MovementData> stepInitCallBack;

	public Player player;
	public Vector2 movementVector { get; private set; }
	/// <summary>
	/// Position on the main path before the secondary offset; keeping it apart from the transform
	/// stops the orbit offset from adding up frame after frame.
	/// </summary>
	public Vector2 position;

	private bool paused;
	/// <summary>
	/// Set by a border hit when forceNextMoveOnBorderHit is on; the coroutine loop reads it to end
	/// the current step early.
	/// </summary>
	private bool forceFinishMovement;

	private IEnumerator moveCoroutine;

	/// <summary>
	/// Shared by every instance as the reference time for synch; see Reinit.
	/// </summary>
	static float initTimer;

	private void Pause()
	{
		this.paused = true;
	}

	private void Unpause()
	{
		this.paused = false;
	}

	void Awake()
	{
		// Paired with the unsubscribe in OnDestroy.
		SingletonBehaviour<Match>.Instance.player.OnLiveLost += Pause;
	}

	/// <summary>
	/// Sets up one step: resets timers, picks speed and direction, runs spawns and instant effects,
	/// then notifies stepInitCallBack. The _angle argument is used only by outOfGate.
	/// </summary>
	public void Init(MovementData _data, float _angle)
	{
		this.data = _data;

		startedAt = Time.time;
		waitUntil = 0.0f;
		alreadyTeleported = false;
		this.initPosition = transform.position;
		// randomExtraSpeed holds a min and max; speed 3 with range (0, 2) gives a desired speed
		// from 3 to 5.
		this.desiredSpeed = this.data.speed + UnityEngine.Random.Range(this.data.randomExtraSpeed.x, this.data.randomExtraSpeed.y); 

		// With nonzero acceleration currentSpeed keeps its value from the previous step and ramps
		// from there.
		if(this.data.acceleration == 0f) this.currentSpeed = this.desiredSpeed;

		if(this.data.seconds != 0) this.waitUntil = Time.time + this.data.seconds;
		// Overrides seconds and moves the end time up to the next multiple of synch counted from
		// initTimer; with synch 2, initTimer 10 and now 13.5, elapsed 3.5 % 2 = 1.5, so waitUntil
		// = 13.5 + 2 - 1.5 = 15.
		if(this.data.synch != 0) this.waitUntil = Time.time + this.data.synch - (Time.time - initTimer) % this.data.synch;

		if(this.data.createBulletsAtStart != null)
			foreach(string _typeBullet in this.data.createBulletsAtStart)
				SingletonBehaviour<Match>.Instance.bulletFactory.Create(_typeBullet, this.gameObject.transform.position);

		if(this.data.createEnemiesAtStart != null)
			foreach(string _typeEnemy in this.data.createEnemiesAtStart)
				SingletonBehaviour<Match>.Instance.enemyFactory.Create(_typeEnemy, this.gameObject.transform.position);

		if(this.data.createLootAtStart != null)
			foreach(string _typeLoot in this.data.createLootAtStart)
			{
				// Loot gets an absolute expiry time, and a sound plays for each piece spawned.
				SingletonBehaviour<Match>.Instance.lootFactory.Create(_typeLoot, Time.time + this.data.lootLifeSeconds, this.gameObject.transform.position);
				SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxLootAppear));
			}

		// Unity performs Destroy at the end of the frame, so the rest of Init still runs.
		if(this.data.selfDestroy)
			Destroy(this.gameObject);

		if(this.data.animation != null && this.gameObject.GetComponent<Animator>() != null)
			this.gameObject.GetComponent<Animator>().Play(this.data.animation);

		// Extra angle in degrees, used by outOfGate, toPlayer, awayFromPlayer and fixedDirection.
		var _extraAngle = UnityEngine.Random.Range(_data.randomExtraAngle.x, _data.randomExtraAngle.y);

		// Types without a case here, such as keepDistanceFromPlayer, and those that break at once,
		// keep the movementVector left by the previous step.
		switch(_data.type)
		{
			case "outOfGate":
				this.movementVector = new Vector3(Mathf.Cos((_angle + _extraAngle) * Mathf.Deg2Rad), Mathf.Sin((_angle + _extraAngle) * Mathf.Deg2Rad), 0);
				break;
			case "toPlayer":
				// Atan2 of the player offset gives the heading toward the player; a player
				// straight above gives 90 degrees and a vector of (0, 1).
				var _angleToPlayer = Mathf.Atan2(this.player.transform.position.y - this.gameObject.transform.position.y, this.player.transform.position.x - this.gameObject.transform.position.x) * Mathf.Rad2Deg;
				this.movementVector = new Vector3(Mathf.Cos((_angleToPlayer + _extraAngle) * Mathf.Deg2Rad), Mathf.Sin((_angleToPlayer + _extraAngle) * Mathf.Deg2Rad), 0);
				break;
			case "awayFromPlayer":
				var _angleAwayFromPlayer = Mathf.Atan2(this.player.transform.position.y - this.gameObject.transform.position.y, this.player.transform.position.x - this.gameObject.transform.position.x) * Mathf.Rad2Deg;
				_angleAwayFromPlayer += 180f;
				this.movementVector = new Vector3(Mathf.Cos((_angleAwayFromPlayer + _extraAngle) * Mathf.Deg2Rad), Mathf.Sin((_angleAwayFromPlayer + _extraAngle) * Mathf.Deg2Rad), 0);
				break;
			case "keepMoving":
				break;
			case "randomDirection":
				var _randomAngle = UnityEngine.Random.Range(0, 359);
				this.movementVector = new Vector3(Mathf.Cos(_randomAngle * Mathf.Deg2Rad), Mathf.Sin(_randomAngle * Mathf.Deg2Rad), 0);
				break;
			case "fixedDirection":
				this.movementVector = new Vector3(Mathf.Cos((_data.angle + _extraAngle) * Mathf.Deg2Rad), Mathf.Sin((_data.angle + _extraAngle) * Mathf.Deg2Rad), 0);
				break;
			case "randomTeleportation":
				break;
			case "stop":
				break;
			case "clearAllEnemies":
				// 999 damage hits every enemy, and every bullet is removed.
				SingletonBehaviour<Match>.Instance.enemyFactory.HurtAll(999);
				SingletonBehaviour<Match>.Instance.bulletFactory.DestroyAll();
				break;
			case "killByPlayer":
				if (GetComponent<Enemy>() != null)
				{
					GetComponent<Enemy>().Hurt(eHurtType.playerBullet, 999, true);
				}
				break;
		}

		// Syncs the path position with the transform, since the previous step may have left an
		// orbit offset on it.
		this.position = gameObject.transform.position;

		if (stepInitCallBack != null) stepInitCallBack(_data);
	}

	void OnDestroy()
	{
		if (SingletonBehaviour<Match>.HasInstance)
		{
			SingletonBehaviour<Match>.Instance.player.OnLiveLost -= Pause;
		}
	}

	bool _renderersEnabled = true;
	/// <summary>
	/// The setter writes every child renderer each time it is set, including every frame while
	/// blinking.
	/// </summary>
	bool renderersEnabled
	{
		get { return _renderersEnabled; }
		set
		{
			_renderersEnabled = value;
			foreach(Renderer r in gameObject.GetComponentsInChildren<Renderer>())
			{
				r.enabled = _renderersEnabled;
			}
		}
	}

	/// <summary>
	/// Advances the step by _time seconds and returns true while it should go on, false once the
	/// distance limit or end time is reached. While paused it returns true without moving, so the
	/// coroutine keeps waiting.
	/// </summary>
	public bool UpdateMovement(float _time)
	{
		if (paused) return true;

		Arena arena = SingletonBehaviour<Match>.Instance.arena;

		if(this.data.acceleration != 0f)
			this.currentSpeed = Mathf.MoveTowards(this.currentSpeed, this.desiredSpeed, this.data.acceleration * _time);

		switch(this.data.type)
		{
			case "outOfGate":
			case "toPlayer":
			case "awayFromPlayer":
			case "keepMoving":
			case "randomDirection":
			case "randomTeleportation":
			case "fixedDirection":
				this.position += this.movementVector * this.currentSpeed * _time;
				break;
			case "stop":
				break;
			// Outside the band from distance to maxDistance the object heads away when too close
			// and toward the player when too far; inside the band desiredSpeed drops to 0.
			// desiredSpeed only reaches currentSpeed through acceleration, and data.distance also
			// acts as the travel limit checked at the end.
			case "keepDistanceFromPlayer":
				var _distanceFromPlayer = Vector2.Distance(this.player.transform.position, this.gameObject.transform.position);

				if(_distanceFromPlayer < this.data.distance || _distanceFromPlayer > this.data.maxDistance)
				{
					this.desiredSpeed = this.data.speed + UnityEngine.Random.Range(this.data.randomExtraSpeed.x, this.data.randomExtraSpeed.y);

					if(_distanceFromPlayer < this.data.distance)
					{
						this.movementVector = (this.gameObject.transform.position - this.player.transform.position);
					}
					else
					{
						this.movementVector = this.player.transform.position - this.gameObject.transform.position;
					}

					this.movementVector = this.movementVector.normalized;
				}
				else
				{
					this.desiredSpeed = 0;
				}
				
				this.position += this.movementVector * this.currentSpeed * _time;
				break;
		}

		bool blinkNeeded = false;

        // Blinks during the last 2 seconds and teleports once in the last second, to a random
        // point in positionLimits or else the arena's default loot limits.
        if (this.data.type == "randomTeleportation" )
        {
            if (this.waitUntil - Time.time < 2f)
            {
                blinkNeeded = true;
                // Visible for two frames, then hidden for two.
                renderersEnabled = (Time.frameCount % 4) < 2;
            }

			if (!alreadyTeleported && this.waitUntil - Time.time < 1.0f )
			{
				PositionMinMax g = data.positionLimits != null ? data.positionLimits : arena.data.defaultRandomLootLimits;
				this.position = g.GetRandomPosition();
				alreadyTeleported = true;
            }
        }

		if (Time.time - startedAt < this.data.blinkSecondsFromStart)
		{
			blinkNeeded = true;
			renderersEnabled = (Time.frameCount % 4) < 2;
		}

		if (this.waitUntil - Time.time < this.data.blinkSecondsBeforeEnd)
		{
			blinkNeeded = true;
			renderersEnabled = (Time.frameCount % 4) < 2;
		}

		// Makes the object visible again once no blink condition holds.
		if (!blinkNeeded && !renderersEnabled)
		{
			renderersEnabled = true;
		}

		// Clamps the position to the arena limits, one axis at a time; rebound flips only the
		// velocity component of the axis that was hit.
		if(!this.data.canLeaveArena || this.data.rebound || this.data.forceNextMoveOnBorderHit)
        {
			if(position.x < arena.data.defaultArenaLimits.min.x || position.x > arena.data.defaultArenaLimits.max.x)
			{
				position = new Vector2(Mathf.Min(Mathf.Max(position.x, arena.data.defaultArenaLimits.min.x), arena.data.defaultArenaLimits.max.x), position.y);

				if(this.data.rebound)
					this.movementVector = new Vector2(-this.movementVector.x, this.movementVector.y);

				if(this.data.forceNextMoveOnBorderHit)
					forceFinishMovement = true;
			}
			if(position.y < arena.data.defaultArenaLimits.min.y || position.y > arena.data.defaultArenaLimits.max.y)
			{
				position = new Vector2(position.x, Mathf.Min(Mathf.Max(position.y, arena.data.defaultArenaLimits.min.y), arena.data.defaultArenaLimits.max.y));

	            if(this.data.rebound)
					this.movementVector = new Vector2(this.movementVector.x, -this.movementVector.y);

				if(this.data.forceNextMoveOnBorderHit)
					forceFinishMovement = true;
			}
		}

		var _newPosition = position;

		if(this.data.secondaryMovement != null)
		{
			var _secondaryMovement = this.data.secondaryMovement;

			switch(_secondaryMovement.type)
			{
				case "clockwiseRotation":
				case "anticlockwiseRotation":
					// Speed is in radians per second; anticlockwiseRotation negates it.
					this.secondaryAngle += (_secondaryMovement.speed * _time) * (_secondaryMovement.type == "anticlockwiseRotation" ? -1 : 1);
					var _secondaryMovementOffset = new Vector2(_secondaryMovement.distance * Mathf.Cos(this.secondaryAngle), _secondaryMovement.distance * Mathf.Sin(this.secondaryAngle));
					// Eases from the current transform toward the orbit point by _time * 2 of the
					// gap; at _time 0.016 that covers about 3% per frame.
					_newPosition = Vector2.Lerp(this.gameObject.transform.position, _newPosition + _secondaryMovementOffset, _time * 2);
					break;
			}
		}

		// The z from the start of the step is kept so that depth stays fixed.
		this.gameObject.transform.position = new Vector3(_newPosition.x, _newPosition.y, this.initPosition.z);

		// Measured to the shown position, so the orbit offset counts toward the distance.
		if(this.data.distance != 0 && Vector3.Distance(this.initPosition, this.gameObject.transform.position) >= this.data.distance)
			return false;

		if(this.waitUntil != 0 && Time.time >= this.waitUntil)
			return false;

		return true;
	}

	/// <summary>
	/// The coroutine is kept so Stop can halt it and IsMoving can report it.
	/// </summary>
	public void Move(MovementData[] _mdata, float _angle, bool _loop, Action _callback)
	{
		this.moveCoroutine = this.MoveCoroutine(_mdata, _angle, _loop, _callback);
		this.StartCoroutine(this.moveCoroutine);
	}

	IEnumerator MoveCoroutine(MovementData[] _mdata, float _angle, bool _loop, Action _callback)
	{
		var _index = 0;

		while(_index < _mdata.Length)
		{
			var _m = _mdata[_index];

			this.Init(_m, _angle);

			// Cleared after Init so a border hit from the previous step does not end the new one
			// at once.
			this.forceFinishMovement = false;

			// The first update runs in the same frame as Init; yielding null waits one frame
			// between updates.
			while(this.UpdateMovement(Time.deltaTime) && !this.forceFinishMovement)
			{
				yield return null;
			}

			_index++;

			// When looping the outer loop never exits, so only Stop ends it and the callback is
			// not called.
			if(_index >= _mdata.Length && _loop)
				_index = 0;
		}

		this.moveCoroutine = null;

		if(_callback != null)
			_callback();
	}

	/// <summary>
	/// Makes renderers visible in case it stops mid-blink, and halts the coroutine without calling
	/// its callback.
	/// </summary>
	public void Stop()
	{
		if (!renderersEnabled)
		{
			renderersEnabled = true;
		}
		if(this.moveCoroutine != null)
		{
			this.StopCoroutine(this.moveCoroutine);
			this.moveCoroutine = null;
		}
	}

	public bool IsMoving
	{
		get
		{
			return this.moveCoroutine != null;
		}
	}



	/// <summary>
	/// Resets the shared origin used by synch, realigning every instance's step ends.
	/// </summary>
	public static void Reinit()
	{
		Movement.initTimer = Time.time;
	}
}
