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
		// The static events outlive the Match; the player's event went with it when it is gone.
		HordeManager.OnHordeDestroyedOrHordeTimeCompleted -= DestroyThisObject;
		Match.OnMatchClearAll -= DestroyThisObject;
		if(SingletonBehaviour<Match>.HasInstance) {
			SingletonBehaviour<Match>.Instance.player.OnLiveLost -= DestroyThisObject;
		}
	}

	void DestroyThisObject() {
		Destroy(gameObject);
	}
}
