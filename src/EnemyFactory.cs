using UnityEngine;

/// <summary>
/// Creates enemies of the config types (enemyTypes) under a shared "Enemies" parent and tracks the
/// live ones in elements.
/// </summary>
public class EnemyFactory
{
	private GameObject enemiesContainer;
	public MonoBehaviourList<Enemy> elements = new MonoBehaviourList<Enemy>();

	public EnemyFactory(Transform parentObject)
	{
		enemiesContainer = new GameObject("Enemies");
		enemiesContainer.transform.parent = parentObject;
	}

	public Enemy Create(string _type, Vector3 _position)
	{
		return Create(_type, _position, false, 0f);
	}

	/// <summary>
	/// The enemy is summoned on the gate and leaves it along the gate's angle of that moment.
	/// </summary>
	public Enemy CreateAtGate(string _gateName, string _type)
	{
		Gate gate = SingletonBehaviour<Match>.Instance.gateFactory.allGates[_gateName];
		return Create(_type, gate.transform.position, true, gate.angle);
	}

	Enemy Create(string _type, Vector3 _position, bool _fromGate, float _angle)
	{
		// An unknown type throws here because the dictionary indexer is used.
		EnemyData enemyData = ConfigData.Instance.data.enemyTypes[_type];
		// realType is the type's own name, which config does not repeat.
		if (enemyData.realType == null) enemyData.realType = _type;

		GameObject go = enemyData.prefabName != null
			? SingletonBehaviour<GameResources>.Instance.CreateInstanceByName(enemyData.prefabName)
			: SingletonBehaviour<GameResources>.Instance.InstantiateFromTexture(enemyData.textureName);

		go.tag = "Enemy";
		go.name = "Enemy " + _type;
		go.transform.parent = enemiesContainer.transform;
		go.transform.localScale = new Vector3(enemyData.scale, enemyData.scale, enemyData.scale);
		go.transform.position = new Vector3(_position.x, _position.y, enemyData.cameraDistance);

		// Adding Enemy runs its Awake, which creates its Movement before Init starts it.
		Enemy enemy = go.AddComponent<Enemy>();
		enemy.factory = this;
		elements.Add(enemy);
		enemy.Init(enemyData, _fromGate, _angle);

		return enemy;
	}

	/// <summary>
	/// Hurts every enemy, summoning ones included (Movement's clearAllEnemies step gives 999).
	/// </summary>
	public void HurtAll(int damage)
	{
		// Dying enemies leave the list only in OnDestroy, at the end of the frame.
		foreach (Enemy enemy in elements)
		{
			enemy.Hurt(eHurtType.clearAll, damage, true);
		}
	}

	/// <summary>
	/// Removes every enemy without a kill: no points, loot or kill event.
	/// </summary>
	public void ClearAll()
	{
		foreach (Enemy enemy in elements)
		{
			Object.Destroy(enemy.gameObject);
		}
	}
}
