/*
 * Settings for one bullet type, looked up by name from ConfigData in BulletFactory.Create and
 * shared by every bullet of that type. A null prefabName or audioName means no prefab or no sound.
 */
using UnityEngine;

public class BulletData
{
	//resources
	public string prefabName = null;
	public string textureName = null;

	public string audioName = null;
	public bool loopAudio = false;

	//graphics
	public float scale;

	//behavior
	public float damage;
	public bool destroyOnHit = true;
	public bool canBeReflected = true;
	public bool haltsPlayerMovement;

	public bool rotateWithMovement;
	public MovementData[] movements;
	public MovementData[] onHitMovements;

	public float cameraDistance;

	public bool isPlayerBullet;

	public bool keepLoopingMovement;
}
