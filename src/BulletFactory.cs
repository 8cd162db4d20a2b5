/*
 * Creates bullets from configured types under a single "Bullets" parent object and tracks them in
 * elements, which each Bullet leaves again in its OnDestroy.
 */
using UnityEngine;

public class BulletFactory
{
	private GameObject bulletsContainer;
	public MonoBehaviourList<Bullet> elements = new MonoBehaviourList<Bullet>();

	public BulletFactory(Transform parentObject)
	{
		bulletsContainer = new GameObject("Bullets");
		bulletsContainer.transform.parent = parentObject;
	}

	public Bullet Create(string _type, Vector2 _position)
	{
		BulletData bulletData = ConfigData.Instance.data.bulletTypes[_type];

		GameObject bulletInstance = null;
		if(bulletData.prefabName != null)
		{
			bulletInstance = SingletonBehaviour<GameResources>.Instance.CreateInstanceByName(bulletData.prefabName);
		}
		else
		{
			Debug.LogError("textureName no longer supported on BULLETS. Bullet type '" + _type + "' texture name '" + bulletData.textureName + "'");
			bulletInstance = SingletonBehaviour<GameResources>.Instance.InstantiateFromTexture(bulletData.textureName);

			bulletInstance.gameObject.AddComponent<PolygonCollider2D>();
		}

		bulletInstance.tag = "Bullet";
		bulletInstance.name = "Bullet " + _type;
		bulletInstance.transform.localScale = new Vector3(bulletData.scale, bulletData.scale, bulletData.scale);
		// The z coordinate comes from the type's cameraDistance rather than from the given
		// position.
		bulletInstance.transform.position = new Vector3 (_position.x, _position.y, bulletData.cameraDistance);
		bulletInstance.transform.parent = bulletsContainer.transform;

		// AddComponent runs the Bullet's Awake at once, which creates currentMovement, so the
		// movement can be started a few lines below.
		Bullet _bullet = bulletInstance.AddComponent<Bullet>();
		_bullet.data = bulletData;
		_bullet.factory = this;
	
		elements.Add(_bullet);

		// When the movement path finishes, the bullet destroys itself.
		_bullet.currentMovement.Move(bulletData.movements, 0f, bulletData.keepLoopingMovement, () =>
			{
				_bullet.DestroySelf(); 
			});
		_bullet.RotateGraphic();

		if(bulletData.isPlayerBullet)
		{
			_bullet.SetPlayerBulletComponents ();
		}

		if (bulletData.audioName != null) 
		{
			// A managed source keeps following sfx level changes and is handed back in
			// Bullet.OnDestroy.
			_bullet.audioSource = SingletonBehaviour<AudioManager>.Instance.GetManagedAudioSource ();
			SingletonBehaviour<AudioManager>.Instance.PlaySoundWithSource (
				_bullet.audioSource, 
				SingletonBehaviour<GameResources>.Instance.GetAudioClipByName(bulletData.audioName),
			volume: 1f, pitch: 1f, delay: 0f, loop: bulletData.loopAudio);
		}

		return _bullet;
	}

	public void DestroyAll()
	{
		// Destroy is deferred to the end of the frame, so OnDestroy removing each bullet from
		// elements does not run during this loop.
		foreach (Bullet bullet in elements) 
		{
			bullet.DestroySelf ();
		}
	}
}
