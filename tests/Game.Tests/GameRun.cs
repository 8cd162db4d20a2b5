using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Launches the game as the start does (Scenes.Boot) on a fresh or kept save folder and drives it
/// frame by frame; collects every error the game logs.
/// </summary>
public static class GameRun
{
	public static readonly List<string> Errors = new List<string>();
	/// <summary>Every message the game logged since the latest launch.</summary>
	public static readonly List<string> Logs = new List<string>();
	static string saveFolder;
	static int timeServerPort;

	/// <summary>A new install: empty save folder, then boot until the first screen is up.</summary>
	public static void Launch(bool tutorialDone = true)
	{
		saveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", saveFolder);
		if (tutorialDone)
		{
			Boot();
			MetaGame.Instance.IsCompletedTutorial = true;
			MetaGame.Instance.IsFirstPlayDone = true;
		}
		Boot();
	}

	/// <summary>Quits and starts the game again on the same save folder, as a later launch.</summary>
	public static void Boot()
	{
		if (timeServerPort == 0)
		{
			timeServerPort = 20000 + Environment.ProcessId % 20000;
			TimeServer.Server.Start(timeServerPort);
			Environment.SetEnvironmentVariable("PING_URL", "http://127.0.0.1:" + timeServerPort + "/");
		}
		Engine.Reset();
		ClearStatics();
		Errors.Clear();
		Logs.Clear();
		Application.logMessageReceived += (text, stack, type) => {
			Logs.Add(text);
			if (type == LogType.Error || type == LogType.Exception) Errors.Add(text + "\n" + stack);
		};
		Scenes.Boot();
		Assert.True(RunUntil(() => MainMenuUI.HasInstance || SingletonBehaviour<Match>.HasInstance, 20), "boot reached no screen");
	}

	/// <summary>A new process has no statics: singletons, config and every static event start empty.</summary>
	static void ClearStatics()
	{
		foreach (Type t in typeof(GameManager).Assembly.GetTypes())
		{
			if (t.ContainsGenericParameters) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (f.IsLiteral || f.IsInitOnly) continue;
				if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.Name == "instance" || f.Name == "_instance") f.SetValue(null, null);
			}
		}
	}

	/// <summary>Runs frames until the condition holds or the game seconds run out; real time passes too, for replies from the time server.</summary>
	public static bool RunUntil(Func<bool> condition, float seconds = 10)
	{
		for (float t = 0; t < seconds; t += Engine.FrameSeconds)
		{
			if (condition()) return true;
			Engine.Step();
		}
		return condition();
	}

	public static void Run(float seconds) { Engine.Run(seconds); }

	/// <summary>Main menu -> stages -> start screen -> start, each screen's fade let finish first.</summary>
	public static Match StartStageMatch()
	{
		Run(1);
		Click(MainMenuUI.Instance, "playButton");
		Assert.True(RunUntil(() => StagesUI.HasInstance, 3));
		Run(1);
		Click(StagesUI.Instance, "continueButton");
		Assert.True(RunUntil(() => GameStartUI.HasInstance, 3));
		Run(1);
		Click(GameStartUI.Instance, "startButton");
		Assert.True(RunUntil(() => MatchUI.HasInstance, 3));
		return SingletonBehaviour<Match>.Instance;
	}

	/// <summary>Frames paced with real time until the connection monitor has the time server's reply.</summary>
	public static void WaitForServerTime()
	{
		var monitor = SingletonBehaviour<InternetConnectionMonitor>.Instance;
		Assert.True(RunUntil(() => { System.Threading.Thread.Sleep(2); return monitor.IsConnected && monitor.IsLastServerTimeAvailable; }, 30), "no server time");
	}

	/// <summary>A tap on a button that the screen holds in a serialized field; a finger reaches only an active, interactable one.</summary>
	public static void Click(object screen, string buttonField)
	{
		Button button = Field<Button>(screen, buttonField);
		Assert.True(button != null && button.gameObject.activeInHierarchy && button.enabled && button.interactable, buttonField + " cannot be tapped");
		button.onClick.Invoke();
		Engine.Step();
	}

	public static T Field<T>(object o, string name)
	{
		for (Type t = o.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) return (T)f.GetValue(o);
			PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (p != null) return (T)p.GetValue(o);
		}
		throw new ArgumentException(o.GetType().Name + " has no " + name);
	}

	public static object Call(object o, string method, params object[] args)
	{
		return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(o, args);
	}

	public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	public static void AssertNoErrors()
	{
		Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
	}
}
