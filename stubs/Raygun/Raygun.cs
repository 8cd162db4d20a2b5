// Stand-in for Raygun4Unity (crash reporting): Send writes the report to the console, not through Debug.Log, whose log hook (RaygunMediator) would report it again.
using System;
using System.Collections.Generic;
using System.Linq;
using Mindscape.Raygun4Unity.Messages;

namespace Mindscape.Raygun4Unity
{
	public class RaygunClient
	{
		public string ApplicationVersion { get; set; }
		public RaygunIdentifierMessage UserInfo { get; set; }

		public RaygunClient(string apiKey) {}

		public void Send(string message, string stackTrace, IList<string> tags, IDictionary<string, string> userCustomData)
		{
			Console.WriteLine("[Raygun] " + message + " | version " + ApplicationVersion
				+ " | user " + (UserInfo != null ? UserInfo.Identifier + " (" + UserInfo.UUID + ")" : "-")
				+ " | tags " + string.Join(",", tags ?? new string[0])
				+ " | data " + string.Join(", ", (userCustomData ?? new Dictionary<string, string>()).Select(kv => kv.Key + "=" + kv.Value))
				+ Environment.NewLine + stackTrace);
		}
	}
}

namespace Mindscape.Raygun4Unity.Messages
{
	public class RaygunIdentifierMessage
	{
		public string Identifier { get; set; }
		public string UUID { get; set; }

		public RaygunIdentifierMessage(string user)
		{
			Identifier = user;
		}
	}
}
