// Stands in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners only.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>
	/// Listeners run in the order added; AddListener never replaces. They are kept outside the event's
	/// fields, so a cloned event starts without them, as runtime listeners in Unity.
	/// </summary>
	[System.Serializable]
	public class UnityEvent
	{
		static readonly ConditionalWeakTable<UnityEvent, List<UnityAction>> listeners = new ConditionalWeakTable<UnityEvent, List<UnityAction>>();
		List<UnityAction> Calls { get { return listeners.GetOrCreateValue(this); } }

		public void AddListener(UnityAction call) { Calls.Add(call); }
		public void RemoveAllListeners() { Calls.Clear(); }
		/// <summary>Changes made by a listener apply from the next Invoke.</summary>
		public void Invoke() { foreach (UnityAction c in Calls.ToArray()) c(); }
	}

	[System.Serializable]
	public class UnityEvent<T0>
	{
		static readonly ConditionalWeakTable<UnityEvent<T0>, List<UnityAction<T0>>> listeners = new ConditionalWeakTable<UnityEvent<T0>, List<UnityAction<T0>>>();
		List<UnityAction<T0>> Calls { get { return listeners.GetOrCreateValue(this); } }

		public void AddListener(UnityAction<T0> call) { Calls.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in Calls.ToArray()) c(arg0); }
	}
}
