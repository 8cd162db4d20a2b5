// Stand-in for UTNotifications (local notifications): posted ones are logged, scheduled ones kept in a list;
// until Initialize in this launch, posts, schedules and cancels are ignored.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
	public class Manager
	{
		public class ScheduledNotification
		{
			public DateTime when;
			/// <summary>Repeat interval in seconds; 0 for a one-off.</summary>
			public int intervalSeconds;
			public string text;
			public int id;
		}

		static Manager instance;
		public static Manager Instance { get { return instance ?? (instance = new Manager()); } }

		public readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();
		bool enabled = true;
		bool initialized;

		public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
		{
			initialized = true;
			return true;
		}

		/// <summary>A new launch: the scheduled list stays with the device, the initialization goes.</summary>
		internal static void Relaunch() { Instance.initialized = false; }

		bool Ignored()
		{
			if(!initialized) Debug.Log("UTNotifications: not initialized, call ignored");
			return !initialized;
		}

		public void PostLocalNotification(string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null)
		{
			if(Ignored()) return;
			if(enabled) Debug.Log("Notification " + id + ": " + title + " - " + text);
		}

		public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null)
		{
			ScheduleNotificationRepeating(triggerDateTime, 0, title, text, id, userData, notificationProfile);
		}

		/// <summary>Replaces any notification scheduled with the same id.</summary>
		public void ScheduleNotificationRepeating(DateTime firstTriggerDateTime, int intervalSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null)
		{
			if(Ignored()) return;
			Scheduled.RemoveAll(n => n.id == id);
			Scheduled.Add(new ScheduledNotification { when = firstTriggerDateTime, intervalSeconds = intervalSeconds, text = text, id = id });
		}

		public void CancelAllNotifications()
		{
			if(Ignored()) return;
			Scheduled.Clear();
		}

		public void SetNotificationsEnabled(bool enabled)
		{
			this.enabled = enabled;
		}

		public bool NotificationsEnabled()
		{
			return enabled;
		}
	}

	public class Settings
	{
		public enum ShowNotifications { ALWAYS }

		static Settings instance;
		public static Settings Instance { get { return instance ?? (instance = new Settings()); } }

		public ShowNotifications AndroidShowNotificationsMode;
	}
}
