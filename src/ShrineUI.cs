/*
 * Runs the shrine screen, where the player either donates coins or takes a free try for random
 * rewards. InstantiateScreen sets the paid flag, and Start then configures the donate button for
 * that mode and wires home, full-screen and cancel input. A donate click clears the old cards and
 * calls GiveRewards, which applies each drawn reward to MetaGame, raises the static events and
 * adds a card per reward. It then charges, or records the free-try time, and starts the animation.
 * DonateAnimationDone later positions the detail buttons and shows a popup for each character
 * unlocked meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShrineUI : SingletonBehaviour<ShrineUI> {
	public Text cashAmount;
	public Button donateButton;
	public Transform donateButtonPaidLabelContainer;
	public Text donateButtonDonateText;
	public Image donateButtonCoinIcon;
	public Text donateButtonCostText;
	public Text donateButtonToShrineText;
	public Text donateButtonAltLabel; // for the free ad donation
	public Button homeButton;
	public Button fullScreenButton;
	public Animator animator;
	public GameObject rewardsContainer;
	public Transform buttonsContainer;

	public static Action<bool> OnShrineRewardsStart;
    public static Action<string, int, string> OnShrineRewardGiven;
    public static Action<int> OnShrinePay;

	private bool isPaidShrine;
	/// <summary>
	/// Collects the names from MetaGame's unlock event; _DonateAnimationDone shows a popup for each
	/// one.
	/// </summary>
	private List<string> charactersUnlocked = new List<string>();
	
	public static void InstantiateScreen(bool paidShrine) {
		var shrineScreen = SingletonBehaviour<UIManager>.Instance.InstantiateOnScreensContainer("Prefabs/UI/ShrineUI").GetComponent<ShrineUI>();
		// Awake has already run inside the instantiate call, so it must not depend on this flag;
		// Start runs later and sees it.
		shrineScreen.isPaidShrine = paidShrine;
	}
	
	protected override void Awake() {
		base.Awake();

		UpdateCash();
		MetaGame.Instance.OnCharacterUnlocked += OnCharacterUnlocked;
	}

	void Start() {
		if(isPaidShrine) {
			donateButtonPaidLabelContainer.gameObject.SetActive(true);
			donateButtonAltLabel.gameObject.SetActive(false);
			donateButtonDonateText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineDonate); 
			donateButtonToShrineText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineToShrine); 
			donateButtonCoinIcon.gameObject.SetActive(true);
			donateButtonCostText.gameObject.SetActive(true);
			donateButtonCostText.text = MetaGame.Instance.shrineDonationCost.ToString("n0");
			donateButton.interactable = CanClickDonateButton();
		} else {
			donateButtonPaidLabelContainer.gameObject.SetActive(false);
			donateButtonAltLabel.gameObject.SetActive(true);
			donateButtonAltLabel.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineFreeTry); 
			donateButton.interactable = true;
		}

		donateButton.onClick.AddListener(DonateButtonClicked);
		homeButton.onClick.AddListener(HomeButtonClicked);
		// The cancel input is routed to the same handler, and HomeButtonClicked removes it again
		// before leaving.
		SingletonBehaviour<InputManager>.Instance.PushCancelAction(HomeButtonClicked, this);
		fullScreenButton.onClick.AddListener(HomeButtonClicked);

		if(MetaGame.Instance.IsShowShrineTutorial) {
			SingletonBehaviour<UIManager>.Instance.InstantiateMultiStepMessage(Translator.TranslatorMultistepKeys.ShrineDonateTest, new GameObject[] {
				donateButton.gameObject,
			}, null, GameResourceName.popupMaster);
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		if(MetaGame.HasInstance) {
			MetaGame.Instance.OnCharacterUnlocked -= OnCharacterUnlocked;
		}
	}

	void OnCharacterUnlocked(string characterName) {
		charactersUnlocked.Add(characterName);
		// Leaving by a full-screen tap is blocked once a character unlocks, until
		// _DonateAnimationDone re-enables it.
		fullScreenButton.interactable = false;
	}

	void UpdateCash() {
		cashAmount.text = MetaGame.Instance.cash.ToString("n0");
	}

	/// <summary>
	/// Precedence runs tutorial, forced default, paid, then free. The tutorial set holds a single
	/// character-token entry of 1, and each other case picks one configured set at random.
	/// </summary>
	PossibleRewards GetPossibleRewards(bool forceDefaultRewards, bool forceTutorialReward) {
		if(forceTutorialReward) {
			return new PossibleRewards {
				tokens = new int[] { 1 }
			};
		}

		if(forceDefaultRewards) {
			return ConfigData.Instance.data.shrineDefaultRewards[UnityEngine.Random.Range(0, ConfigData.Instance.data.shrineDefaultRewards.Length)];
		}
		
		if(isPaidShrine) {
			return ConfigData.Instance.data.shrinePaidRewards[UnityEngine.Random.Range(0, ConfigData.Instance.data.shrinePaidRewards.Length)];
		}
		
		// Post-increment: with shrineAdPayoutNum at 0, table 0 is used and 1 is stored, so each
		// call moves on to the next table.
		var adRewards = ConfigData.Instance.data.shrineAdRewards[MetaGame.Instance.shrineAdPayoutNum++];
		return adRewards[UnityEngine.Random.Range(0, adRewards.Length)];
	}
	
	
	/// <summary>
	/// Undoes the ignoreCallbacks increment made in GiveRewards. It then moves the detail buttons
	/// and locks the cards and the full-screen button until the coroutine below releases them.
	/// </summary>
	void DonateAnimationDone() {
		SingletonBehaviour<InputManager>.Instance.ignoreCallbacks--;
		UpdateRewardButtons();
		fullScreenButton.interactable = false;
		foreach(Transform child in rewardsContainer.transform) {
			var rewardUI = child.GetComponent<RewardBaseUI>();
			if(rewardUI) {
				rewardUI.detailButton.interactable = false;
			}
		}

		StartCoroutine(_DonateAnimationDone());
	}

	/// <summary>
	/// The cash text refreshes after 0.2 s and input is released at 1 s. The unlock popups then
	/// show one at a time, each waiting for its click.
	/// </summary>
	IEnumerator _DonateAnimationDone() {
		yield return new WaitForSeconds(0.2f);
		UpdateCash();
		yield return new WaitForSeconds(0.8f);
		fullScreenButton.interactable = true;
		foreach(Transform child in rewardsContainer.transform) {
			var rewardUI = child.GetComponent<RewardBaseUI>();
			if(rewardUI) {
				rewardUI.detailButton.interactable = true;
			}
		}
		foreach (string bear in charactersUnlocked)
		{
			var popup_NewBear = Popup_NewBearUnlocked.InstantiateScreen(bear);
			yield return popup_NewBear.WaitForClick();
		}
	}
	
	/// <summary>
	/// Paid mode needs cash of at least the donation cost, so 299 against a cost of 300 fails. Free
	/// mode needs MetaGame to report the ad shrine as available.
	/// </summary>
	bool CanClickDonateButton() {
		if(isPaidShrine && MetaGame.Instance.cash < MetaGame.Instance.shrineDonationCost) {
			return false;
		}

		if(!isPaidShrine && !MetaGame.Instance.IsAdShrineAvailable()) {
			return false;
		}

		return true;
	}
	
	void DonateButtonClicked() {
		if(!CanClickDonateButton()) {
			return;
		}
		
		var isTutorialReward = false;
		// The first donation during the shrine tutorial ends the tutorial and forces the tutorial
		// reward set.
		if(MetaGame.Instance.IsShowShrineTutorial) {
			SingletonBehaviour<UIManager>.Instance.TutorialOffAndRemoveAll();
			MetaGame.Instance.IsShowShrineTutorial = false;
			// ajustamos los juegos a la hora que avanzó el tuto
			// para evitar saltos erroneos del personaje que estaba seleccionado
			MetaGame.Instance.NumGamesCompletedWhenShrineTutorialWasDone = MetaGame.Instance.numGamesCompleted;
			isTutorialReward = true;
		}
		
		// Hiding the button blocks a second donation. The old cards and the detail buttons moved
		// out of them are cleared before new ones are built.
		donateButton.gameObject.SetActive(false);
		foreach(Transform child in rewardsContainer.transform) {
			Destroy (child.gameObject);
		}
		foreach(Transform child in buttonsContainer.transform) {
			Destroy (child.gameObject);
		}

		GiveRewards(false, isTutorialReward);

	}
	
	/// <summary>
	/// Each category draws one random entry from its array. Coins count only above zero, and a
	/// powerup of "null" or empty means none. Token entries are counts of random draws, and any
	/// draw that returns null is skipped. gaveAReward decides the payment and fallback below.
	/// </summary>
	void GiveRewards(bool forceDefaultRewards, bool forceTutorialReward) {
		bool gaveAReward = false;

		if(OnShrineRewardsStart != null) {
			OnShrineRewardsStart(isPaidShrine);
		}

		// Tags every reward event from a fallback default draw; it is null for normal draws.
		var analyticsCustomArgPerReward = forceDefaultRewards ? "using_default_rewards" : null;

		PossibleRewards rewards = GetPossibleRewards(forceDefaultRewards, forceTutorialReward);
		if(rewards.coins != null && rewards.coins.Length > 0) {
			var coins = rewards.coins[UnityEngine.Random.Range(0, rewards.coins.Length)];
			if(coins > 0) {
				gaveAReward = true;
				MetaGame.Instance.cash += coins;

				if(OnShrineRewardGiven != null) {
					OnShrineRewardGiven("coins", coins, analyticsCustomArgPerReward);
				}

				var uiObj = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/RewardCoinsUI", 
				                                                                        rewardsContainer.transform);
				RewardCoinsUI ui = uiObj.GetComponent<RewardCoinsUI>();
				ui.Init(coins);
			}
		}

		if(rewards.powerups != null && rewards.powerups.Length > 0) {
			var powerup = rewards.powerups[UnityEngine.Random.Range(0, rewards.powerups.Length)];
			if(powerup != "null" && powerup != string.Empty) {
				// Only one powerup is held; this overwrites any earlier one.
				MetaGame.Instance.powerupAtGameStart = powerup;
				gaveAReward = true;

				if(OnShrineRewardGiven != null) {
					OnShrineRewardGiven("powerup_" + powerup, 1, analyticsCustomArgPerReward);
				}

				var uiObj = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/RewardPowerUpUI", 
				                                                                        rewardsContainer.transform);
				RewardPowerUpUI ui = uiObj.GetComponent<RewardPowerUpUI>();
				ui.Init(powerup);
			}
		}

		if(rewards.tokens != null && rewards.tokens.Length > 0) {
			var tokens = rewards.tokens[UnityEngine.Random.Range(0, rewards.tokens.Length)];
			// Example: an entry of 3 runs three draws, each adding one token, one event and one
			// card.
			for(int i = 0; i < tokens; ++i) {
				var characterName = MetaGame.Instance.GetRandomCharacterToken();
				if(characterName != null) {
					gaveAReward = true;
					MetaGame.Instance.AddCharacterToken(characterName);

					if(OnShrineRewardGiven != null) {
						OnShrineRewardGiven(characterName + "_token", 1, analyticsCustomArgPerReward);
					}

					var uiObj = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/RewardCharacterTokenUI", 
					                                                                        rewardsContainer.transform);
					RewardCharacterTokenUI ui = uiObj.GetComponent<RewardCharacterTokenUI>();
					ui.Init(characterName);
				}
			}
		}

		if(rewards.itemTokens != null && rewards.itemTokens.Length > 0) {
			var tokens = rewards.itemTokens[UnityEngine.Random.Range(0, rewards.itemTokens.Length)];
			for(int i = 0; i < tokens; ++i) {
				var itemToken = MetaGame.Instance.GetRandomItemToken(RandomItemFrom.shrine);
				if(itemToken != null) {
					gaveAReward = true;
					MetaGame.Instance.SetItemTokens(itemToken, MetaGame.Instance.GetItemTokens(itemToken) + 1);

					if(OnShrineRewardGiven != null) {
						OnShrineRewardGiven(itemToken + "_item_token", 1, analyticsCustomArgPerReward);
					}

					var uiObj = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/RewardItemTokenUI", 
					                                                                        rewardsContainer.transform);
					RewardItemTokenUI ui = uiObj.GetComponent<RewardItemTokenUI>();
					ui.Init(itemToken);
				}
			}
		}

		// The cost is taken only once something was given, and after coin rewards were added. For
		// example, cash 1000 with a cost of 300 and a coin reward of 200 ends at 900.
		if(gaveAReward) {
			if(isPaidShrine) {
				MetaGame.Instance.cash -= MetaGame.Instance.shrineDonationCost;
				UpdateCash();
				if (OnShrinePay != null) {
                    OnShrinePay(MetaGame.Instance.shrineDonationCost);
				}
				animator.SetTrigger("donate");
				SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxShrineDonate), 1.0f, 1.0f, 0.0f, false, true);
			} else {
				// Free mode charges nothing and records when the try was used.
				MetaGame.Instance.latestShrineAdsUsageTime = DateTime.Now;
				animator.SetTrigger("gift");
			}
			// Raised here and lowered in DonateAnimationDone, bracketing the reward animation.
			SingletonBehaviour<InputManager>.Instance.ignoreCallbacks++;
			SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxShrineWarmUp), 1.0f, 1.0f, 0.6f, false, true);
			SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxShrineCollect), 1.0f, 1.0f, 2.0f, false, true);
		} else if(forceDefaultRewards) {
			Debug.LogError("No rewards to donate, not discounting coins either");
		} else {
			// The normal set gave nothing, so this retries with default rewards, which raises
			// OnShrineRewardsStart a second time.
			GiveRewards(true, false);
		}

		if(MetaGame.Instance.numUnlockedCharacters > 99) {
			Debug.Log("pass");
		}
	}

	void UpdateRewardButtons() {
		// Forces the layout so the cards have their final positions before InitButton reparents
		// each detail button, keeping its world position.
		Canvas.ForceUpdateCanvases();

		foreach(Transform child in rewardsContainer.transform) {
			var rewardUI = child.GetComponent<RewardBaseUI>();
			if(rewardUI) {
				rewardUI.InitButton(buttonsContainer);
			}
		}
	}
	
	void HomeButtonClicked() {
		SingletonBehaviour<InputManager>.Instance.RemoveCancelAction(HomeButtonClicked);
		// The fade covers the screen first; only then is this screen destroyed and the main menu
		// built, and the follow-up fade uncovers it.
		SingletonBehaviour<ScreenTransitions>.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, delegate() {
			Destroy (this.gameObject);
			MainMenuUI.InstantiateScreen();
			SingletonBehaviour<ScreenTransitions>.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade);
		});
	}
}
