using System;
using UnityEngine;

/// <summary>
/// Signs in to the social platform at boot, unless the player signed out before; the loading
/// screen waits while IsAuthenticationInProgress.
/// </summary>
public class SignInToSocialOnBoot : MonoBehaviour
{
	public bool IsAuthenticationInProgress { get; private set; }

	void Awake()
	{
		IsAuthenticationInProgress = PlatformSpecifics.HasSocial() && SocialController.CanTryAutoSignIn && !Social.localUser.authenticated;
	}

	/// <summary>
	/// In Start, so the components added after this one (Achievements) already listen.
	/// </summary>
	void Start()
	{
		if (!IsAuthenticationInProgress)
		{
			return;
		}

		var socialControl = GetComponent<SocialController>();
		Action<bool> onCompleted = null;
		onCompleted = signedIn =>
		{
			socialControl.AuthenticationCompleted -= onCompleted;
			SocialController.IsAutoSignedIn = signedIn;
			IsAuthenticationInProgress = false;
		};
		socialControl.AuthenticationCompleted += onCompleted;
		socialControl.AttemptAuthenticate();
	}
}
