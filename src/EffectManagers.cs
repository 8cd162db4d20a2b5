/*
 * Spawns the EffectManagers prefab from Resources under a given parent and returns its component.
 */
using UnityEngine;

public class EffectManagers : SingletonBehaviour<EffectManagers>
{
	public static EffectManagers Create(Transform parentTransform){
		var obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/EffectManagers"));
		obj.transform.parent = parentTransform;
		return obj.GetComponent<EffectManagers>();
	}
}
