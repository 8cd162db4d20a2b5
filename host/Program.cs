using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// Starts the game headless. Settings (environment variables): GAME_DATA_PATH save folder (read by
/// the PlayerPrefs stand-in), PING_URL the connection monitor's URL, TIME_SERVER_PORT starts the
/// loopback time server stand-in there (and is the default PING_URL), GAME_SECONDS run time.
/// Frames run at real-time pace until Application.Quit or the run time is over.
/// </summary>
public static class Program
{
	public static int Main()
	{
		string port = Environment.GetEnvironmentVariable("TIME_SERVER_PORT");
		if (!string.IsNullOrEmpty(port))
		{
			TimeServer.Server.Start(int.Parse(port, CultureInfo.InvariantCulture));
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PING_URL")))
				Environment.SetEnvironmentVariable("PING_URL", "http://127.0.0.1:" + port + "/");
		}
		string secondsSetting = Environment.GetEnvironmentVariable("GAME_SECONDS");
		double seconds = string.IsNullOrEmpty(secondsSetting) ? 20 : double.Parse(secondsSetting, CultureInfo.InvariantCulture);

		Scenes.Boot();
		var clock = Stopwatch.StartNew();
		for (int frame = 1; !Engine.QuitRequested && clock.Elapsed.TotalSeconds < seconds; frame++)
		{
			Engine.Step();
			double wait = frame * Engine.FrameSeconds - clock.Elapsed.TotalSeconds;
			if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
		}
		TimeServer.Server.Stop();
		return 0;
	}
}
