using System;
using System.Collections.Generic;

/// <summary>
/// The player's active power-ups and their time left. MatchUI keeps one timer per type from these
/// events, so a type taken again while active only gets its full time back.
/// </summary>
public class PowerUpsController
{
	public Action<PowerUpType, float> OnPowerUpAdded;
	public Action<PowerUpType, float, float> OnPowerUpUpdate;
	public Action<PowerUpType> OnPowerUpRemoved;

	class Timer
	{
		public float secondsLeft;
		public float secondsTotal;
	}

	Dictionary<PowerUpType, Timer> active = new Dictionary<PowerUpType, Timer>();

	/// <summary>
	/// type is a powerup_types key; its seconds come from the PowerUpData.
	/// </summary>
	public void AddPowerUp(string type)
	{
		PowerUpData data = ConfigData.Instance.GetPowerUpData(type);
		if (data == null) return;

		AddPowerUp((PowerUpType)Enum.Parse(typeof(PowerUpType), type), data.seconds);
	}

	public void AddPowerUp(PowerUpType type, float seconds)
	{
		Timer timer;
		if (active.TryGetValue(type, out timer))
		{
			timer.secondsLeft = timer.secondsTotal = seconds;
			if (OnPowerUpUpdate != null) OnPowerUpUpdate(type, seconds, seconds);
			return;
		}

		active[type] = new Timer { secondsLeft = seconds, secondsTotal = seconds };
		if (OnPowerUpAdded != null) OnPowerUpAdded(type, seconds);
	}

	public bool IsActive(PowerUpType type)
	{
		return active.ContainsKey(type);
	}

	public bool HasAnyActive()
	{
		return active.Count > 0;
	}

	/// <summary>
	/// Counts the time down (the player calls it each frame of play) and removes what ran out.
	/// </summary>
	public void Tick(float seconds)
	{
		foreach (var pair in new List<KeyValuePair<PowerUpType, Timer>>(active))
		{
			pair.Value.secondsLeft -= seconds;
			if (pair.Value.secondsLeft <= 0)
			{
				Remove(pair.Key);
			}
			else if (OnPowerUpUpdate != null)
			{
				OnPowerUpUpdate(pair.Key, pair.Value.secondsLeft, pair.Value.secondsTotal);
			}
		}
	}

	public void Remove(PowerUpType type)
	{
		if (active.Remove(type) && OnPowerUpRemoved != null) OnPowerUpRemoved(type);
	}

	public void Clear()
	{
		foreach (PowerUpType type in new List<PowerUpType>(active.Keys))
		{
			Remove(type);
		}
	}
}
