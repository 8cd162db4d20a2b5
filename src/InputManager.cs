using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Back-key cancel stack and input lock. The back key (Escape) runs the topmost action whose owner
/// still exists; actions of destroyed owners are dropped. Nothing runs while ignoreCallbacks > 0.
/// </summary>
public class InputManager : SingletonBehaviour<InputManager>
{
	/// <summary>
	/// Shared counter: every ++ must be paired with a --.
	/// </summary>
	public int ignoreCallbacks;

	struct CancelAction
	{
		public Action action;
		public MonoBehaviour owner;
	}

	List<CancelAction> cancelActions = new List<CancelAction>();

	public void PushCancelAction(Action action, MonoBehaviour owner)
	{
		cancelActions.Add(new CancelAction { action = action, owner = owner });
	}

	/// <summary>
	/// Removal is by delegate equality, so a fresh delegate of the same method removes it.
	/// </summary>
	public void RemoveCancelAction(Action action)
	{
		cancelActions.RemoveAll(c => c.action == action);
	}

	void Update()
	{
		if (!Input.GetKeyDown(KeyCode.Escape) || ignoreCallbacks > 0)
		{
			return;
		}

		while (cancelActions.Count > 0)
		{
			var top = cancelActions[cancelActions.Count - 1];
			if (top.owner == null)
			{
				cancelActions.RemoveAt(cancelActions.Count - 1);
				continue;
			}
			// The action stays pushed; its owner removes it when it is done.
			top.action();
			return;
		}
	}
}
