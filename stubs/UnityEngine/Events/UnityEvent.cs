// Stands in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners only.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>Listeners run in the order added; AddListener never replaces. A clone starts without listeners.</summary>
	[System.Serializable]
	public class UnityEvent
	{
		[System.NonSerialized] List<UnityAction> calls;
		List<UnityAction> Calls { get { return calls ?? (calls = new List<UnityAction>()); } }

		public void AddListener(UnityAction call) { Calls.Add(call); }
		public void RemoveListener(UnityAction call) { Calls.RemoveAll(c => c == call); }
		public void RemoveAllListeners() { Calls.Clear(); }
		/// <summary>Changes made by a listener apply from the next Invoke.</summary>
		public void Invoke() { foreach (UnityAction c in Calls.ToArray()) c(); }
	}

	[System.Serializable]
	public class UnityEvent<T0>
	{
		[System.NonSerialized] List<UnityAction<T0>> calls;
		List<UnityAction<T0>> Calls { get { return calls ?? (calls = new List<UnityAction<T0>>()); } }

		public void AddListener(UnityAction<T0> call) { Calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Calls.RemoveAll(c => c == call); }
		public void RemoveAllListeners() { Calls.Clear(); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in Calls.ToArray()) c(arg0); }
	}
}
