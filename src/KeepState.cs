/*
 * Resumes a saved game state. RestoreState reads the pending KeepStateData from MetaGame and tells
 * OnRecoveringState listeners its type string. It maps that string to a KeepStateTypes value,
 * builds the matching handler through Create, copies the serialized payload into it and calls
 * restore. The pending data is cleared after success and after any exception, so a failing state
 * is not tried again.
 */
using System;
using UnityEngine;

public class KeepState {

	public static Action<string> OnRecoveringState;
	
	// Returns true if successful, false if failed
	public static bool RestoreState() {
		try {
			KeepStateData keepStateData = MetaGame.Instance.GetKeepStateData();
			if(keepStateData == null) {
				return false;
			}
			
			if(OnRecoveringState != null) {
				OnRecoveringState(keepStateData.type);
			}
			
			// Create a behavior for restoring the state
			KeepStateTypes keepStateType = StringToKeepStateTypes(keepStateData.type);
			// StringToKeepStateTypes returns none for any unmatched string; the throw sends
			// control to the catch, which logs the error and clears the data.
			if(keepStateType == KeepStateTypes.none) {
				throw new Exception("unknown type: " + keepStateData.type);
			}
			KeepStateBase keepStateBase = Create(keepStateType);
			// Copy the data
			keepStateBase.data.data = keepStateData.data;
			keepStateBase.restore();	// Restore this state
			MetaGame.Instance.SetKeepStateData(null);	// Done with this state
			return true;
		} catch(Exception e) {
			Debug.LogError("RestoreState: " + e.Message);
			MetaGame.Instance.SetKeepStateData(null);
			return false;
		}
	}
	
	public static KeepStateBase Create(KeepStateTypes type) {
		KeepStateBase keep = null;
		string typeString = type.ToString();
		if(typeString == KeepStateTypes.replaceQuest.ToString()) {
			keep = new KeepStateReplaceQuest();
		} else if(typeString == KeepStateTypes.freeShrine.ToString()) {
			keep = new KeepStateFreeShrine();
		} else if(typeString == KeepStateTypes.gameContinue.ToString()) {
			keep = new KeepStateGameContinue();
		}
		
		if(keep != null) {
			keep.data = new KeepStateData();
			keep.data.type = typeString;
		} else {
			throw new Exception("failed to instantiate " + type.ToString());
		}
		return keep;
	}
	
	/// <summary>
	/// Matches enum names case-sensitively, so "freeShrine" maps to freeShrine and "FreeShrine"
	/// maps to none.
	/// </summary>
	public static KeepStateTypes StringToKeepStateTypes(string str) {
		foreach(KeepStateTypes type in Enum.GetValues(typeof(KeepStateTypes))) {
			if(type.ToString() == str) {
				return type;
			}
		}
		return KeepStateTypes.none;
	}
}

public class KeepStateData {
	public string type;
	public string data;
}
