using System;
using System.Collections.Generic;
using UnityEngine;

public class LootStage {
    public Dictionary<string, int> randomLoot;
    public PositionMinMax randomLootLimits;             // If this loot stage has special random loot limits (boundaries) this will
                                                        // be set to it. Otherwise it will use arena defaults.
    public string[] structuredLoot;
    public PositionMinMax structuredLootLimits;         // If this loot stage has special structured loot limits (boundaries) this will
                                                        // be set to it. Otherwise it will use arena defaults.
    public PositionMinMax seconds;
    /// <summary>
    /// _dissapear_time is passed on as an absolute time for Loot.dissapearAt, where zero means the
    /// loot never vanishes.
    /// </summary>
    public void CreateLoot(float _dissapear_time, Arena _arena) {
        if(randomLoot != null) {
            PositionMinMax spawnPoints = randomLootLimits != null ? randomLootLimits : _arena.data.defaultRandomLootLimits;
            foreach(var item in randomLoot) {
                for(int i = 0; i < item.Value; i++) {
                    // Each dictionary entry spawns Value items of that type at random points
                    // inside the limits.
                    Vector2 position = new Vector2(UnityEngine.Random.Range(spawnPoints.min.x, spawnPoints.max.x), UnityEngine.Random.Range(spawnPoints.min.y, spawnPoints.max.y));
                    Match.Instance.lootFactory.Create(item.Key, _dissapear_time, position);
                }
            }
        }
        
        if(structuredLoot != null) {
            PositionMinMax spawnPoints = structuredLootLimits != null ? structuredLootLimits : _arena.data.defaultStructuredLootLimits;
            // Structured loot is a grid: rows go from max.y down to min.y, columns from min.x to
            // max.x, and '.' leaves a cell empty.
            float y = spawnPoints.max.y;
            foreach(var i in structuredLoot) {
                float x = spawnPoints.min.x;
                for(int j = 0; j < i.Length; j++) {
                    if(i[j] != '.') {
                        Match.Instance.lootFactory.Create(Loot.getLootName(i[j]), _dissapear_time, new Vector2(x, y));
                    }
                    // Column step is width / (length - 1); width 8 with five characters gives 2. A
                    // one-character row divides by zero.
                    x += (spawnPoints.max.x - spawnPoints.min.x) / (i.Length - 1);
                }
                // Same spacing per row; a single row gives a zero divisor.
                y += (spawnPoints.min.y - spawnPoints.max.y) / (structuredLoot.Length - 1);
            }
        }
        // One appear sound per call, however many items were spawned.
        SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxLootAppear));
         
    }
}
