/*
 * Draws a debug cheat menu with immediate-mode GUI. A toggle button at the bottom-left shows the
 * build kind, and when the menu is open, two columns of buttons change saved progress, cash,
 * quests, ads and match state. Every button goes through CheatButton, which closes the menu before
 * running its action, so actions that set menuOn back to true keep it open. Resetting is a
 * two-step confirmation tracked by tryingToReset, and match-only buttons appear only while a Match
 * with the needed parts exists.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class CheatMenu : MonoBehaviour
{
	bool menuOn = false;
	bool tryingToReset = false;

	/// <summary>
	/// rect is passed by ref and moved down 1.2 button heights after each button, so consecutive
	/// calls stack vertically with a gap of a fifth of a button height.
	/// </summary>
	void CheatButton(ref Rect rect, string title, System.Action callback)
	{
		if(GUI.Button(rect, title))
		{
			menuOn = false;
			callback();
		}

		rect.y += rect.height * 1.2f;
	}

	void OnGUI()
	{
		// Everything scales from screen height: at 1000 px the font is 40, and buttons are 80 high
		// and 600 wide.
		int fontSize = (int)(Screen.height * 0.04f);

		GUI.skin.label.fontSize =
		GUI.skin.box.fontSize =
		GUI.skin.button.fontSize = fontSize;

		int buttonHeight = fontSize * 2;

		int buttonWidth = fontSize * 15;

		if(GUI.Button(
			position: new Rect(0, Screen.height - buttonHeight * 0.75f, buttonWidth, buttonHeight * 0.75f),
			text: "Cheats" + " - " +
			(SingletonBehaviour<GameManager>.Instance.info.IsCloudBuild ? "Cloud Build: " + SingletonBehaviour<GameManager>.Instance.info.BuildNumber : "Manual Build"))
		)
			menuOn = !menuOn;

		if(menuOn)
		{
			// The panel top sits 12 button heights above the bottom. At 1000 px that is 1000 - 960
			// = 40, and the box ends 80 px above the bottom edge, clear of the toggle button.
			float bot = Screen.height - buttonHeight * 12;

			float yPos = bot;

			int padding = fontSize * 2;

			Rect boxPosition = new Rect(fontSize, yPos, Screen.width - fontSize * 2, Screen.height - buttonHeight - yPos);

			GUI.Box(boxPosition, GUIContent.none);

			yPos += fontSize * 0.5f;
			Rect rect = new Rect(padding, yPos, buttonWidth, buttonHeight);

			if(tryingToReset)
			{
				// These two answers replace all other buttons until one of them is picked.
				CheatButton(ref rect, "NO, KEEP MY PROGRESS!", () => 
				{
					tryingToReset = false;
				});

				CheatButton(ref rect, "YES I WANT TO RESET", () => 
				{
					tryingToReset = false;
					// Deleting all PlayerPrefs also clears the saved volume levels and every other
					// stored key before the app quits.
					PlayerPrefs.DeleteAll();
					Application.Quit();
				});
			}
			else
			{
				CheatButton (ref rect, "Reset all (warning!)", () => 
				{
					tryingToReset = true;
					// Set again because CheatButton cleared it just before this action, which
					// keeps the menu open for the confirmation.
					menuOn = true;
				});

				CheatButton (ref rect, "Add $100k", () =>
				{
					MetaGame.Instance.cash += 100000;
				});

				CheatButton (ref rect, "Add $10m", () =>
				{
					MetaGame.Instance.cash += 10000000;
				});

				CheatButton (ref rect, "Unlock all characters", () =>
				{
					foreach (var character in ConfigData.Instance.data.characters)
					{
						MetaGame.Instance.SetCharacterSkill(character.Key, "numTokens", 9999);
					}

				});

				CheatButton (ref rect, "Unlock all Swipes", () =>
				{
					foreach(var item in ConfigData.Instance.data.customization)
					{
						MetaGame.Instance.SetItemTokens(item.Key, item.Value.numTokensToUnlock);
					}
					if(SingletonBehaviour<CustomizeUI>.HasInstance)
						SingletonBehaviour<CustomizeUI>.Instance.RefreshUI();
						
				});

				CheatButton (ref rect, "Upgrade all Skills +1", () =>
				{
					foreach (var character in ConfigData.Instance.data.characters)
					{
						var skills = SkillTypes.GetEnumerator();
						while(skills.MoveNext())
						{
							string skillKey = (string)skills.Current;
							int upgradeLevel = MetaGame.Instance.GetCharacterSkill(character.Key, skillKey);
							MetaGame.Instance.SetCharacterSkill(character.Key, skillKey, upgradeLevel + 1);
						}
					}
					if(SingletonBehaviour<StoreUI>.HasInstance)
						SingletonBehaviour<StoreUI>.Instance.RefreshUI();


				});
					
				CheatButton (ref rect, "Skip current quests set", () =>
				{
					SingletonBehaviour<Quests>.Instance.GenerateNewQuests();

					SingletonBehaviour<GameManager>.Instance.notifications.notificationSender.UnblockConfirmationCheck();
				});

				CheatButton (ref rect, "Complete current quests", () =>
				{
					foreach(var quest in SingletonBehaviour<Quests>.Instance.currentQuests)
					{
						SingletonBehaviour<Quests>.Instance.QuestCompleted(quest);
					}

					SingletonBehaviour<GameManager>.Instance.notifications.notificationSender.UnblockConfirmationCheck();
				});

				CheatButton (ref rect, "Allow quests replace by ad", () =>
				{
					SingletonBehaviour<Quests>.Instance.metagameData.resetTimeForUsingQuestReplacementAgain = System.DateTime.MinValue;
				});

				// Starts a second column at the top of the panel, half a screen width to the
				// right.
				rect.y = bot + fontSize * 0.5f;
				rect.x += Screen.width / 2;

				CheatButton (ref rect, "Skip all tutorials", () =>
					{
						MetaGame mg = MetaGame.Instance;

						mg.IsCompletedTutorial = true;
						mg.IsFirstPlayDone = true;
						mg.IsInitialHintsDone = true;
				        mg.IsTutorialShrineCoinsDone = true;
				        mg.IsCharacterLimitTutorialDone = true;
				        mg.IsUpgradesTutorialDone = true;

				        mg.IsShowShrineTutorial = false;
				        mg.IsShowUpgradesTutorial = false;
				        mg.SetCharacterSkill("smallNinja", "isUnlocked", 1);
				        mg.SetCharacterSkill("teleportBear", "isUnlocked", 1);


						Application.Quit();
				});

				// The label names the action the next click performs, based on the current
				// showFakeAds state.
				CheatButton (ref rect, SingletonBehaviour<AdsManager>.Instance.showFakeAds ? "Allow Ads" : "Show fake ads", () =>
				{
					SingletonBehaviour<AdsManager>.Instance.showFakeAds = !SingletonBehaviour<AdsManager>.Instance.showFakeAds;
				});

				CheatButton (ref rect, "Test notification in 60s", () =>
				{
					SingletonBehaviour<GameManager>.Instance.notifications.notificationSender.SendNotification("Bushido Bear Test Notification", "If life gives you melons, you're probably dyslexic.", System.DateTime.Now.AddMinutes(1));
				});

				CheatButton (ref rect, "Force exception", () =>
				{
					throw new System.Exception("Testing exception through cheat menu");
				});

				// Match-dependent buttons are drawn only when the match and the part they touch
				// exist, so the menu still works outside a match.
				if(SingletonBehaviour<Match>.HasInstance && SingletonBehaviour<Match>.Instance.player != null)
				{
					CheatButton (ref rect, SingletonBehaviour<Match>.Instance.player.invincible ? "Not Invincible" : "Invincible", () =>
					{
						SingletonBehaviour<Match>.Instance.player.invincible = !SingletonBehaviour<Match>.Instance.player.invincible;
						menuOn = false;
					});
				}


				if(SingletonBehaviour<Match>.HasInstance && SingletonBehaviour<Match>.Instance.stageManager != null && SingletonBehaviour<Match>.Instance.stageManager.hordeManager != null)
				{
					CheatButton (ref rect, "Skip horde", () =>
					{
						SingletonBehaviour<Match>.Instance.stageManager.hordeManager.Skip();
						// Keeps the menu open so several hordes can be skipped in a row.
						menuOn = true;
					});
				}

				if(SingletonBehaviour<Match>.HasInstance && SingletonBehaviour<Match>.Instance.arena != null)
				{
					CheatButton (ref rect, "Regen arena", () =>
					{
						SingletonBehaviour<Match>.Instance.arena.GenerateDecorations();
					});
				}
			}
		}
	}
}
