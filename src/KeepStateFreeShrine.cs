using LitJson;
using UnityEngine;

class KeepStateFreeShrine : KeepStateBase {
	/// <summary>
	/// The shrine needs no saved payload, so data.data stays unset and restore ignores it.
	/// </summary>
	public override void save() {
		// Nothing special to store
	}
	public override void restore() {
        ShrineUI.InstantiateScreen(false);  // Instantiate the shrine menu
	}
}
