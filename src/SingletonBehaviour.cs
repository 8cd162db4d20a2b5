using UnityEngine;

/// <summary>
/// Base of the scene singletons. Instance is the live one, found or created on a new GameObject
/// when none exists; HasInstance never creates one and is false once the object is destroyed.
/// </summary>
public abstract class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	static T instance;

	public static T Instance {
		get {
			if(instance == null) {
				instance = FindObjectOfType<T>();
				if(instance == null) {
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return instance;
		}
	}

	public static bool HasInstance { get { return instance != null; } }

	/// <summary>
	/// The newest object wins, so a screen made while the old one waits for its deferred destroy
	/// stays registered.
	/// </summary>
	protected virtual void Awake() {
		instance = this as T;
	}

	protected virtual void OnDestroy() {
		if(instance == this) {
			instance = null;
		}
	}
}
