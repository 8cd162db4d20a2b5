/*
 * Each frame records the unscaled frame time in milliseconds into a 45-entry circular buffer and
 * recomputes the mean and population standard deviation over it. A drop in managed heap size is
 * taken as a garbage collection. It updates a smoothed interval between collections and records
 * how far that frame exceeded the mean. Awake finds the Reporter and destroys all child objects.
 * ToggleLogsShown opens the Reporter and keeps a popup up until it closes.
 */
using System;
using VeldeNia.Common;
using UnityEngine;
using UnityEngine.UI;

public class ResourcesMonitor : SingletonBehaviour<ResourcesMonitor>
{
	private enum DisplayedResource
	{
		CPU,
		Memory,
		GC
	}

	[SerializeField]
	Image resourceMonitor;

	[SerializeField]
	Text resourceLabel;

	[SerializeField]
	RectTransform logsRoot;

	[SerializeField]
	Image logsMonitor;

	[SerializeField]
	Text logsLabel;

	float lastGCTime;
	float lastFrameUsedHeap;

	float smoothedGCTime;
	[Range(0f, 1f)]
	[SerializeField]
	float gcSmoothing;

	DisplayedResource currentResource;

	Reporter reporter;

	public void ToggleResourceShown()
	{
		// Cycles CPU, Memory, GC and back to CPU.
		currentResource = (DisplayedResource)(((int)currentResource + 1) % 3);
	}

	public void ToggleLogsShown()
	{
		reporter.doShow();
		StartCoroutine(WaitLogsShown());
	}

	/// <summary>
	/// The static size is set before any instance exists, so this initializer sees 45 even though
	/// the field is declared later.
	/// </summary>
	CircularList<float> timeBuffer = new CircularList<float>(s_timeHistorySize);

	public float FrameTimeSmoothed { get; private set; }
	public float FrameTimeStandardDev { get; private set; }
	public float GCFrameCost { get; private set; }
	static readonly int s_timeHistorySize = 45;

	System.Collections.IEnumerator WaitLogsShown()
	{
		DefaultPopup popup = SingletonBehaviour<UIManager>.Instance.InstantiateDefaultPopup("Waiting for log viewing", "Ok", null);
		while (reporter.isShowing)
		{
			yield return null;
		}

		popup.Deinit();
	}

	protected override void Awake()
	{
		base.Awake();
		GCFrameCost = 0f;
		this.reporter = FindObjectOfType<Reporter>();
		bool performOldMonitorStrip = true;
		if (performOldMonitorStrip) {
			foreach (Transform child in transform) {
				Destroy(child.gameObject);
			}
		}
	}

	void Update()
	{
		float thisTime = 1000f * Time.unscaledDeltaTime;
		// Log this frame's time (in ms)
		timeBuffer.Add(thisTime);

		// Find mean
		float mean = 0f;
		for (int i = 0; i < timeBuffer.Count; ++i)
		{
			float iValue = timeBuffer[i];
			mean += iValue;
		}

		// Example: buffered times of 16, 16 and 20 ms give a mean of 17.33 ms.
		FrameTimeSmoothed = mean / timeBuffer.Count;

		// Find std dev
		float sumOfSquares = 0f;
		for (int i = 0; i < timeBuffer.Count; ++i)
		{
			float iValue = timeBuffer[i];
			float diff = iValue - FrameTimeSmoothed;
			sumOfSquares += diff * diff;
		}
		FrameTimeStandardDev = Mathf.Sqrt(sumOfSquares / timeBuffer.Count);

		// Add GC time to memory
		float usedHeap = GC.GetTotalMemory(false);
		if (usedHeap < lastFrameUsedHeap)
		{
			float gcDelta = Time.unscaledTime - lastGCTime;
			// Exponential smoothing example: with gcSmoothing 0.8, a smoothed 1.0 s and a new 2 s
			// interval give 0.8 + 0.4 = 1.2 s.
			smoothedGCTime = gcSmoothing * smoothedGCTime + (1f - gcSmoothing) * gcDelta;
			lastGCTime = Time.unscaledTime;

			// Example: a 30 ms frame against a 17 ms mean records 13 ms as the collection's cost.
			GCFrameCost = thisTime - FrameTimeSmoothed;
		}
		lastFrameUsedHeap = usedHeap;
	}
}
