using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of enemies summoned inside the arena rather than out of a gate, afterSeconds after the
/// horde starts: randomEnemies {enemy type: count} at random points and structuredEnemies, rows of
/// enemy codes (EnemyData.code, '.' = empty) spread from the top row down over the limits. limits
/// default to the arena's defaultStructuredEnemiesLimits.
/// </summary>
public class HordeSet {

    public float afterSeconds;
    public Dictionary<string, int> randomEnemies;
    public string[] structuredEnemies;
    public PositionMinMax limits;

    public bool IsActive { get; private set; }

    static Dictionary<char, string> enemyCodes;

    internal static void ValidateData(HordeSet set) {
        if (set.randomEnemies == null && set.structuredEnemies == null) {
            throw new Exception("it has to have randomEnemies, structuredEnemies or both");
        }
        if (set.randomEnemies != null) {
            foreach (var pair in set.randomEnemies) {
                if (!ConfigData.Instance.data.enemyTypes.ContainsKey(pair.Key)) {
                    throw new Exception("undefined enemy type '" + pair.Key + "'");
                }
                if (pair.Value <= 0) {
                    throw new Exception("amount of '" + pair.Key + "' <= 0");
                }
            }
        }
        if (set.structuredEnemies != null) {
            foreach (string row in set.structuredEnemies) {
                foreach (char code in row) {
                    if (code != '.' && !GetEnemyCodes().ContainsKey(code)) {
                        throw new Exception("unknown enemy code '" + code + "'");
                    }
                }
            }
        }
    }

    static Dictionary<char, string> GetEnemyCodes() {
        if (enemyCodes == null) {
            enemyCodes = new Dictionary<char, string>();
            foreach (var pair in ConfigData.Instance.data.enemyTypes) {
                if (pair.Value.code != '\0') {
                    enemyCodes[pair.Value.code] = pair.Key;
                }
            }
        }
        return enemyCodes;
    }

    public void Init() {
        IsActive = true;
        Match.Instance.StartCoroutine(Spawn());
    }

    /// <summary>
    /// Like a gate, a set gives up when the player loses a life before it spawns.
    /// </summary>
    private IEnumerator Spawn() {
        float spawnTime = Time.time + afterSeconds;
        while (Time.time < spawnTime) {
            if (Match.Instance.player.IsLiveLost) {
                IsActive = false;
                yield break;
            }
            yield return null;
        }
        PositionMinMax area = limits != null ? limits : Match.Instance.arena.data.defaultStructuredEnemiesLimits;
        if (randomEnemies != null) {
            foreach (var pair in randomEnemies) {
                for (int i = 0; i < pair.Value; i++) {
                    Match.Instance.enemyFactory.Create(pair.Key, area.GetRandomPosition());
                }
            }
        }
        if (structuredEnemies != null) {
            for (int row = 0; row < structuredEnemies.Length; row++) {
                string codes = structuredEnemies[row];
                float y = Spread(area.max.y, area.min.y, row, structuredEnemies.Length);
                for (int column = 0; column < codes.Length; column++) {
                    if (codes[column] != '.') {
                        Match.Instance.enemyFactory.Create(GetEnemyCodes()[codes[column]], new Vector2(Spread(area.min.x, area.max.x, column, codes.Length), y));
                    }
                }
            }
        }
        IsActive = false;
    }

    /// <summary>
    /// Position of item i of count spread evenly from from to to; a single item sits in the middle.
    /// </summary>
    static float Spread(float from, float to, int i, int count) {
        return count > 1 ? from + (to - from) * i / (count - 1) : (from + to) * 0.5f;
    }
}
