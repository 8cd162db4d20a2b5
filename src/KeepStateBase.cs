using LitJson;
using UnityEngine;

// Base class for keep state
public abstract class KeepStateBase {
	
	public KeepStateData data;
	
	/// <summary>
	/// Subclasses write their payload into data.data as a string; data must be set first, which
	/// Create does.
	/// </summary>
	public abstract void save();
	public abstract void restore();
	
}
