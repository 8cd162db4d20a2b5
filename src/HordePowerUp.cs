/*
 * Schedules one power-up. Init records the start time and runs Create on Match, which waits
 * afterSeconds and then picks a type, where empty means none. Create takes a position inside
 * powerUpLimits, or the arena default, that keeps the minimum distance from the player. It then
 * asks powerUpFactory to create the power-up there.
 */
using UnityEngine;
using System;
using System.Collections;

public class HordePowerUp{

    public float afterSeconds;
    public string[] possiblePowerUps;
    public PositionMinMax powerUpLimits;
	private float startTime;

    /// <summary>
    /// Each non-empty type must be a PowerUpName key in the Translator dictionary.
    /// </summary>
    internal static void ValidateData(HordePowerUp hordePowerUp) {
        if (hordePowerUp.possiblePowerUps == null) {
            throw new Exception("missing possiblePowerUps");
        }
        if (hordePowerUp.possiblePowerUps.Length == 0) {
            throw new Exception("possiblePowerUps length is 0");
        }
        foreach( string type in hordePowerUp.possiblePowerUps ){
            // An empty entry means no power-up this time, as in Create.
            if( !string.IsNullOrEmpty(type) && !Translator.Instance.HasDictionaryElement(Translator.TranslatorDictionaryKeys.PowerUpName,type) ){
                throw new Exception(" unknown powerup '"+type+"'");
            }
        }
	}

	public void Init(){

		startTime = Time.time;
		Match.Instance.StartCoroutine(Create());

	}

	private IEnumerator Create(){

		while(Time.time < startTime + afterSeconds){
			// not yet
			yield return null;
		}

		string type = possiblePowerUps[UnityEngine.Random.Range(0,possiblePowerUps.Length)];
		if(!string.IsNullOrEmpty(type)){
			// get a valid position
			if(!Match.Instance.player || !Match.Instance.arena){
				// object is gone, so leave
				yield break;
			}
			PositionMinMax _mm = (powerUpLimits != null)
				? powerUpLimits
				: Match.Instance.arena.data.defaultRandomPowerUpLimits;
			int tries = 50;
			Vector2 _pos = Vector2.zero;
			// Up to 50 samples; if none is far enough from the player, the last sample is used
			// anyway.
			while((tries--) > 0){
				_pos = _mm.GetRandomPosition();
				if(Vector2.Distance(_pos,Match.Instance.player.transform.position) >= Match.Instance.arena.data.minDistanceToPowerUp){
					break;
				}
			}

			Match.Instance.powerUpFactory.Create(type,_pos);
		}

	}
}
