/*
 * Schedules local notifications from quest events. After the player confirms, finishing a quest
 * set cancels pending notifications and schedules one new-quest notification plus daily reminders
 * starting two days later, while a newly generated quest set replaces pending ones with daily
 * reminders from today. quickDebugNotifications turns days and hours into seconds for quick
 * testing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NotificationUses : MonoBehaviour
{
	public NotificationService notificationSender;

	static bool quickDebugNotifications = false;

	/// <summary>
	/// Hour of day, 20:00, for reminders.
	/// </summary>
	const float notifyHour = 20;

	void OnQuestSetCompleted()
	{
		notificationSender.ConfirmCanSend((ConfirmationPopup.Choice canSend) =>
		{
			if (canSend != ConfirmationPopup.Choice.Yes) return;

			// Clears earlier schedules so reminders do not pile up.
			notificationSender.CancelNotifications();
			
			// set next completing quest for the evening after tomorrow
			var completedWhen = DateTime.Today.AddHours(44);

			if (quickDebugNotifications)
				completedWhen = DateTime.Now.AddSeconds(44);

			var title = Translator.Instance.Translate(Translator.TranslatorKeys.NotificationTitle);
			var text = Translator.Instance.Translate(Translator.TranslatorKeys.NotificationNewQuest);

			notificationSender.SendNotification(title, text, completedWhen);

			// daily reminders, starting after 2 days
			ScheduleReminders(2);
		}, true);
	}

	void OnQuestSetAdded(List<QuestBase> quests)
	{
		// don't ask permission to send on the first quest set of the first game
		if (SingletonBehaviour<Quests>.Instance.metagameData.numQuest <= 1) return;

		notificationSender.ConfirmCanSend((ConfirmationPopup.Choice canSend) =>
		{
			if (canSend != ConfirmationPopup.Choice.Yes) return;

			notificationSender.CancelNotifications();

			// daily reminders, don't skip for days and send today at notifyHour
			ScheduleReminders(0);
		}, true);
	}

	/// <summary>
	/// Starts from today at notifyHour, moves to tomorrow if that has passed and no days are
	/// skipped, then adds skipDays days; at 21:00 with skipDays 0 that gives tomorrow 20:00, and at
	/// 10:00 with skipDays 2 it gives 20:00 two days later.
	/// </summary>
	void ScheduleReminders(int skipDays = 0)
	{
		var title = Translator.Instance.Translate(Translator.TranslatorKeys.NotificationTitle);
		var text = Translator.Instance.Translate(Translator.TranslatorKeys.NotificationQuestReminder);

		var completedWhen = DateTime.Today.AddHours(notifyHour);
		if (skipDays == 0 && completedWhen < DateTime.Now)
			completedWhen = completedWhen.AddDays(1);

		// In debug mode hours become seconds: 20 seconds from now plus 24 seconds per skipped day.
		if (quickDebugNotifications)
			completedWhen = DateTime.Now.AddSeconds(notifyHour);
		
		if (quickDebugNotifications)
			completedWhen = completedWhen.AddSeconds(24*skipDays);
		else 
			completedWhen = completedWhen.AddDays(1 * skipDays);

		notificationSender.ScheduleDaily(title, text, completedWhen, quickDebugNotifications);
	}

	void Awake()
	{
		if(notificationSender == null)
		{
			// Adds its own service if none was assigned.
			notificationSender = gameObject.AddComponent<NotificationService>();
		}

		Quests.OnQuestRewardsStart += OnQuestSetCompleted;
		Quests.OnQuestsGenerated += OnQuestSetAdded;
	}
	void OnDestroy()
	{
		Quests.OnQuestRewardsStart -= OnQuestSetCompleted;
		Quests.OnQuestsGenerated -= OnQuestSetAdded;
	}
}
