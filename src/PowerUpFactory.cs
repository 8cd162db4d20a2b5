using UnityEngine;

/// <summary>
/// Creates power-up pickups under a shared "PowerUps" parent and tracks the live ones in elements.
/// </summary>
public class PowerUpFactory
{
	private GameObject powerUpsContainer;
	public MonoBehaviourList<PowerUp> elements = new MonoBehaviourList<PowerUp>();

	public PowerUpFactory(Transform parentObject)
	{
		powerUpsContainer = new GameObject("PowerUps");
		powerUpsContainer.transform.parent = parentObject;
	}

	/// <summary>
	/// An unknown type is logged by ConfigData and gives null.
	/// </summary>
	public PowerUp Create(string _type, Vector2 _position)
	{
		PowerUpData powerUpData = ConfigData.Instance.GetPowerUpData(_type);
		if (powerUpData == null) return null;

		GameObject go = SingletonBehaviour<GameResources>.Instance.CreateInstanceByName(powerUpData.prefabName);
		go.tag = "PowerUp";
		go.name = "PowerUp " + _type;
		go.transform.parent = powerUpsContainer.transform;
		go.transform.localScale = new Vector3(powerUpData.scale, powerUpData.scale, powerUpData.scale);
		go.transform.position = new Vector3(_position.x, _position.y, powerUpData.cameraDistance);

		PowerUp powerUp = go.AddComponent<PowerUp>();
		powerUp.type = _type;
		powerUp.data = powerUpData;
		powerUp.factory = this;
		powerUp.dissapearAt = powerUpData.secondsOnField > 0 ? Time.time + powerUpData.secondsOnField : 0;
		elements.Add(powerUp);

		return powerUp;
	}

	public void ClearAll()
	{
		foreach (PowerUp powerUp in elements)
		{
			Object.Destroy(powerUp.gameObject);
		}
	}
}

/// <summary>
/// A power-up waiting on the field; the player takes it by touching it (Player checks the contact).
/// </summary>
public class PowerUp : MonoBehaviour
{
	public string type;
	public PowerUpData data;
	public PowerUpFactory factory;
	public float dissapearAt;

	/// <summary>
	/// Like loot, it flashes during its last second on the field.
	/// </summary>
	void Update()
	{
		if (dissapearAt == 0) return;

		if (dissapearAt - Time.time < 1)
		{
			foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>())
			{
				r.enabled = Time.frameCount % 4 < 2;
			}
		}
		if (Time.time >= dissapearAt)
		{
			Destroy(gameObject);
		}
	}

	public void Collect(Player player)
	{
		player.powerUpsController.AddPowerUp(type);
		dissapearAt = 0;
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		factory.elements.Remove(this);
	}
}
