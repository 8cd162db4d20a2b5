using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the stage's hordes one after another on the match. A horde ends when its gates and sets
/// are spent and its enemies are gone, or when its secondsBeforeNextHorde run out (0 = no limit);
/// a cleared horde may be followed by a bonus loot stage of lootSeconds. Endless stages repeat
/// their last horde.
/// </summary>
public class HordeManager
{
	public static Action OnHordeDestroyedOrHordeTimeCompleted;

	public Action<int, bool> OnNewHorde;				// horde index, change the wave text
	public Action<float> OnLootStageStart;				// seconds total
	public Action<float, float> OnLootStageUpdate;		// seconds left, seconds total
	public Action<float, float> OnHordeTimePassing;		// seconds left, seconds total

	public List<HordeSet> activeSets = new List<HordeSet>();

	HordeData[] hordes;
	bool endless;
	int hordeIndex;
	bool isWaveCounted;		// MatchStats.numWave already counts hordes[hordeIndex]
	string latestHordeTypeName;
	bool running;

	public HordeManager(HordeData[] hordes, bool endless, HordePersistenceData data) {
		this.hordes = hordes;
		this.endless = endless;
		// Power-up types are checked here rather than in MetaGame.TestAll: the check reads the
		// Translator, which may first load only after GameResources.PreLoad.
		foreach(HordeData horde in hordes ?? new HordeData[0]) {
			foreach(HordePowerUp powerUp in horde.spawnPowerUps ?? new HordePowerUp[0]) {
				try { HordePowerUp.ValidateData(powerUp); } catch(Exception e) { Debug.LogError("horde power-up: " + e.Message); }
			}
		}
		if(data != null) {
			hordeIndex = data.hordeIndex;
			isWaveCounted = data.isWaveCounted;
			latestHordeTypeName = data.latestHordeTypeName;
		}
	}

	/// <summary>
	/// A resumed match starts at the saved horde, after its catch-up waves.
	/// </summary>
	public void StartHordes(bool resumed) {
		int debugHorde = Match.Instance.arena.data.debugHorde;
		if(!resumed && debugHorde > 0) {
			Debug.LogWarning("HordeManager: starting at debugHorde " + debugHorde);
			hordeIndex = debugHorde;
		}
		Begin(resumed, true);
	}

	/// <summary>
	/// After a lost life the same horde runs again when the character says so (always in the
	/// tutorial); otherwise the next one comes.
	/// </summary>
	public void RestartAfterHit() {
		Stop();
		if(!Match.Instance.IsTutorial && !Match.Instance.player.data.restartHordeAfterHit && isWaveCounted) {
			hordeIndex++;
			isWaveCounted = false;
		}
		Begin(false, false);
	}

	/// <summary>
	/// After a continue the horde that defeated the player runs again, after its catch-up waves.
	/// </summary>
	public void ContinueAfterDefeat() {
		Stop();
		Begin(true, true);
	}

	/// <summary>
	/// Stops every horde coroutine (gates, sets, power-ups, in-game loot all run on the match).
	/// </summary>
	public void Stop() {
		running = false;
		Match.Instance.StopAllCoroutines();
	}

	public void Skip() {
		if(!running) return;
		Stop();
		Match.Instance.enemyFactory.ClearAll();
		if(OnHordeDestroyedOrHordeTimeCompleted != null) OnHordeDestroyedOrHordeTimeCompleted();
		if(isWaveCounted) {
			hordeIndex++;
			isWaveCounted = false;
		}
		Begin(false, true);
	}

	public HordePersistenceData GetPersistenceData() {
		return new HordePersistenceData { hordeIndex = hordeIndex, isWaveCounted = isWaveCounted, latestHordeTypeName = latestHordeTypeName };
	}

	void Begin(bool withCatchup, bool changeWaveText) {
		running = true;
		Match.Instance.StartCoroutine(Run(withCatchup, changeWaveText));
	}

	HordeData GetHorde(int index) {
		if(hordes == null || hordes.Length == 0) return null;
		if(index < hordes.Length) return hordes[index];
		return endless ? hordes[hordes.Length - 1] : null;
	}

	IEnumerator Run(bool withCatchup, bool changeWaveText) {
		HordeData horde = GetHorde(hordeIndex);
		if(withCatchup && horde != null && horde.catchupWaves != null) {
			foreach(HordeData wave in horde.catchupWaves) {
				yield return RunHorde(wave, false);
			}
		}
		while((horde = GetHorde(hordeIndex)) != null) {
			if(!isWaveCounted) {
				isWaveCounted = true;
				changeWaveText = true;
				if(horde.incrementWaveCount) Match.Instance.matchStats.IncreaseWave();
			}
			if(OnNewHorde != null) OnNewHorde(hordeIndex, changeWaveText && horde.incrementWaveCount);
			yield return RunHorde(horde, true);
		}
		running = false;
		Match.Instance.OnAllHordesCompleted();
	}

	IEnumerator RunHorde(HordeData horde, bool isMainHorde) {
		activeSets.Clear();
		horde.Init(this, null, latestHordeTypeName == null ? null : new string[] { latestHordeTypeName });
		if(horde.latestHordeTypeName != null) latestHordeTypeName = horde.latestHordeTypeName;

		bool spawns = horde.gates != null || horde.sets != null;
		float total = horde.secondsBeforeNextHorde;
		float endTime = Time.time + total;
		while(true) {
			activeSets.RemoveAll(s => !s.IsActive);
			if(spawns && activeSets.Count == 0 && !AnyGateActive(horde) && Match.Instance.enemyFactory.elements.Count == 0) break;
			if(total <= 0) {
				if(!spawns) break;
			} else {
				if(Time.time >= endTime) break;
				if(OnHordeTimePassing != null) OnHordeTimePassing(endTime - Time.time, total);
			}
			yield return null;
		}

		bool cleared = Match.Instance.enemyFactory.elements.Count == 0;
		if(OnHordeDestroyedOrHordeTimeCompleted != null) OnHordeDestroyedOrHordeTimeCompleted();
		if(isMainHorde) {
			hordeIndex++;
			isWaveCounted = false;
		}
		if(cleared && horde.loot != null && horde.loot.Length > 0 && horde.lootSeconds > 0) {
			yield return RunLootStage(horde);
		}
	}

	static bool AnyGateActive(HordeData horde) {
		if(horde.gates == null) return false;
		foreach(HordeGate gate in horde.gates.Values) {
			if(gate.IsActive) return true;
		}
		return false;
	}

	/// <summary>
	/// The horde's loot stages come one by one, each once the field has no loot left; the bonus
	/// ends when its time is up or the last stage is collected.
	/// </summary>
	IEnumerator RunLootStage(HordeData horde) {
		float total = horde.lootSeconds;
		float endTime = Time.time + total;
		int index = 0;
		if(OnLootStageStart != null) OnLootStageStart(total);
		while(Time.time < endTime) {
			if(Match.Instance.lootFactory.elements.Count == 0) {
				if(index >= horde.loot.Length) break;
				horde.loot[index++].CreateLoot(endTime, Match.Instance.arena);
			}
			if(OnLootStageUpdate != null) OnLootStageUpdate(endTime - Time.time, total);
			yield return null;
		}
	}
}
