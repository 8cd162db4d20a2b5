/*
 * Newsletter sign-up screen. Awake registers CloseUI as the cancel action and localizes the
 * labels. Send trims the typed address, passes it to NewsletterSignup and shows any returned
 * error. On success it credits a cash reward, marks the player as signed up and shows a
 * confirmation popup whose OK button closes the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsletterUI : SingletonBehaviour<NewsletterUI>
{
	[SerializeField] private Button optionsButton;
	[SerializeField] private Button sendButton;
	[SerializeField] private Button notNowButton;
	[SerializeField] private InputField emailInput;
	[SerializeField] private Text errorLabel;
	[SerializeField] private Text titleText;
	[SerializeField] private Text bodyText;
	[SerializeField] private Text emailPlaceholderText;
	[SerializeField] private Text sendButtonText;
	[SerializeField] private Text notNowButtonText;

	public static NewsletterUI InstantiateScreen(bool showOptionsButton)
	{
		var screen = UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/NewsletterUI").GetComponent<NewsletterUI>();

		// The extra close button appears only when the caller passes true, as the options menu
		// does.
		screen.optionsButton.gameObject.SetActive(showOptionsButton);

		return screen;
	}


	public void CloseUI ()
	{
		InputManager.Instance.RemoveCancelAction(CloseUI);
		// Destroy takes effect at the end of the frame, so the lines below still run. Once the
		// player is signed up, the options screen's newsletter button is hidden if that screen
		// exists.
		Destroy (gameObject);

		// Disable options button.
		if (MetaGame.Instance.IsNewsletterSignedUp && OptionsUI.HasInstance)
		{
			OptionsUI.Instance.newsletterButton.gameObject.SetActive(false);
		}
	}


	public void GiveBribe ()
	{
		MetaGame.Instance.cash += 400;
		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxCoinCollect), 1f, 1f, 0f, false, true);
		MetaGame.Instance.IsNewsletterSignedUp = true;

		// popup is declared before it is assigned so the OK lambda can capture the variable and
		// deinit this same popup before closing the screen.
		DefaultPopup popup = null;
		popup = UIManager.Instance.InstantiateDefaultPopup(Translator.Instance.Translate(Translator.TranslatorKeys.NewsletterRewards), Translator.Instance.Translate(Translator.TranslatorKeys.OK), () => { popup.Deinit(); CloseUI(); });
	}


	protected override void Awake ()
	{
		base.Awake();

		InputManager.Instance.PushCancelAction(CloseUI, this);

		errorLabel.enabled = false;
		errorLabel.text = string.Empty;
		optionsButton.onClick.AddListener(CloseUI);
		sendButton.onClick.AddListener(SendEmail);
		notNowButton.onClick.AddListener(CloseUI);

		titleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.NewsletterTitle);
		bodyText.text = Translator.Instance.Translate(Translator.TranslatorKeys.NewsletterBody);
		emailPlaceholderText.text = Translator.Instance.Translate(Translator.TranslatorKeys.NewsletterEmailPlaceholder);
		sendButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.NewsletterButtonSend);
		notNowButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.NewsletterButtonNotNow);
	}


	private void SendEmail ()
	{
		string email = emailInput.text.Trim();

		string error = NewsletterSignup.SendEmail(email);
		errorLabel.text = error;
		// An empty or null error means the sign-up was accepted. Any error text keeps the screen
		// open with the message visible.
		errorLabel.enabled = !string.IsNullOrEmpty(error);
		if (errorLabel.enabled)
		{
			return;
		}

		GiveBribe();
	}
}
