using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Specific properties for certain platforms
/// </summary>
public class PlatformSpecifics
{
	public static readonly string[] PingURLS = {
		"https://www.google.com/blank.html",
		"https://cdn.example/blank"
	};

	static public bool HasSocial()
	{
		return true;
	}
	
	static public bool HasToInitFB()
	{
		return true;
	}
	
	static public bool DoesIAP()
	{
		return true;
	}
	
	static public bool AllowsLandscape()
	{
		return false;
	}
	
	static public bool IsDemo()
	{
		return false;
	}
	
	static public bool RunsInBackground()
	{
		return false;
	}
	
	static public string GetPingURL()
	{
		return "https://www.google.com";
	}
	
	static public string TapStringFix(ref string text)
	{
		
		text = text.Replace("Click", "Tap").Replace("click", "tap");
		return text;
	}
	
	static public bool UsesRaygun(){
		return  true;
	}
	
	static public bool IsFacebook()
	{
		return false;
	}
	
	static public bool SignInWantsPrompt()
	{
		return true;
	}

	static public bool IsUserSignedIn()
	{
		return Social.localUser.authenticated;
	}

	static public void ProperQuit()
	{
		Debug.Log("Application.Quit()");

#if UNITY_ANDROID
		AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
		activity.Call<bool>("moveTaskToBack", true);
#endif
	}
	
	static public bool ShowReplayKit()
	{
		return false;
	}

	static public bool DoesNotifications()
	{
		return true;
	}

	static public bool WantsNotificationConfirmation()
	{
		return false;
	}

}
