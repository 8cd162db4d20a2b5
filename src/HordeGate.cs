/*
 * Runs a gate's spawn schedule: an ordered list of steps, each with an enemy type, a count and an
 * interval. Init resets the cursor and starts SpawnEnemies on Match. That coroutine spawns at the
 * named gate through enemyFactory, with "wait" steps only using up time. It stops when the steps
 * run out or the player has lost a life. ValidateData checks config before any of this runs.
 */
using UnityEngine;
using System;
using System.Collections;

public class HordeGateEnemies {
    public string type;
    public int amount;
    public float secondsBetweenEnemies;

    /// <summary>
    /// A step needs a type that is "wait" or a configured enemy type, a positive amount and a
    /// positive interval.
    /// </summary>
    internal static void ValidateData( HordeGateEnemies gateEnemies ){
        if( gateEnemies.type == null ) {
            throw new Exception("undefined type");
        }
        if( gateEnemies.type != HordeGate.WaitCommand &&!ConfigData.Instance.data.enemyTypes.ContainsKey(gateEnemies.type) ) {
            throw new Exception("undefined enemy type '"+gateEnemies.type+"'");
        }
        if (gateEnemies.amount <= 0) {
            throw new Exception("amount <=0 ");
        }
        if (gateEnemies.secondsBetweenEnemies <= 0) {
            throw new Exception("secondsBetweenEnemies <=0 ");
        }
    }
}

public class HordeGate{
	
	public HordeGateEnemies[] enemies;

	public static readonly string WaitCommand = "wait";
	private string name;
    private int currentEnemyArrayIndex;
    private int numEnemiesLeftForThisIndex;
    /// <summary>
    /// Active until the step index passes the last step.
    /// </summary>
    public bool IsActive {
        get{ return currentEnemyArrayIndex < enemies.Length; }
    }

	private float nextEnemyTime;

    /// <summary>
    /// Inner errors are rethrown with the failing step index prefixed.
    /// </summary>
    internal static void ValidateData( HordeGate gate ){
        if (gate.enemies == null) {
            throw new Exception("missing enemies");
        }
        if (gate.enemies.Length == 0) {
            throw new Exception("enemies length is 0");
        }
        for( int i = 0 ; i < gate.enemies.Length ; i++ ){
            try {
                HordeGateEnemies.ValidateData(gate.enemies[i]);
            } catch( Exception e ) {
                throw new Exception("enemies step "+i+": "+e.ToString());
            }
        }
    }

	/// <summary>
	/// enemies[0] needs at least one step, which ValidateData requires. nextEnemyTime 0 makes the
	/// first spawn immediate.
	/// </summary>
	public void Init( string _name ){
        currentEnemyArrayIndex = 0;
		nextEnemyTime = 0;
        numEnemiesLeftForThisIndex = enemies[0].amount;
		name = _name;
		Match.Instance.StartCoroutine( SpawnEnemies() );
	}

    private System.Collections.IEnumerator SpawnEnemies() {
        while (IsActive && !Match.Instance.player.IsLiveLost) {
            while (Time.time < nextEnemyTime) {
                if (Match.Instance.player.IsLiveLost) {
                    yield break;
                }
                yield return null;
            }
            // Example with steps [A×2 every 1s, wait×1 for 3s, A×1 every 1s] from t=0: A spawns at
            // 0 and 1, the wait step runs at 2 and spawns nothing, the last A spawns at 5, and the
            // loop ends at 6.
            if (numEnemiesLeftForThisIndex <= 0) {
                currentEnemyArrayIndex++;
                if (currentEnemyArrayIndex >= enemies.Length) {
                    yield break;
                }
                numEnemiesLeftForThisIndex = enemies[currentEnemyArrayIndex].amount;
            }
            HordeGateEnemies _h = enemies[currentEnemyArrayIndex];
            if (_h.type != WaitCommand) {
                Match.Instance.enemyFactory.CreateAtGate(name, _h.type);
            }
            nextEnemyTime = Time.time + _h.secondsBetweenEnemies;
            numEnemiesLeftForThisIndex--;
        }
	}
}
