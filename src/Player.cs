using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bear of the match, built from its PlayerData and the current character's skill values in
/// MetaGame. A swipe records a path (PathRecorder, with the PlayerCursor and its SwordTrail) that
/// the bear then dashes along, slashing the enemies it passes into a combo; a long enough path with
/// a big enough combo ends in the final attack. A tap teleports it (a dodge). Enemies touching it
/// while it does not dash, bullets and enemy weapons cost it a life.
/// </summary>
public class Player : MonoBehaviour
{
	/// <summary>
	/// Unscaled seconds of each step of the final attack.
	/// </summary>
	const float finalAttackStepSeconds = 0.5f;

	public PlayerData data;
	public PowerUpsController powerUpsController = new PowerUpsController();
	public int livesLeft;
	/// <summary>
	/// Cheat: nothing hurts.
	/// </summary>
	public bool invincible;

	public Action OnLiveLost;
	/// <summary>
	/// After a lost life that was not the last, once its time and the pending score adds are over.
	/// </summary>
	public Action OnLiveLostCompleted;
	/// <summary>
	/// Instead of OnLiveLostCompleted when no life is left.
	/// </summary>
	public Action OnAllLivesLostForThisCharacter;

	public bool IsLiveLost { get; private set; }
	public bool IsDashing { get; private set; }
	public bool IsFinalAttacking { get; private set; }

	/// <summary>
	/// Reach of the sword: normalAttackSwordTrailScale times the swordSize skill.
	/// </summary>
	public float SwordReach { get { return data.normalAttackSwordTrailScale * Skill(SkillTypes.swordSize, 1f); } }

	float BodyRadius { get { return 0.5f * data.scale; } }

	PathRecorder pathRecorder;
	PlayerCursor cursor;
	GameObject model;
	Animator animator;
	CircleCollider2D body;
	CircleCollider2D thief;

	/// <summary>
	/// Swipes waiting for the bear: two or more points are a dash, one point a teleport.
	/// </summary>
	Queue<List<Vector3>> actions = new Queue<List<Vector3>>();
	HashSet<Enemy> slashed = new HashSet<Enemy>();
	bool acting;
	bool halted;
	bool teleporting;
	bool ignoreUntilRelease;
	int waitForScoreUpdate;
	int comboPoints;
	int lastDrawOverEnemies;
	float safeUntil;
	float finalAttackTimeScale = 1f;
	Vector3 lastPosition;

	/// <summary>
	/// Builds the bear of data (again, after a continue with another character) with all its lives.
	/// </summary>
	public void Init(PlayerData _data)
	{
		data = _data;

		if (pathRecorder == null)
		{
			pathRecorder = gameObject.AddComponent<PathRecorder>();
			pathRecorder.Init();

			// Bullets, loot and enemy weapons meet the player through this trigger.
			body = gameObject.AddComponent<CircleCollider2D>();
			body.isTrigger = true;
			Rigidbody2D rigidBody = gameObject.AddComponent<Rigidbody2D>();
			rigidBody.isKinematic = true;
			rigidBody.gravityScale = 0f;

			// Loot touching the thief collector flies to the player.
			GameObject thiefObject = new GameObject("Thief");
			thiefObject.tag = "Thief";
			thiefObject.transform.SetParent(transform, false);
			thief = thiefObject.AddComponent<CircleCollider2D>();
			thief.isTrigger = true;
		}

		if (model != null)
		{
			Destroy(model);
		}
		// The match bear's prefab is named after the character unless prefabName says otherwise.
		model = SingletonBehaviour<GameResources>.Instance.CreateInstanceByName(data.prefabName ?? data.key);
		model.transform.SetParent(transform, false);
		model.transform.localScale = new Vector3(data.scale, data.scale, data.scale);
		animator = model.GetComponent<Animator>();

		body.radius = BodyRadius;
		thief.radius = Skill(SkillTypes.thiefRadius, 0f);
		thief.gameObject.SetActive(thief.radius > 0);

		CreateCursor();

		livesLeft = Mathf.Max(1, Mathf.RoundToInt(Skill(SkillTypes.initialHealth, data.initialHealth)));
		Restart();
	}

	/// <summary>
	/// The cursor carries the swipe chosen for this character in the customize screen; a swipe
	/// prefab with its own SwordTrail becomes the cursor's trail.
	/// </summary>
	void CreateCursor()
	{
		if (cursor != null)
		{
			Destroy(cursor.gameObject);
		}
		GameObject cursorObject = SingletonBehaviour<GameResources>.Instance.CreateInstance(GameResourceName.playerCursor);
		cursor = cursorObject.GetComponent<PlayerCursor>();
		if (cursor == null)
		{
			cursor = cursorObject.AddComponent<PlayerCursor>();
		}
		cursorObject.SetActive(false);

		string item = MetaGame.Instance.GetCharacterItem(data.key, CustomizeItemCategory.swipe);
		CustomizeItemData itemData;
		if (item != null && ConfigData.Instance.data.customization.TryGetValue(item, out itemData) && itemData.itemPrefab != null)
		{
			GameObject swipe = SingletonBehaviour<GameResources>.Instance.CreateInstanceByName(itemData.itemPrefab);
			swipe.transform.SetParent(cursor.transform, false);
			SwordTrail trail = swipe.GetComponent<SwordTrail>();
			if (trail != null)
			{
				cursor.trail = trail;
			}
		}
	}

	/// <summary>
	/// Back to play after a lost life: at the arena's start, without swipes, safe for hurtTime.
	/// </summary>
	public void Restart()
	{
		IsLiveLost = false;
		actions.Clear();
		if (pathRecorder.IsRecording())
		{
			pathRecorder.StopRecording(false);
		}
		pathRecorder.ResetPath();

		Arena arena = SingletonBehaviour<Match>.Instance.arena;
		transform.position = arena != null ? new Vector3(arena.data.playerInitPos.x, arena.data.playerInitPos.y, 0) : Vector3.zero;
		lastPosition = transform.position;
		NoBlink();
		safeUntil = Time.time + data.hurtTime;
		// The press that clicked the restart button is not a swipe.
		ignoreUntilRelease = Input.GetMouseButton(0);
	}

	/// <summary>
	/// After a continue: the character now chosen in MetaGame, with all its lives.
	/// </summary>
	public void Continue()
	{
		if (MetaGame.Instance.character != data.key)
		{
			Init(ConfigData.Instance.GetCharacterData(MetaGame.Instance.character));
			return;
		}

		livesLeft = Mathf.Max(1, Mathf.RoundToInt(Skill(SkillTypes.initialHealth, data.initialHealth)));
		Restart();
	}

	/// <summary>
	/// The value of a skill at the current character's level, or defaultValue without it.
	/// </summary>
	float Skill(string key, float defaultValue)
	{
		ItemData item;
		if (MetaGame.Instance.character == data.key && MetaGame.Instance.currentCharacterStore != null &&
			MetaGame.Instance.currentCharacterStore.TryGetValue(key, out item))
		{
			return item.currentValue;
		}
		return defaultValue;
	}

	void Update()
	{
		if (data == null || !SingletonBehaviour<Match>.HasInstance) return;

		Match match = SingletonBehaviour<Match>.Instance;
		if (match.pause) return;

		match.matchStats.scoreMultiplier = VengeanceMode.Multiplier;
		Time.timeScale = IsFinalAttacking ? finalAttackTimeScale
			: powerUpsController.IsActive(PowerUpType.slowMotion) ? data.slowMotionSpeed : 1f;

		if (IsLiveLost) return;

		// Power-ups last real seconds, whatever the slow motion.
		powerUpsController.Tick(Time.unscaledDeltaTime);
		ReadInput(match);
		CheckContacts(match);
	}

	void ReadInput(Match match)
	{
		if (ignoreUntilRelease)
		{
			ignoreUntilRelease = Input.GetMouseButton(0);
			return;
		}

		bool blocked = !match.isPlaying || IsFinalAttacking ||
			(SingletonBehaviour<InputManager>.HasInstance && SingletonBehaviour<InputManager>.Instance.ignoreCallbacks > 0);

		if (Input.GetMouseButtonDown(0) && !blocked && !pathRecorder.IsRecording())
		{
			cursor.transform.position = CursorPosition(match);
			pathRecorder.StartRecording(cursor, true);
		}
		else if (Input.GetMouseButtonUp(0) && pathRecorder.IsRecording())
		{
			lastDrawOverEnemies = pathRecorder.numDrawOverEnemies;
			pathRecorder.StopRecording(true);

			var points = new List<Vector3>();
			foreach (Node node in pathRecorder.GetPath())
			{
				points.Add(node.pos);
			}

			if (points.Count < 2)
			{
				points.Clear();
				points.Add(CursorPosition(match));
				if (data.tapToRunInterruptsCachedPaths)
				{
					actions.Clear();
					halted = true;
				}
			}

			actions.Enqueue(points);
			if (!acting)
			{
				StartCoroutine(Act());
			}
		}
	}

	Vector3 CursorPosition(Match match)
	{
		Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Vector2 kept = match.arena.data.pathBrushLimits.KeepWithinLimits(position);
		return new Vector3(kept.x, kept.y, 0);
	}

	IEnumerator Act()
	{
		acting = true;
		while (actions.Count > 0 && !IsLiveLost)
		{
			List<Vector3> path = actions.Dequeue();
			if (path.Count == 1)
			{
				yield return StartCoroutine(Teleport(path[0]));
			}
			else
			{
				yield return StartCoroutine(Dash(path));
			}
		}
		acting = false;
	}

	/// <summary>
	/// From attackDrawSpeed (times the attackSpeed skill) the bear speeds up by slashAcceleration
	/// (times moveSpeed) until slashDecelerationStart units are left, then slows by slashDeceleration
	/// down to slashDecelerationMinSpeed; linearDash keeps the first speed.
	/// </summary>
	IEnumerator Dash(List<Vector3> path)
	{
		IsDashing = true;
		halted = false;
		slashed.Clear();

		float speed = data.attackDrawSpeed * Skill(SkillTypes.attackSpeed, 1f);
		float acceleration = data.slashAcceleration * Skill(SkillTypes.moveSpeed, 1f);
		int next = 0;
		while (next < path.Count && !halted && !IsLiveLost)
		{
			float left = Vector3.Distance(transform.position, path[next]);
			for (int i = next + 1; i < path.Count; i++)
			{
				left += Vector3.Distance(path[i - 1], path[i]);
			}

			if (!data.linearDash)
			{
				speed = left > data.slashDecelerationStart
					? speed + acceleration * Time.deltaTime
					: Mathf.Max(data.slashDecelerationMinSpeed, speed - data.slashDeceleration * Time.deltaTime);
			}

			float step = speed * Time.deltaTime;
			while (next < path.Count && step > 0)
			{
				float distance = Vector3.Distance(transform.position, path[next]);
				if (distance <= step)
				{
					transform.position = path[next];
					next++;
					step -= distance;
				}
				else
				{
					transform.position = Vector3.Lerp(transform.position, path[next], step / distance);
					step = 0;
				}
			}
			yield return null;
		}

		IsDashing = false;

		if (!IsLiveLost && data.minComboToActivateFinalAttack > 0 && path.Count >= data.minNodesToActivateFinalAttack &&
			SingletonBehaviour<Match>.Instance.matchStats.combo >= data.minComboToActivateFinalAttack)
		{
			yield return StartCoroutine(FinalAttack());
		}

		FinishCombo();

		if (!pathRecorder.IsRecording())
		{
			pathRecorder.ResetPath();
		}
	}

	/// <summary>
	/// One step per finalAttackAnimation entry (or finalAttackBullets / finalAttackWaves row): the
	/// step's animation, slow motion and bullets, the attack waves it names, and the bear spinning at
	/// finalAttackAngleSpeed, killing what its final sword (finalAttackSwordTrailScale times the
	/// finalSwordSize skill) reaches. With finalAttackIncludesSheatSwords the last step only sheathes.
	/// </summary>
	IEnumerator FinalAttack()
	{
		IsFinalAttacking = true;

		if (data.finalAttackAudio != null)
		{
			AudioClip clip = SingletonBehaviour<GameResources>.Instance.GetAudioClipByName(data.finalAttackAudio);
			if (clip != null) SingletonBehaviour<AudioManager>.Instance.PlaySound(clip);
		}

		Match match = SingletonBehaviour<Match>.Instance;
		float reach = data.finalAttackSwordTrailScale * Skill(SkillTypes.finalSwordSize, 1f);
		int steps = Mathf.Max(1, Mathf.Max(Count(data.finalAttackAnimation), Mathf.Max(Count(data.finalAttackBullets), Count(data.finalAttackWaves))));
		float angle = 0;

		for (int i = 0; i < steps && !IsLiveLost; i++)
		{
			if (animator != null && i < Count(data.finalAttackAnimation))
			{
				animator.Play(data.finalAttackAnimation[i]);
			}
			finalAttackTimeScale = data.finalAttackSlowMotionSpeed[Mathf.Min(i, data.finalAttackSlowMotionSpeed.Length - 1)];

			if (i < Count(data.finalAttackBullets) && data.finalAttackBullets[i] != null)
			{
				foreach (string bullet in data.finalAttackBullets[i])
				{
					match.bulletFactory.Create(bullet, transform.position);
				}
			}
			if (i < Count(data.finalAttackWaves) && data.finalAttackWaves[i] != null)
			{
				foreach (string wave in data.finalAttackWaves[i])
				{
					ConfigData.Instance.data.attackWaves[wave].Init(match.stageManager.hordeManager);
				}
			}

			bool slashes = !(data.finalAttackIncludesSheatSwords && steps > 1 && i == steps - 1);
			for (float end = Time.unscaledTime + finalAttackStepSeconds; Time.unscaledTime < end && !IsLiveLost; )
			{
				angle += data.finalAttackAngleSpeed * Time.unscaledDeltaTime;
				model.transform.localRotation = Quaternion.Euler(0, 0, angle);
				if (slashes)
				{
					foreach (Enemy enemy in EnemiesNear(transform.position, transform.position, reach))
					{
						Strike(enemy, eHurtType.finalAttack, enemy.health);
					}
				}
				yield return null;
			}
		}

		model.transform.localRotation = Quaternion.identity;
		IsFinalAttacking = false;
	}

	static int Count(Array array)
	{
		return array == null ? 0 : array.Length;
	}

	/// <summary>
	/// The bear vanishes into teleportScale over teleportDelay and appears at target plus
	/// teleportOffset; nothing hurts it meanwhile.
	/// </summary>
	IEnumerator Teleport(Vector3 target)
	{
		teleporting = true;
		Vector3 scale = model.transform.localScale;
		for (float start = Time.time; Time.time < start + data.teleportDelay; )
		{
			model.transform.localScale = Vector3.Lerp(scale, scale * data.teleportScale, (Time.time - start) / data.teleportDelay);
			yield return null;
		}
		model.transform.localScale = scale;
		transform.position = target + new Vector3(data.teleportOffset.x, data.teleportOffset.y, 0);
		lastPosition = transform.position;
		teleporting = false;
	}

	/// <summary>
	/// Checks what the bear met since the last frame, along the segment it moved: a dashing bear
	/// slashes each enemy once per dash, a bear standing or walking into an enemy is hurt, and
	/// power-ups are taken either way.
	/// </summary>
	void CheckContacts(Match match)
	{
		Vector3 from = lastPosition;
		lastPosition = transform.position;

		if (IsDashing)
		{
			foreach (Enemy enemy in EnemiesNear(from, transform.position, SwordReach))
			{
				if (enemy.CanBeHurt && !slashed.Contains(enemy))
				{
					Strike(enemy, eHurtType.slash, data.slashDamage);
				}
			}
		}
		else if (!IsFinalAttacking && !teleporting)
		{
			List<Enemy> touching = EnemiesNear(from, transform.position, BodyRadius);
			if (touching.Count > 0)
			{
				Hurt(1, touching[0].name, false);
			}
		}

		var taken = new List<PowerUp>();
		foreach (PowerUp powerUp in match.powerUpFactory.elements)
		{
			if (DistanceToSegment(powerUp.transform.position, from, transform.position) <= BodyRadius + 0.5f * powerUp.data.scale)
			{
				taken.Add(powerUp);
			}
		}
		foreach (PowerUp powerUp in taken)
		{
			powerUp.Collect(this);
		}
	}

	/// <summary>
	/// Enemies out of their summoning within reach (plus their own half scale) of the segment.
	/// </summary>
	List<Enemy> EnemiesNear(Vector2 from, Vector2 to, float reach)
	{
		var near = new List<Enemy>();
		foreach (Enemy enemy in SingletonBehaviour<Match>.Instance.enemyFactory.elements)
		{
			if (enemy.IsActive && DistanceToSegment(enemy.transform.position, from, to) <= reach + 0.5f * enemy.data.scale)
			{
				near.Add(enemy);
			}
		}
		return near;
	}

	static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
	{
		Vector2 ab = b - a;
		float lengthSquared = ab.x * ab.x + ab.y * ab.y;
		float t = lengthSquared == 0 ? 0 : Mathf.Clamp01(((p.x - a.x) * ab.x + (p.y - a.y) * ab.y) / lengthSquared);
		return Vector2.Distance(p, a + ab * t);
	}

	/// <summary>
	/// A kill raises the combo; its points (times comboMultPerHit at that length) wait for the
	/// combo's end.
	/// </summary>
	void Strike(Enemy enemy, eHurtType hurtType, float damage)
	{
		slashed.Add(enemy);
		enemy.Hurt(hurtType, damage, hurtType == eHurtType.finalAttack);
		if (enemy.health > 0) return;

		int combo = SingletonBehaviour<Match>.Instance.matchStats.IncreaseCombo();
		float multiplier = Count(data.comboMultPerHit) > 0 ? data.comboMultPerHit[Mathf.Min(combo, data.comboMultPerHit.Length) - 1] : 1f;
		comboPoints += Mathf.RoundToInt(enemy.data.points * multiplier);

		ComboTexts.Instance.CreateComboText(enemy.transform.position, combo, combo == data.minComboToActivateFinalAttack);
		ComboHitEffects.Instance.CreateHit(enemy.transform.position, combo);
	}

	/// <summary>
	/// The combo's texts fly to the bear and their total goes to the score.
	/// </summary>
	void FinishCombo()
	{
		MatchStats stats = SingletonBehaviour<Match>.Instance.matchStats;
		if (stats.combo == 0) return;

		ComboTexts.Instance.MoveAllComboTextsTo(transform.position);
		ComboTexts.Instance.CreateComboTotalText(transform.position, comboPoints, ScoreType.Combo);
		stats.ResetCombo();
		comboPoints = 0;
	}

	/// <summary>
	/// hurtsWhileDashing is false for enemy bodies, which the sword of a dashing bear meets first.
	/// Invincibility stops every hurt; armor stops one and breaks, leaving hurtTime of safety.
	/// </summary>
	public void Hurt(float damage, string sourceName, bool hurtsWhileDashing)
	{
		if (IsLiveLost || invincible || IsFinalAttacking || teleporting || Time.time < safeUntil ||
			(IsDashing && !hurtsWhileDashing) || powerUpsController.IsActive(PowerUpType.invincibility))
		{
			return;
		}

		if (powerUpsController.IsActive(PowerUpType.armor))
		{
			powerUpsController.Remove(PowerUpType.armor);
			safeUntil = Time.time + data.hurtTime;
			return;
		}

		Debug.Log("Player hurt by " + sourceName);
		IsLiveLost = true;
		// The tutorial cannot be lost: a hit there costs no life, so MatchUI's tutorial help follows it.
		if (!SingletonBehaviour<Match>.Instance.IsTutorial) livesLeft = Mathf.Max(0, livesLeft - Mathf.Max(1, (int)damage));
		actions.Clear();
		if (pathRecorder.IsRecording())
		{
			pathRecorder.StopRecording(false);
		}
		FinishCombo();
		powerUpsController.Clear();

		// Match counts the death itself; drawing over enemies is known here.
		if (lastDrawOverEnemies > 0)
		{
			SingletonBehaviour<Match>.Instance.matchStats.numDeathsBecauseOfDrawingOverEnemyThisWave++;
		}

		if (animator != null && Count(data.deathAnimations) > 0)
		{
			animator.Play(data.deathAnimations[UnityEngine.Random.Range(0, data.deathAnimations.Length)]);
		}

		if (OnLiveLost != null)
		{
			OnLiveLost();
		}
		StartCoroutine(LiveLost());
	}

	/// <summary>
	/// The camera shakes for hurtTime; the outcome is told once the pending score adds are done.
	/// </summary>
	IEnumerator LiveLost()
	{
		Transform cameraTransform = Camera.main.transform;
		Vector3 origin = cameraTransform.position;
		for (float end = Time.time + data.hurtTime; Time.time < end; )
		{
			cameraTransform.position = origin + new Vector3(
				UnityEngine.Random.Range(-1f, 1f) * data.screenShakeHorizontal,
				UnityEngine.Random.Range(-1f, 1f) * data.screenShakeVertical, 0);
			yield return null;
		}
		cameraTransform.position = origin;

		while (waitForScoreUpdate > 0)
		{
			yield return null;
		}

		if (livesLeft > 0)
		{
			if (OnLiveLostCompleted != null) OnLiveLostCompleted();
		}
		else if (OnAllLivesLostForThisCharacter != null)
		{
			OnAllLivesLostForThisCharacter();
		}
	}

	/// <summary>
	/// Ends the current dash where the bear is and drops the swipes waiting.
	/// </summary>
	public void HaltMovement()
	{
		halted = true;
		actions.Clear();
	}

	public void IncWaitForScoreUpdate()
	{
		waitForScoreUpdate++;
	}

	public void DecWaitForScoreUpdate()
	{
		waitForScoreUpdate--;
	}

	/// <summary>
	/// phase runs -1..1; the bear is hidden on the negative half.
	/// </summary>
	public void Blink(float phase)
	{
		ShowModel(phase >= 0);
	}

	public void NoBlink()
	{
		ShowModel(true);
	}

	void ShowModel(bool show)
	{
		if (model == null) return;

		foreach (Renderer r in model.GetComponentsInChildren<Renderer>())
		{
			r.enabled = show;
		}
	}

	void OnDestroy()
	{
		if (cursor != null)
		{
			Destroy(cursor.gameObject);
		}
	}
}
