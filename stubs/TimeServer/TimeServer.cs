// Stand-in for the time server the game's connection monitor pings: on loopback, answers every request with 200 and a Date header.
using System;
using System.Net;
using System.Threading;

namespace TimeServer
{
	public static class Server
	{
		static HttpListener listener;

		/// <summary>Listens on http://127.0.0.1:port/ on a background thread.</summary>
		public static void Start(int port)
		{
			Stop();
			var l = new HttpListener();
			l.Prefixes.Add("http://127.0.0.1:" + port + "/");
			l.Start();
			listener = l;
			new Thread(() => {
				try {
					while(l.IsListening) {
						HttpListenerResponse response = l.GetContext().Response;
						response.StatusCode = 200;
						response.Headers["Date"] = DateTime.UtcNow.ToString("R");
						response.Close();
					}
				} catch(HttpListenerException) {
				} catch(ObjectDisposedException) {
				}
			}) { IsBackground = true, Name = "TimeServer" }.Start();
		}

		public static void Stop()
		{
			if(listener == null) return;
			listener.Close();
			listener = null;
		}
	}
}
