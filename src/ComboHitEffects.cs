/*
 * Spawns a one-second particle burst at a hit position. Its rate, speed, size and colour move from
 * the base effect toward the max effect prefab's values as the combo count grows.
 */
using UnityEngine;

public class ComboHitEffects : SingletonBehaviour<ComboHitEffects> 
{
	public Gradient colorProgression;

	public void CreateHit(Vector3 position, int comboCount)
	{
		var go = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/BaseHitEffect"), position, Quaternion.identity);
		go.transform.parent = transform;


		var currVFX = go.GetComponent<ParticleSystem>();
		var maxVFX = Resources.Load<GameObject>("Prefabs/Effects/MaxHitEffect").GetComponent<ParticleSystem>();

		// Integer division steps the blend every 3 hits: combo 7 gives 7 / 3 = 2, so 0.4, and
		// combo 15 or more reaches 1.
		var percentage = Mathf.Clamp01((comboCount / 3) * 0.2f);
		currVFX.emissionRate = Mathf.Lerp(currVFX.emissionRate, maxVFX.emissionRate, percentage);
		currVFX.startSpeed = Mathf.Lerp(currVFX.startSpeed, maxVFX.startSpeed, percentage);
		currVFX.startSize = Mathf.Lerp(currVFX.startSize, maxVFX.startSize, percentage);

		currVFX.startColor =  colorProgression.Evaluate(percentage);

		Destroy(go, 1f);
	}
}
