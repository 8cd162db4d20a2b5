/*
 * Flag that runs its subscribers when cancelled; EnsureCancelled skips them if already cancelled,
 * and Reset clears both the flag and the subscribers.
 */
using System;
using UnityEngine;

public class CancellationToken
{
	public event Action OnCancel;
	public bool IsCancelled { get; private set; }

	public CancellationToken()
	{
		IsCancelled = false;

	}

	public void EnsureCancelled()
	{
		if (!IsCancelled)
		{
			Cancel();
		}
	}

	public void Cancel()
	{
		IsCancelled = true;
		if (OnCancel != null)
		{
			OnCancel();
		}
	}

	public void Reset()
	{
		IsCancelled = false;
		OnCancel = null;
	}
}
