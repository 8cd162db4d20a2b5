// Stand-in for the Facebook SDK (Facebook.Unity): Init calls back at once; deferred app links come back empty.
using System;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result);

	public interface IAppLinkResult
	{
		string Url { get; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static void Init(Action onInitComplete)
		{
			IsInitialized = true;
			if(onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() {}

		public static class Mobile
		{
			public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback)
			{
				if(callback != null) callback(new AppLinkResult());
			}
		}

		class AppLinkResult : IAppLinkResult
		{
			public string Url { get { return ""; } }
		}
	}
}
