using UnityEngine;

/// <summary>
/// Removes this UI object when a horde ends, the player loses a life, or the match clears.
/// </summary>
public class SpecialUIPrefabController : MonoBehaviour {
	void Awake() {
		HordeManager.OnHordeDestroyedOrHordeTimeCompleted += DestroyThisObject;
		// Requires a Match with a player when Awake runs.
		SingletonBehaviour<Match>.Instance.player.OnLiveLost += DestroyThisObject;
		Match.OnMatchClearAll += DestroyThisObject;
	}

	void OnDestroy() {
		// Unsubscribing is skipped when Match is gone, assuming its events went with it.
		if(SingletonBehaviour<Match>.HasInstance) {
			HordeManager.OnHordeDestroyedOrHordeTimeCompleted -= DestroyThisObject;
			SingletonBehaviour<Match>.Instance.player.OnLiveLost -= DestroyThisObject;
			Match.OnMatchClearAll -= DestroyThisObject;
		}
	}

	void DestroyThisObject() {
		Destroy(gameObject);
	}
}
