/*
 * Wraps the UTNotifications manager to post, schedule, repeat and cancel local notifications. On
 * platforms where PlatformSpecifics says notifications are unsupported, each call falls back to
 * coroutines that only log. The player's answer is stored in the "NotificationsAllowed" pref as
 * yes, no or maybe. ConfirmCanSend reads that answer, may show a question popup, initializes the
 * manager on yes and passes the choice to the callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UTNotifications;

public class NotificationService : MonoBehaviour
{
	/// <summary>
	/// Pre-incremented before each use, so the first ID is 1; one-off and daily notifications share
	/// this counter.
	/// </summary>
	private int notificationID;
	private bool blockUntilPinged;
	private bool initialized = false;

	public void SendNotification(string title, string msg, DateTime triggerTime)
	{
		int notificationID = ++this.notificationID;
		Manager manager = Manager.Instance;
		if (PlatformSpecifics.DoesNotifications())
		{
			// Times less than 2 s away, including past ones, are posted at once after forcing the
			// Android show mode to ALWAYS; later times are scheduled.
			if (triggerTime.Subtract(DateTime.Now).TotalSeconds < 2)
			{
				Settings.Instance.AndroidShowNotificationsMode = Settings.ShowNotifications.ALWAYS;
				manager.PostLocalNotification(title, msg, notificationID, null, "default");
			}
			else
			{
				manager.ScheduleNotification(triggerTime, title, msg, notificationID, null, "default");
			}
		}
		else
		{
			// A repeat of -1 fails the loop condition in _MockNotification, so the mock logs once.
			MockNotification(title, msg, (int)(triggerTime.Subtract(DateTime.Now)).TotalSeconds, -1);
		}
	}

	public void ScheduleDaily(string title, string contents, DateTime startTime, bool shortTestingDay = false)
	{
		// The testing flag shrinks the repeat interval from 86400 s to 24 s.
		int day = shortTestingDay ? 24 : 24 * 60 * 60;
		if (PlatformSpecifics.DoesNotifications()) {
			Manager.Instance.ScheduleNotificationRepeating(startTime, day, title, contents, ++notificationID, null, "default");
		} else {
			MockNotification(title, contents, (int)(startTime.Subtract(DateTime.Now)).TotalSeconds, day);
		}
	}

	public void CancelNotifications()
	{
		if (PlatformSpecifics.DoesNotifications()) {
			Manager.Instance.CancelAllNotifications();
		} else {
			// This stops every coroutine on this component, including any confirmation check still
			// waiting for a ping.
			StopAllCoroutines();
			Debug.Log("CancelNotifications");
		}
	}

	public void EnableNotifications(bool enabled)
	{
		if (PlatformSpecifics.DoesNotifications()) {
			Manager.Instance.SetNotificationsEnabled(enabled);
		} else {
			PlayerPrefs.SetInt("DebugNotificationsEnabled", enabled ? 1 : 0);
			Debug.Log("EnableNotifications: " + enabled);
		}
		// The answer is saved on both paths, so NotificationsEnabled honours a "no" from either.
		PlayerPrefs.SetString("NotificationsAllowed", enabled ? "yes" : "no");
	}

	public bool NotificationsEnabled()
	{
		// A stored "no" overrides everything. "Yes" and "maybe" defer to the manager, or to the
		// debug pref, which defaults to enabled.
		string playerOption = PlayerPrefs.GetString("NotificationsAllowed", "maybe");
		if (playerOption == "no") {
			return false;
		}
		if (PlatformSpecifics.DoesNotifications()) {
			return Manager.Instance.NotificationsEnabled();
		} else {
			return PlayerPrefs.GetInt("DebugNotificationsEnabled", 1) == 1 ? true : false;
		}
	}

	public void ConfirmCanSend(Action<ConfirmationPopup.Choice> callback, bool p_blockUntilPinged = false)
	{
		// Used only when no answer is stored: the popup then waits until UnblockConfirmationCheck
		// clears this.
		blockUntilPinged = p_blockUntilPinged;
		StartCoroutine(_ConfirmCanSend(callback));
	}

	public void UnblockConfirmationCheck()
	{
		blockUntilPinged = false;
	}

	private void MockNotification(string title, string contents, int delay, int repeat = 0)
	{
		Debug.Log($"Scheduling Notification at {DateTime.Now.ToLongTimeString()} (delay {delay}, repeat {repeat})");
		StartCoroutine(_MockNotification(title, contents, delay, repeat));
	}

	private IEnumerator _MockNotification(string title, string contents, int delay, int repeat)
	{
		yield return new WaitForSeconds(delay);
		do {
			if (NotificationsEnabled()) {
				Debug.Log($"Notification at {DateTime.Now.ToLongTimeString()}: {title} - {contents}");
			}
			// With repeat at 0 or below, the body runs once and the loop ends after this wait.
			yield return new WaitForSeconds(repeat);
		} while (repeat > 0);
	}

	private IEnumerator _ConfirmCanSend(Action<ConfirmationPopup.Choice> callback)
	{
		string playerOption = PlayerPrefs.GetString("NotificationsAllowed", "maybe");
		if (playerOption == "no") {
			callback(ConfirmationPopup.Choice.No);
			yield break;
		}

		// Platforms that want no confirmation are treated as yes without saving that answer.
		if (!PlatformSpecifics.WantsNotificationConfirmation())
		{
			playerOption = "yes";
		}

		if (playerOption == "yes") {
			// The manager is initialized at most once per service instance, before the callback
			// schedules anything.
			if (!initialized) {
				Manager.Instance.Initialize(false, 0, true);
				initialized = true;
			}
			callback(ConfirmationPopup.Choice.Yes);
			yield break;
		}

		// Polls once per frame until unblocked.
		while (blockUntilPinged)
		{
			yield return null;
		}

		SingletonBehaviour<UIManager>.Instance.InstantiateQuestionPopup(Translator.TranslatorKeys.NotificationConfirmation, choice =>
		{
			switch (choice) {
				case ConfirmationPopup.Choice.Yes:
					PlayerPrefs.SetString("NotificationsAllowed", "yes");
					Manager.Instance.Initialize(false, 0, true);
					initialized = true;
					callback(ConfirmationPopup.Choice.Yes);
					break;
				case ConfirmationPopup.Choice.No:
					PlayerPrefs.SetString("NotificationsAllowed", "no");
					callback(ConfirmationPopup.Choice.No);
					break;
				// Saving "maybe" lets the popup appear again on the next check.
				case ConfirmationPopup.Choice.Maybe:
					PlayerPrefs.SetString("NotificationsAllowed", "maybe");
					callback(ConfirmationPopup.Choice.Maybe);
					break;
			}
		}, true, Translator.TranslatorKeys.Yes, Translator.TranslatorKeys.No, Translator.TranslatorKeys.Maybe);
	}
}
