using System;
using UnityEngine;

/// <summary>
/// Sign-in to the social platform through UnityEngine.Social. AuthenticationCompleted reports every
/// attempt (signed in?); AuthenticationChanged reports each change of the signed-in state, sign-out
/// included. Nothing here waits on scaled time, so sign-in completes while Time.timeScale is 0.
/// </summary>
public class SocialController : MonoBehaviour
{
	const string autoSignInKey = "SocialAutoSignIn";

	/// <summary>
	/// False once the player signed out, until the next successful sign-in.
	/// </summary>
	public static bool CanTryAutoSignIn { get { return PlayerPrefs.GetInt(autoSignInKey, 1) == 1; } }
	/// <summary>
	/// True when the sign-in on boot succeeded.
	/// </summary>
	public static bool IsAutoSignedIn;

	public Action<bool> AuthenticationCompleted;
	public Action<bool> AuthenticationChanged;

	bool isAuthenticating;

	/// <summary>
	/// A call while an attempt runs adds nothing; its listeners get that attempt's result.
	/// </summary>
	public void AttemptAuthenticate()
	{
		if (isAuthenticating)
		{
			return;
		}
		isAuthenticating = true;
		bool wasAuthenticated = Social.localUser.authenticated;
		Social.localUser.Authenticate(success =>
		{
			isAuthenticating = false;
			Debug.Log("Social sign-in: " + success);
			if (success)
			{
				PlayerPrefs.SetInt(autoSignInKey, 1);
			}
			if (success != wasAuthenticated && AuthenticationChanged != null)
			{
				AuthenticationChanged(success);
			}
			if (AuthenticationCompleted != null)
			{
				AuthenticationCompleted(success);
			}
		});
	}

	public void AttemptSignout()
	{
		PlayerPrefs.SetInt(autoSignInKey, 0);
		IsAutoSignedIn = false;
		Social.SignOut();
		if (AuthenticationChanged != null)
		{
			AuthenticationChanged(false);
		}
	}
}
