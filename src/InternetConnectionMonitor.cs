using System;
using System.Net.Http;
using UnityEngine;

/// <summary>
/// Pings a URL every few seconds in the background. IsConnected follows the latest reply;
/// LastServerTime is the local time of the latest reply's Date header. The URL is a setting: env
/// var PING_URL, default PlatformSpecifics.GetPingURL().
/// </summary>
public class InternetConnectionMonitor : SingletonBehaviour<InternetConnectionMonitor>
{
	const float secondsBetweenPings = 5.0f;

	static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

	public bool IsConnected { get; private set; }
	public bool IsLastServerTimeAvailable { get; private set; }
	public DateTime LastServerTime { get; private set; }

	string url;
	float nextPingTime;
	System.Threading.Tasks.Task<HttpResponseMessage> ping;

	protected override void Awake()
	{
		base.Awake();
		url = Environment.GetEnvironmentVariable("PING_URL");
		if (string.IsNullOrEmpty(url))
		{
			url = PlatformSpecifics.GetPingURL();
		}
	}

	void Update()
	{
		if (ping == null)
		{
			if (Time.unscaledTime >= nextPingTime)
			{
				nextPingTime = Time.unscaledTime + secondsBetweenPings;
				ping = client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
			}
			return;
		}

		if (!ping.IsCompleted)
		{
			return;
		}

		// Results are applied here, on the frame loop, never from the request's thread.
		bool connected = false;
		if (ping.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
		{
			using (var response = ping.Result)
			{
				connected = response.IsSuccessStatusCode;
				if (connected && response.Headers.Date.HasValue)
				{
					LastServerTime = response.Headers.Date.Value.LocalDateTime;
					IsLastServerTimeAvailable = true;
				}
			}
		}
		if (connected != IsConnected)
		{
			Debug.Log("InternetConnectionMonitor: " + (connected ? "connected to " : "no reply from ") + url);
		}
		IsConnected = connected;
		ping = null;
	}
}
