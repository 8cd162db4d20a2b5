using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The live components a factory made. Elements remove themselves in OnDestroy; enumeration walks
/// a copy and skips destroyed ones, so it may destroy elements while it runs.
/// </summary>
public class MonoBehaviourList<T> : IEnumerable<T> where T : MonoBehaviour
{
	List<T> elements = new List<T>();

	public int Count { get { return elements.Count; } }

	public void Add(T element) {
		if(!elements.Contains(element)) elements.Add(element);
	}

	public void Remove(T element) {
		elements.Remove(element);
	}

	public IEnumerator<T> GetEnumerator() {
		foreach(T element in elements.ToArray()) {
			if(element != null) yield return element;
		}
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}
}
