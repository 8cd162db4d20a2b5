/*
 * Options menu. Awake localizes the labels, binds each button and sets the sound, music and
 * notification labels from current settings. Start then polls UpdateSocialButtons every 0.3 s, so
 * sign-in changes made elsewhere appear on screen. ToggleSignIn signs in or out through
 * socialControl behind a wait popup. Both the home button and the cancel action pushed in Awake
 * fade back to the main menu and destroy this screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class OptionsUI : SingletonBehaviour<OptionsUI>
{
	public Text titleText;
	public Text userIDText;
	public Button titleButton;

	public Text versionText;

	public Button soundButton;
	public Text soundButtonText;

	public Button musicButton;
	public Text musicButtonText;

	public Button tutorialButton;
	public Text tutorialButtonText;

	public Button gpgsButton;
	public Text gpgsButtonText;

	public Button gamecenterButton;
	public Text gamecenterButtonText;

	public Button leaderboardsButton;
	public Text leaderboardsButtonText;

	public Button achievementsButton;
	public Text achievementsButtonText;

	public Button notificationsButton;
	public Text notificationsButtonText;

	public Button languageButton;
	public Text languageButtonText;

	public Button newsletterButton;
	public Text newsletterButtonText;

	public Button homeButton;


	public static void InstantiateScreen ()
	{
		UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/OptionsUI");
	}


	protected override void Awake ()
	{
		base.Awake();

		userIDText.text = string.Empty;

		titleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.OptionsTitle);
		titleButton.onClick.AddListener(TitleButtonClicked);

		versionText.text = "v " + GameManager.Instance.info.Version;

		soundButton.onClick.AddListener(SoundButtonClicked);
		UpdateSoundButton();

		musicButton.onClick.AddListener(MusicButtonClicked);
		UpdateMusicButton();

		notificationsButton.onClick.AddListener(NotificationsButtonClicked);
		UpdateNotificationsButton();

		// Both platform buttons start hidden, then only the Google Play Games button is shown and
		// bound. None of this screen's code shows the Game Center button again.
		gamecenterButton.gameObject.SetActive(false);
		gpgsButton.gameObject.SetActive(false);

		gpgsButton.onClick.AddListener(ToggleSignIn);
		gpgsButton.gameObject.SetActive(true);

		UpdateSocialButtons();

		leaderboardsButton.onClick.AddListener(LeaderboardsButtonClicked);
		leaderboardsButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.Leaderboards);
		achievementsButton.onClick.AddListener(AchievementsButtonClicked);
		achievementsButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.Achievements);

		languageButton.onClick.AddListener(()=>{ LanguagesUI.InstantiateScreen(); });
		languageButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.Language);

		newsletterButton.onClick.AddListener(()=>{ NewsletterUI.InstantiateScreen(true); });
		newsletterButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.NewsletterSignup);
		// Hidden once the player is signed up. NewsletterUI.CloseUI also hides it while this
		// screen exists.
		newsletterButton.gameObject.SetActive(!MetaGame.Instance.IsNewsletterSignedUp);

		tutorialButton.onClick.AddListener(TutorialButtonClicked);
		tutorialButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.Tutorial);

		homeButton.onClick.AddListener(HomeButtonClicked);

		InputManager.Instance.PushCancelAction(HomeButtonClicked, this);
	}


	private void Start ()
	{
		// InvokeRepeating finds the method by its name, so renaming UpdateSocialButtons stops the
		// polling without any error. It runs at once and then every 0.3 s while this component is
		// active.
		InvokeRepeating("UpdateSocialButtons", 0.0f, 0.3f);
	}


	private void UpdateSoundButton ()
	{
		// Only a volume of exactly 1 reads as On, so a value such as 0.5 is labeled Off.
		soundButtonText.text = Translator.Instance.Translate(AudioManager.Instance.SfxVolume == 1 ? Translator.TranslatorKeys.SoundOn : Translator.TranslatorKeys.SoundOff);
	}


	private void SoundButtonClicked ()
	{
		// Any nonzero volume turns off, and only 0 turns back on at full volume. For example, 0.5
		// becomes 0.
		AudioManager.Instance.SfxVolume = AudioManager.Instance.SfxVolume == 0 ? 1 : 0;
		UpdateSoundButton();
	}


	private void UpdateMusicButton ()
	{
		musicButtonText.text = Translator.Instance.Translate(AudioManager.Instance.MusicVolume == 1 ? Translator.TranslatorKeys.MusicOn : Translator.TranslatorKeys.MusicOff);
	}


	private void MusicButtonClicked ()
	{
		AudioManager.Instance.MusicVolume = AudioManager.Instance.MusicVolume == 0 ? 1 : 0;
		UpdateMusicButton();
	}


	private void UpdateNotificationsButton ()
	{
		var enabled = GameManager.Instance.notifications.notificationSender.NotificationsEnabled();
		notificationsButtonText.text = Translator.Instance.Translate(enabled ? Translator.TranslatorKeys.NotificationsOn : Translator.TranslatorKeys.NotificationsOff);
	}


	private void NotificationsButtonClicked()
	{
		var enabled = GameManager.Instance.notifications.notificationSender.NotificationsEnabled();
		GameManager.Instance.notifications.notificationSender.EnableNotifications(!enabled);
		UpdateNotificationsButton();
	}


	private void UpdateSocialButtons ()
	{
		// Without social support, all four social buttons are hidden and the rest of the method is
		// skipped.
		if (!PlatformSpecifics.HasSocial())
		{
			gpgsButton.gameObject.SetActive(false);
			gamecenterButton.gameObject.SetActive(false);
			leaderboardsButton.gameObject.SetActive(false);
			achievementsButton.gameObject.SetActive(false);
			return;
		}

		var authenticated = Social.localUser.authenticated;
		var key = authenticated ? Translator.TranslatorKeys.SignedIn : Translator.TranslatorKeys.SignedOut;
		gpgsButtonText.text = Translator.Instance.Translate(key);
		gamecenterButtonText.text = Translator.Instance.Translate(key);

		// Leaderboards and achievements stay visible but can't be pressed until the user is signed
		// in.
		leaderboardsButton.interactable = authenticated;
		achievementsButton.interactable = authenticated;

		// On iPhone the Game Center button becomes non-interactive once signed in, which matches
		// ToggleSignIn ignoring taps there while authenticated.
		if (Application.platform == RuntimePlatform.IPhonePlayer && authenticated)
		{
			gamecenterButton.interactable = false;
		}
	}


	private void LeaderboardsButtonClicked ()
	{
		var loggedIn = Social.localUser.authenticated;
		if (loggedIn)
		{
			Social.ShowLeaderboardUI();
		}
	}


	private void AchievementsButtonClicked ()
	{
		var loggedIn = Social.localUser.authenticated;
		if (loggedIn)
		{
			Social.ShowAchievementsUI();
		}
	}


	private void HomeButtonClicked ()
	{
		InputManager.Instance.RemoveCancelAction(HomeButtonClicked);
		// Fades in over 0.15 s. Once the screen is fully covered, the main menu is created and
		// this screen destroyed, then the fade out runs over 0.6 s.
		ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () =>
			{
				MainMenuUI.InstantiateScreen();
				Destroy (gameObject);
				ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
			}, 0.15f);
	}


	private void TitleButtonClicked ()
	{
		// Reveals the user ID under the title on tap; the label starts empty.
		userIDText.text = GameManager.Instance.info.UserID;
	}


	private void TutorialButtonClicked ()
	{
		ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () =>
			{
				Destroy (gameObject);
				// Starts a new match in the tutorial stage group while the options screen is
				// destroyed behind the fade.
				Match.InstantiateNewMatch(StageManager.StageGroup.tutorial, false, null);
			}, 0.15f);
	}


	private void ToggleSignIn ()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer && Social.localUser.authenticated)
		{
			return;
		}

		var message = Translator.Instance.Translate(Translator.TranslatorKeys.PleaseWait);
		// A popup with no button text or callback acts as a blocking wait curtain until
		// authentication reports back.
		var thisCurtain = UIManager.Instance.InstantiateDefaultPopup(message, null, null);

		// Declared null first so the lambda can refer to itself. It unsubscribes from both events
		// on its first call, leaving no handler behind for a later attempt.
		System.Action<bool> onAuthCompleted = null;
		onAuthCompleted = (signedIn) =>
		{
			Destroy(thisCurtain.gameObject);
			UpdateSocialButtons();
			GameManager.Instance.socialControl.AuthenticationCompleted -= onAuthCompleted;
			GameManager.Instance.socialControl.AuthenticationChanged -= onAuthCompleted;
		};

		GameManager.Instance.socialControl.AuthenticationCompleted += onAuthCompleted;

		// When already signed in, the tap signs out and the handler also listens to
		// AuthenticationChanged. When signed out, it waits only for AuthenticationCompleted.
		if (Social.localUser.authenticated)
		{
			GameManager.Instance.socialControl.AuthenticationChanged += onAuthCompleted;
			GameManager.Instance.socialControl.AttemptSignout();
		}
		else
		{
			GameManager.Instance.socialControl.AttemptAuthenticate();
		}
	}
}
