/*
 * A timed in-game loot event. Init starts a coroutine on Match that waits afterSeconds, then picks
 * one loot type from possibleLoot, where "null" or empty means none. It plays the loot sound and,
 * for howManySecondsItLasts, creates one loot stage whenever lootFactory holds no elements. It
 * cycles through the type's stages and stops after maxStages.
 */
using System;
using UnityEngine;
using System.Collections;

public class HordeInGameLoot {

    public float afterSeconds;
    public float howManySecondsItLasts;
    public int maxStages;
    public string[] possibleLoot;

    /// <summary>
    /// Every possibleLoot entry must be "null", empty or a configured horde loot type.
    /// </summary>
    internal static void ValidateData( HordeInGameLoot inGameLoot ) {
        if (inGameLoot.possibleLoot == null) {
            throw new Exception("missing possibleLoot");
        }
        if (inGameLoot.possibleLoot.Length == 0) {
            throw new Exception("possibleLoot length is 0");
        }
        foreach( string _type in inGameLoot.possibleLoot ){
            // "null" or empty means no loot this time, as in CreateLoot.
            if( _type != "null" && _type != string.Empty && !ConfigData.Instance.data.hordeLootTypes.ContainsKey(_type) ){
                throw new Exception("possibleLoot contains unknown loot type '"+_type+"'");
            }
        }
    }

	public void Init(){
		Match.Instance.StartCoroutine(this.CreateLoot());
	}

	private IEnumerator CreateLoot(){
		float initialWaitTime = Time.time + afterSeconds;
        while (Time.time < initialWaitTime) {
            yield return null;
        }
        if (possibleLoot != null) {
            int currentStage = 0;
            string hordeLootTypeName = possibleLoot[UnityEngine.Random.Range(0, possibleLoot.Length)];
            if (hordeLootTypeName != "null" && hordeLootTypeName != string.Empty) {
                HordeLootType lootType = ConfigData.Instance.data.hordeLootTypes[hordeLootTypeName];
                LootStage[] loot = lootType.loot;
                float endTime = Time.time + howManySecondsItLasts;
                int index = 0;
		        SingletonBehaviour<AudioManager>.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxLootAppear), 1f, 1f, 0f, false, true);
                while (Time.time < endTime) {
                    // A new stage is created only after all loot of the previous one is gone.
                    if (Match.Instance.lootFactory.elements.Count == 0) {
                        LootStage _loot_stage = loot[index];
                        _loot_stage.CreateLoot(endTime, Match.Instance.arena);
                        if (++index >= loot.Length) {
                            index = 0;
                        }
                        // Example: maxStages 3 with two stages creates stage 0, stage 1, stage 0
                        // and stops. Because the count is checked after creating, maxStages 0
                        // still creates one stage.
                        if (++currentStage >= maxStages) {
                            yield break;
                        }
                    }
                    yield return null;
                }
            }
        }
	}

}
