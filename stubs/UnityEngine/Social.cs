// Stands in for Unity's engine API: Social (the sign-in service; the local user authenticates, achievement reports are kept in memory), WWW, Network, AndroidJava*.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
	public interface IAchievement
	{
		string id { get; set; }
		bool completed { get; }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get; set; }
			/// <summary>The service answers on the next frame.</summary>
			public void Authenticate(Action<bool> callback) => Engine.nextFrame.Add(() => { authenticated = true; Debug.Log("Social: local user authenticated"); callback?.Invoke(true); });
		}
		class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed => percentCompleted >= 100;
		}
		static readonly LocalUser user = new LocalUser();
		static readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

		public static ILocalUser localUser => user;
		/// <summary>The sign-in service's sign-out (the platform plug-in's, reached through Social here).</summary>
		public static void SignOut() { user.authenticated = false; Debug.Log("Social: local user signed out"); }
		public static void LoadAchievements(Action<IAchievement[]> callback) => callback?.Invoke(achievements.Values.Cast<IAchievement>().ToArray());
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (!user.authenticated) { callback?.Invoke(false); return; }
			if (!achievements.TryGetValue(achievementID, out var a)) achievements[achievementID] = a = new Achievement { id = achievementID };
			a.percentCompleted = Math.Max(a.percentCompleted, progress);
			Debug.Log("Social.ReportProgress " + achievementID + " " + progress);
			callback?.Invoke(true);
		}
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (!user.authenticated) { callback?.Invoke(false); return; }
			Debug.Log("Social.ReportScore " + board + " " + score);
			callback?.Invoke(true);
		}
		public static void ShowLeaderboardUI() => Debug.Log("Social.ShowLeaderboardUI");
		public static void ShowAchievementsUI() => Debug.Log("Social.ShowAchievementsUI");
		internal static void Reset() { user.authenticated = false; achievements.Clear(); }
	}

	/// <summary>Does the real HTTP request in the background and logs it.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		volatile bool done;
		public override bool keepWaiting => !done;

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			Debug.Log("WWW " + (postData == null ? "GET " : "POST ") + url);
			Task.Run(async () =>
			{
				try
				{
					var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
					if (postData != null) req.Content = new ByteArrayContent(postData);
					if (headers != null)
						foreach (var h in headers)
							if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
					// The response is disposed unread, and a failed request also ends the wait;
					// unlike Unity's WWW, this class gives no text, bytes or error to read.
					using (await client.SendAsync(req)) { }
				}
				catch (Exception) { }
				done = true;
			});
		}
		public void Dispose() { }
		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
	}

	public struct NetworkPlayer
	{
		public string ipAddress
		{
			get
			{
				try
				{
					foreach (var ni in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
						foreach (var a in ni.GetIPProperties().UnicastAddresses)
							if (a.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && !IPAddress.IsLoopback(a.Address)) return a.Address.ToString();
				}
				catch (Exception) { }
				return "127.0.0.1";
			}
		}
	}
	public static class Network { public static NetworkPlayer player => new NetworkPlayer(); }

	/// <summary>Java is only reached on Android; calls answer defaults.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) => default;
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
