/*
 * Tracks a fixed table of achievements keyed by enum, each tied to a platform achievement ID, and
 * awards them from game events. Start builds the table, subscribes to match, unlock, shrine and
 * sign-in events, then restores completion flags from PlayerPrefs, so the table exists before any
 * handler reads it. Handlers funnel into AddAchievement, which skips completed entries and reports
 * progress through Social, or in the editor completes locally and shows a banner.
 * SetAchievementIdDone records completion both in the table and in PlayerPrefs, and signing in
 * also pulls completed achievements from the platform into the same table.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;
using System.Collections.Generic;

public class Achievements : SingletonBehaviour<Achievements> 
{
	private bool bEnableAchievementPrintouts = false;
	private bool showingBannerPopup = false;
	
	/// <summary>
	/// A value type, so changing an entry held in the dictionary means copying it out, editing it
	/// and writing it back, as SetAchievementIdDone does.
	/// </summary>
	public struct AchievementData 
	{
		public AchievementType 	type;
		public string 			achievementID;
		public bool 			completed;
	}
	
	Dictionary<AchievementType, AchievementData> achievements;
	
	public enum AchievementType
	{
	    ReachWave10,
		ReachWave20,
		ReachWave30,
		Combo10,
		Combo15,
		LoneCub,
		SmokyBear,
		MeatyBear,
		ThiefBear,
		ZombieBear,
		BulletproofBear,
		NeoBear,
		ChefBear
	}
	
	/// <summary>
	/// Character names re-checked after a shrine reward; each one matches a branch in
	/// OnCharacterUnlocked.
	/// </summary>
	string [] asInternalNamesOfBearsWithAchievements = new string[]
	{
		"smallNinja",
		"teleportBear",
		"bigNinja",
		"thiefBear",
		"zombieBear",
		"arrowBear",
		"neoBear",
		"chefBear"
	};
	
	/// <summary>
	/// Uses Dictionary.Add, so registering the same type twice throws.
	/// </summary>
	private void CreateAchievement(AchievementType _type, string ID)
	{
		AchievementData achievementGot = new AchievementData();
		achievementGot.type = _type;
		achievementGot.achievementID = ID;
		achievementGot.completed = false;
		achievements.Add(_type, achievementGot);
	}
	
	/// <summary>
	/// Linear search by ID; an ID absent from the table throws ArgumentException, so every ID
	/// reported as done must be one created in Start.
	/// </summary>
	private void SetAchievementIdDone(string ID)
	{
		foreach (AchievementType type in achievements.Keys)
		{
			if (achievements[type].achievementID == ID)
			{
				AchievementData achievement = achievements[type];
				achievement.completed = true;
				achievements[type] = achievement;
				
				// Persisted flag that LoadAchievementsFromPrefs reads back on the next Start.
				PlayerPrefs.SetInt("ach_done_" + ID, 1);
				// Returns right after the write, so the Keys enumeration does not continue after
				// the dictionary changed.
				return;
			}
		}
		
		throw new System.ArgumentException("Achievement ID not found", ID);
	}
	
	private void Start()
	{
		achievements = new Dictionary<AchievementType, AchievementData>();
		
		CreateAchievement(AchievementType.ReachWave10, "CggI__PEnmYQAhAG");
		CreateAchievement(AchievementType.ReachWave20, "CggI__PEnmYQAhAI");
		CreateAchievement(AchievementType.ReachWave30, "CggI__PEnmYQAhAJ");

		CreateAchievement(AchievementType.Combo10,     "CggI__PEnmYQAhAL");
		CreateAchievement(AchievementType.Combo15,     "CggI__PEnmYQAhAM");

		CreateAchievement(AchievementType.LoneCub,		"CggI__PEnmYQAhAN");
		CreateAchievement(AchievementType.SmokyBear,	"CggI__PEnmYQAhAO");
		CreateAchievement(AchievementType.MeatyBear,	"CggI__PEnmYQAhAP");
		CreateAchievement(AchievementType.ThiefBear,	"CggI__PEnmYQAhAQ");
		CreateAchievement(AchievementType.ZombieBear,	"CggI__PEnmYQAhAR");
		CreateAchievement(AchievementType.BulletproofBear,"CggI__PEnmYQAhAS");
		CreateAchievement(AchievementType.NeoBear,		"CggI__PEnmYQAhAT");
		CreateAchievement(AchievementType.ChefBear,		"CggI__PEnmYQAhAW");
		
		
		MatchStats.OnComboIncrease += OnComboIncrease;
		MatchStats.OnNumWaveIncrease += OnNumWaveIncrease;
		MetaGame.Instance.OnCharacterUnlocked += OnCharacterUnlocked;
		ShrineUI.OnShrineRewardGiven += OnShrineRewardGiven;
		SingletonBehaviour<GameManager>.Instance.socialControl.AuthenticationChanged += OnSocialSignIn;
		
		// Must follow the CreateAchievement calls, since it walks the table they fill.
		LoadAchievementsFromPrefs();
	}
	
	protected override void OnDestroy() 
	{
		base.OnDestroy();
		
		MatchStats.OnComboIncrease -= OnComboIncrease;
		MatchStats.OnNumWaveIncrease -= OnNumWaveIncrease;
		
		// Checks HasInstance before touching these singletons during teardown.
		if (MetaGame.HasInstance)
		{
			MetaGame.Instance.OnCharacterUnlocked -= OnCharacterUnlocked;
		}
		
		ShrineUI.OnShrineRewardGiven -= OnShrineRewardGiven;
		
		if (SingletonBehaviour<GameManager>.HasInstance)
		{
			SingletonBehaviour<GameManager>.Instance.socialControl.AuthenticationChanged -= OnSocialSignIn;
		}
	}
	
	void OnSocialSignIn (bool authenticated) 
	{
		if (!authenticated)
		{
			return;
		}
		
		// The callback walks the platform's list; any completed ID not created in Start makes
		// SetAchievementIdDone throw inside the callback.
		Social.LoadAchievements( (IAchievement[] achs) =>
		{
			Debug.Log("Social.LoadAchievements callback");
			foreach (IAchievement ach in achs)
			{
				Debug.Log("-- Achievement id: " + ach.id + " completed: " + ach.completed);
	
				if (ach.completed)
				{
					SetAchievementIdDone(ach.id);
				}
			}
		});
	}
	
	private void LoadAchievementsFromPrefs()
	{
		// Iterates a copy of the keys because SetAchievementIdDone writes into the dictionary
		// during the loop.
		List<AchievementType> types = new List<AchievementType>(achievements.Keys);
		
		foreach (AchievementType type in types)
		{
			string id = achievements[type].achievementID;
			bool achievementDone = (PlayerPrefs.GetInt("ach_done_" + id, 0) == 1);
			if (achievementDone)
			{
				SetAchievementIdDone(id);
			}
		}
	}
	
	/// <summary>
	/// The dictionary indexer throws KeyNotFoundException for a type never created.
	/// </summary>
	private bool HasAchievement(AchievementType type)
	{
		return achievements[type].completed;
	}
	
	/// <summary>
	/// Banners queue through showingBannerPopup: a second call waits until the first has shown for
	/// 3 s and the 1 s gap after Deinit has passed, so two awards at once appear about 4 s apart.
	/// </summary>
	IEnumerator ShowInternalBanner(AchievementData achievement)
	{
		while (showingBannerPopup)
		{
			yield return null;
		}
		
		showingBannerPopup = true;
		
		GameObject popupObject = SingletonBehaviour<UIManager>.Instance.InstantiateOnHighPriorityPopups("Prefabs/UI/AchievementPopupUI");
		AchievementPopupUI popup = popupObject.GetComponent<AchievementPopupUI>();
		popup.Init(achievement);
		
		yield return new WaitForSeconds(3.0f);
		
		popup.Deinit();

		yield return new WaitForSeconds(1.0f);
		
		showingBannerPopup = false;
	}
	
	private void AddAchievement(AchievementType type)
	{
		Printout("AddAchievement() start " + type);
		
		if (HasAchievement(type))
		{
			Printout("AddAchievement(): already has achievement");
			return;
		}
		
		// The editor path completes locally and shows the banner without contacting Social;
		// outside the editor no banner is shown here.
		if (Application.isEditor)
		{
			SetAchievementIdDone(achievements[type].achievementID);
			StartCoroutine(ShowInternalBanner(achievements[type]));
			return;
		}
		
		// Awards made while signed out are dropped, not queued.
		if (!Social.localUser.authenticated)
		{
			Printout("AddAchievement(): not authenticated");
			return;
		}
		
		string achievementID = achievements[type].achievementID;
		// Completion is recorded only when the platform confirms success; a failure leaves the
		// entry open, so a later event tries again.
		Social.ReportProgress (achievementID, 100.0f, (bool success) =>
			{
				Printout("Social.ReportProgress() " + type + " success: " + success);
				if (success) 
				{
					SetAchievementIdDone(achievementID);
				}
				else 
				{
					Debug.LogError("Failed to report progress on achievement: " + type.ToString());
				}
			});
	}

	void OnComboIncrease ( int iCombolength )
	{
		// Thresholds are cumulative: a combo of 15 requests both Combo10 and Combo15, and ones
		// already completed return early in AddAchievement.
		if(iCombolength>=10)	{ AddAchievement(AchievementType.Combo10); }
		if(iCombolength>=15)	{ AddAchievement(AchievementType.Combo15); }
	}
	
	void OnNumWaveIncrease ( int iWaveNumber )
	{			
		// For example, wave 25 requests ReachWave10 and ReachWave20.
		if(iWaveNumber>=10)	{ AddAchievement(AchievementType.ReachWave10); }
		if(iWaveNumber>=20)	{ AddAchievement(AchievementType.ReachWave20); }
		if(iWaveNumber>=30)	{ AddAchievement(AchievementType.ReachWave30); }
	}
	
	void OnCharacterUnlocked ( string character )
	{
		Printout(character + " is unlocked");
		
		if ( character == "smallNinja" ) { AddAchievement ( AchievementType.LoneCub ); }
		
		if ( character == "teleportBear" ) { AddAchievement ( AchievementType.SmokyBear ); }
		
		if ( character == "bigNinja" ) { AddAchievement ( AchievementType.MeatyBear ); }
		
		if ( character == "thiefBear" ) { AddAchievement ( AchievementType.ThiefBear ); }
		
		if ( character == "zombieBear" ) { AddAchievement ( AchievementType.ZombieBear ); }
		
		if ( character == "arrowBear" ) { AddAchievement ( AchievementType.BulletproofBear ); }
			
		if ( character == "neoBear" ) { AddAchievement ( AchievementType.NeoBear ); }
		
		if ( character == "chefBear" ) { AddAchievement ( AchievementType.ChefBear ); }
		
	}
	
	/// <summary>
	/// Ignores its arguments; it re-runs the unlock check for every listed bear that is currently
	/// unlocked and relies on AddAchievement to skip ones already held.
	/// </summary>
	void OnShrineRewardGiven( string type, int quantity, string note = null)
	{	
		//check all the characters
		for( int i=0 ; i<asInternalNamesOfBearsWithAchievements.Length ; i++ ) 
		{
			if(MetaGame.Instance.IsCharacterUnlocked( asInternalNamesOfBearsWithAchievements[i] ))
			{
				OnCharacterUnlocked( asInternalNamesOfBearsWithAchievements[i] );
			}
		}		
	}
	
	/// <summary>
	/// Debug logging gated by bEnableAchievementPrintouts, which is false here.
	/// </summary>
	void Printout(string s)
	{
		if (bEnableAchievementPrintouts)
		{
			Debug.Log(s);
		}
	}
}
