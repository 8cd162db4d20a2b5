/*
 * Describes one horde wave as loaded from config. Init chooses a horde type, either the forced one
 * or a random pick from possibleHordeTypes that skips _avoid_types. It then takes that type's
 * gates and sets from ConfigData and picks a loot type. Next it starts each gate, registers and
 * starts each set on the HordeManager, and starts the power-up and in-game loot timers. Last, it
 * can put a special UI prefab on screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HordeData {

    public HordeData[] catchupWaves;

    public bool incrementWaveCount = true;
    public float secondsBeforeNextHorde;
    public float lootSeconds;

    public string specialUIPrefab;
    public string[] possibleHordeTypes;
    public string[] possibleLoot;
    public HordePowerUp[] spawnPowerUps;
    public HordeInGameLoot[] spawnLootInGame;

    public Dictionary<string, HordeGate> gates{ get; private set; }
    public LootStage[] loot{ get; private set; }
    public HordeSet[] sets{ get; private set; }
    public string latestHordeTypeName{ get; set; }

    public void Init( HordeManager _horde, string _force_horde_type=null, IList<string> _avoid_types=null) {
        gates = null;
        sets = null;
        // A forced type alone is enough, even when possibleHordeTypes is null or empty.
        if ((possibleHordeTypes != null && possibleHordeTypes.Length > 0) || _force_horde_type != null) {
            string typeName = string.Empty;
            if (_force_horde_type != null) {
                typeName = _force_horde_type;
            }
            else {
                // max tries is for backup
                int _max_tries = 50;
                // Up to 50 random picks. Example: if every type is in _avoid_types, the 50th pick
                // is used anyway.
                while (_max_tries-- > 0) {
                    typeName = possibleHordeTypes[UnityEngine.Random.Range(0, possibleHordeTypes.Length)];
                    if (_avoid_types == null || !_avoid_types.Contains(typeName)) {
                        // not on blacklist. good
                        break;
                    }
                    // else: try again
                }
            }
            latestHordeTypeName = typeName;
            // The dictionary indexer throws KeyNotFoundException for a type name missing from
            // config.
            HordeType hordeType = ConfigData.Instance.data.hordeTypes[typeName];
            // These are the HordeType's own gate and set objects, not copies, so the Init calls
            // below reset state held in config.
            gates = hordeType.gates;
            sets = hordeType.sets;
        }
        if (possibleLoot != null) {
            string lootTypeName = possibleLoot[UnityEngine.Random.Range(0, possibleLoot.Length)];
            HordeLootType lootType = ConfigData.Instance.data.hordeLootTypes[lootTypeName];
            loot = lootType.loot;
        }
        else {
            loot = null;
        }
        if (gates != null) {
            foreach (KeyValuePair<string, HordeGate> _entry in gates) {
                HordeGate _gate = _entry.Value;
                _gate.Init(_entry.Key);
            }
        }
        if (sets != null) {
            foreach (HordeSet _set in sets) {
                // Each set is added to activeSets before its own Init runs.
                _horde.activeSets.Add(_set);
                _set.Init();
            }
        }

        if (spawnPowerUps != null) {
            foreach (HordePowerUp _p in spawnPowerUps) {
                _p.Init();
            }
        }
        if (spawnLootInGame != null) {
            foreach (HordeInGameLoot _l in spawnLootInGame) {
                _l.Init();
            }
        }

        // null means no special UI for this wave.
        if (specialUIPrefab != null) {
            GameObject go = UIManager.Instance.InstantiateOnScreensContainer(specialUIPrefab);
            go.AddComponent<SpecialUIPrefabController>();
        }
    }
}
