/*
 * Serves localized text through a lazily created singleton. On first access it loads one config
 * per Language member into four per-language tables: plain strings, string arrays, nested
 * dictionaries and multi-step messages. It logs enum keys that a language lacks and cross-checks
 * dictionary entries against English. Then it picks the language from the saved preference, or
 * else from the device language. Every lookup indexes the current language's table by the enum
 * member's name.
 */
using UnityEngine;
using System.Collections.Generic;

public class Translator
{
    /// <summary>
    /// Member names also serve as config file names under Configs/Languages and as the value saved
    /// in PlayerPrefs, so renaming one changes both.
    /// </summary>
    [System.Serializable]
    public enum Language { english, spanish, french, german, italian, brazilian, russian, japanese, korean, chinese };

    /// <summary>
    /// Each member's name is the lookup string in a language's "strings" table. CheckAllKeys logs
    /// every member that a language file lacks.
    /// </summary>
    public enum TranslatorKeys
    {
        // MAIN MENU
        MainMenuPlay,
        MainMenuUpgrade,
        MainMenuShrine,
        MainMenuStore,
        MainMenuCustomize,
        MainMenuQuests,
        // SHRINE
        ShrineDonate,
        ShrineToShrine,
        ShrineFreeTry,
        ShrineTokenRewardTitle,
        ShrineTokenRewardCollectedSome,
        ShrineTokenRewardCollectedAll,
        ShrineCoinsRewardTitle,
        ShrinePowerupRewardTitle,
        ShrinePowerupRewardSubtitle,
        ShrineDetailCharacter,
        ShrineDetailCharacterUnlocked,
        ShrineDetailSwipe,
        ShrineDetailSwipeUnlocked,
        ShrineDetailPowerup,
        ShrineBearUnlockedTitle,
        // CHARACTER UI
        CharacterUIRequiredTokens,
        // STORE
        StoreTitle,
        StoreItemUpgrade,
        StoreItemLevel,
        StoreItemMaxedOut,
        StoreItemMaxedOutLongDesc,
        // MATCH UI
        MatchScore,
        MatchWave,
        MatchBonus,
        MatchRestartButton,
        MatchGameOverButton,
        // GAME MESSAGES
        GameStartStartButtonText,
        GameContinueButtonText,
        GameEndButtonText,
        AdContinueButtonText,
        GameEndStatsLongestCombo,
        GameEndStatsWatchAdText,
        GameEndTryAgain,
        GameEndSenseiTitle,
        GameEndWaveThisMatch,
        GameEndWaveThisMatchSingular,
        GameEndHighestWave,
        GameEndNewHighestWave,
        // PAUSE
        GamePauseTitle,
        GamePauseQuitButton,
        GamePauseResumeButton,
        // OPTIONS
        SoundOn,
        SoundOff,
        MusicOn,
        MusicOff,
        NotificationsOn,
        NotificationsOff,
        RecordOn,
        RecordOff,
        Tutorial,
        Language,
        SignedIn,
        SignedOut,
        PleaseWait,
        YouCouldNotBeSignedIn,
        YouCouldNotBeSignedInContinue,
        Leaderboards,
        Achievements,
        OptionsTitle,
        // SKILLS
        SkillAttackSpeed,
        SkillAttackSpeedDesc,
        SkillSwordSize,
        SkillSwordSizeDesc,
        SkillInitialHealth,
        SkillInitialHealthDesc,
        SkillMoveSpeed,
        SkillMoveSpeedDesc,
        SkillThiefRadius,
        SkillThiefRadiusDesc,
        SkillFinalAttack,
        // TUTORIAL MESSAGES
        TutorialSwipeToAttack,
        TutorialSwordNotBody,
        TutorialCollectLoot,
        TutorialTapToDodge,
        TutorialAttackInvaders,
        TutorialSummoningCircles,
        TutorialSummoningCirclesKillEnemy,
        TutorialWellDone,
        // SKIP TUTORIAL MESSAGES
        DontTouchEnemiesWrongWay,
        DontTouchEnemiesRightWay,
        // IAB UI
        NoAdsAvailable,
        NoInternetConnection,
        RestorePurchases,
        RestoringPurchases,
        NoPurchasesFound,
        RestoreSuccessful,
        AdFreeContinuesTitle,
        AdFreeContinuesDescription,
        Purchased,
        MarketErrorAlreadyOwn,
        MarketErrorPurchasing,
        /// <summary>
        /// The lookup key is this exact spelling, so the language files must use it as well.
        /// </summary>
        MarketErrorUnkown,
        MarketErrorRestoring,
        // IN APP REVIEW
        EnjoyingGameDescription,
        EnjoyingGameYes,
        EnjoyingGameNo,
        RateGameDescription,
        RateGameYes,
        RateGameNo,
        SendFeedbackDescription,
        SendFeedbackYes,
        SendFeedbackNo,
        // GAME MESSAGE WITH IMAGE
        NewHighestWaveTitle,
        NewHighestWaveSubtitle,
        NewHighestWavePercentage,
        NewHighestWaveContinue,
        // QUESTS
        QuestMenuTitle,
        QuestMenuRewardsTitle,
        QuestMenuCollectRewards,
        NewQuestsTomorrow,
        PleaseConnectToGenerateQuestsResetTime,
        CheckDeviceTimeToGenerateQuestsResetTime,
        ReplaceQuestTitle,
        ReplaceQuestButtonYes,
        ReplaceQuestButtonNo,
        QuestKillEnemies,
        QuestKillEnemiesOfType,
        QuestKillEnemiesWhileUsingPowerup,
        QuestKillEnemiesUsingFinalAttack,
        QuestCompleteGames,
        QuestScore,
        QuestCollectLoot,
        QuestCollectLootOfType,
        QuestGetOneComboOfSize,
        QuestGetCombosOfSize,
        QuestUsePaidShrine,
        QuestUpgradeOneSkill,
        QuestUpgradeSkills,
        QuestUpgradeOneSkillOfType,
        QuestUpgradeSkillsOfType,
        QuestEarnPoints,
        QuestReachWave,
        QuestCompleteInASingleGame,
        QuestCompleteInStage,
        /// <summary>
        /// Like every member, the name is matched literally against the config keys.
        /// </summary>
        VengeanveFirstTitle,
        VengeanveFirstMult,
        VengeanveFinalTitle,
        VengeanveFinalMult,
        // NOTIFICATIONS
        NotificationTitle,
        NotificationNewQuest,
        NotificationQuestReminder,
        NotificationConfirmation,
        // CONFIRMATION POPUP
        Yes,
        No,
        OK,
        Maybe,
        // QUIT CONFIRM
        QuitConfirm,
        // STAGE SELECT
        StageSelect,
        StageSelectContinue,
        StageCompleteQuestToUnlock,
        StageComingSoon,
		// NEWSLETTER
		NewsletterSignup,
		NewsletterTitle,
		NewsletterBody,
		NewsletterEmailPlaceholder,
		NewsletterButtonSend,
		NewsletterButtonNotNow,
        NewsletterErrorNoEmail,
        NewsletterErrorInvalidEmail,
        NewsletterRewards
    }

    /// <summary>
    /// Names of string arrays in the "arrays" table. GetArray throws, rather than falling back,
    /// when one is absent.
    /// </summary>
    public enum TranslatorArrayKeys
    {
        InitialHints,
        RandomHints,
    }

    /// <summary>
    /// Each member names a category in the "dictionaries" table. The category maps element names,
    /// such as a character name, to text. CompareAllDictionaryKeysTo requires every category in
    /// every language.
    /// </summary>
    public enum TranslatorDictionaryKeys
    {
        CharacterName,
        CharacterDescription,
        FinalAttackName,
        FinalAttackDescription,
        PowerUpName,
        ItemName,
        EnemyName,
        LootName,
        StageName,
        StageDescription,
        StageQuote,
    }

    /// <summary>
    /// Names of step sequences in the "multiStepMessages" table. Their prefab names are checked
    /// against GameResources at load time.
    /// </summary>
    public enum TranslatorMultistepKeys
    {
        BeforeFirstTutorial,
        TutorialFirstPlay,
        ShrineFreeCoins,
        UpgradesTutorialStart,
        ShrineDonateTest,
        UpgradesTutorialScreen,
        CharacterLimitTutorial
    }

    private static Translator _instance;

    /// <summary>
    /// Raised on every assignment to language, even when the value does not change.
    /// </summary>
    public System.Action OnLanguageChanged;
    private Language _language;
    /// <summary>
    /// All four tables are keyed first by language and then by an enum member's name, and LoadAll
    /// fills them.
    /// </summary>
    private Dictionary<Language, Dictionary<string, string>> keys;
    private Dictionary<Language, Dictionary<string, string[]>> arrayKeys;
    private Dictionary<Language, Dictionary<string, Dictionary<string, string>>> dictionaryKeys;
    private Dictionary<Language, Dictionary<string, MessageStep[]>> multiStepKeys;

    /// <summary>
    /// Private, so code has to go through Instance, which also loads the data and chooses the
    /// language.
    /// </summary>
    private Translator()
    {
    }

	public static Translator Instance
    {
		get
        {
			if (_instance == null)
            {
				_instance = new Translator();
				// Every language is loaded up front, so switching language later needs no further
				// loading.
				_instance.LoadAll();
 
				if (PlayerPrefs.HasKey("language"))
                {
					string savedLanguage = PlayerPrefs.GetString("language");
					try
                    {
						// Parsing ignores case, so a saved "French" selects Language.french, and
						// the setter then saves it back as "french".
						_instance.language = (Language)System.Enum.Parse(typeof(Language), savedLanguage, true);
                    }
					catch (System.Exception)
                    {
						// On failure, _language keeps its default, the first member english, and
						// the unparsable string stays saved.
						Debug.LogError("Enable to parse savedLanguage: " + savedLanguage);
					}
				}
				// if not, get automatic device language
                else
                {
                    // Assigning through the property also saves the result, so later launches take
                    // the PlayerPrefs branch. OnLanguageChanged is still null on this brand-new
                    // instance, so no listener is called. Portuguese maps to brazilian and all
                    // three Chinese variants to chinese; any other system language gets english.
                    switch (Application.systemLanguage)
                    {
                        case SystemLanguage.Spanish:
                            _instance.language = Language.spanish;
                            break;
                        case SystemLanguage.French:
                            _instance.language = Language.french;
                            break;
                        case SystemLanguage.German:
                            _instance.language = Language.german;
                            break;
                        case SystemLanguage.Italian:
                            _instance.language = Language.italian;
                            break;
                        case SystemLanguage.Portuguese:
                            _instance.language = Language.brazilian;
                            break;
                        case SystemLanguage.Russian:
                            _instance.language = Language.russian;
                            break;
                        case SystemLanguage.Japanese:
                            _instance.language = Language.japanese;
                            break;
                        case SystemLanguage.Korean:
                            _instance.language = Language.korean;
                            break;
                        case SystemLanguage.Chinese:
                        case SystemLanguage.ChineseSimplified:
                        case SystemLanguage.ChineseTraditional:
                            _instance.language = Language.chinese;
                            break;
                        default:
                            _instance.language = Language.english;
                            break;
                    }
                }
			}
			return _instance;
		}
	}
 
	/// <summary>
	/// Fills positional placeholders: "Have %0%/%1%" with p = {"3", "10"} becomes "Have 3/10".
	/// Placeholders with no argument stay as written. Passes run in index order on the result so
	/// far, so an argument containing "%1%" is itself replaced in the next pass.
	/// </summary>
	public string ReplaceParameters(string text, params string[] p)
    {
		for (int i = 0; i < p.Length; i++)
        {
			text = text.Replace("%"+i+"%", p[i]);
		}
		return text;
	}

	/// <summary>
	/// A missing key does not throw; it returns text such as "StoreTitle is undefined".
	/// keys[language] itself must exist, which LoadAll's callback provides for each language it
	/// loads.
	/// </summary>
	public string Translate(TranslatorKeys key, params string[] p)
    {
        string lookupKey = key.ToString();
		if (keys[language].ContainsKey(lookupKey))
        {
            return ReplaceParameters(keys[language][lookupKey], p);
        }
		return lookupKey + " is undefined";
	}

    /// <summary>
    /// Unlike Translate, a missing key here throws KeyNotFoundException from the dictionary indexer
    /// instead of returning placeholder text.
    /// </summary>
    public string[] GetArray(TranslatorArrayKeys key)
    {
        return arrayKeys[language][key.ToString()];
    }

    /// <summary>
    /// Same as GetArray: a missing key throws. The returned steps are the shared loaded array, not
    /// a copy.
    /// </summary>
    public MessageStep[] GetMultiStep(TranslatorMultistepKeys key)
    {
        return multiStepKeys[language][key.ToString()];
    }

    /// <summary>
    /// An absent element gives "&lt;element&gt; is undefined". The category itself must exist, or
    /// HasDictionaryElement throws.
    /// </summary>
    public string TranslateDictionaryElement(TranslatorDictionaryKeys key, string element)
    {
        if (!HasDictionaryElement(key, element))
        {
            return element + " is undefined";
        }

        return dictionaryKeys[language][key.ToString()][element];
    }

    /// <summary>
    /// Only the element is checked. The category is indexed directly and must exist for the current
    /// language.
    /// </summary>
    public bool HasDictionaryElement(TranslatorDictionaryKeys key, string element)
    {
        return dictionaryKeys[language][key.ToString()].ContainsKey(element);
    }
 
	/// <summary>
	/// Each assignment saves the enum name to PlayerPrefs and then notifies listeners, who can
	/// re-read text with the new value already in place.
	/// </summary>
	public Language language
    {
		get { return _language; }
		set
        {
			_language = value;
			PlayerPrefs.SetString("language", value.ToString());
			if (OnLanguageChanged != null) OnLanguageChanged.Invoke();
		}
	}

    /// <summary>
    /// For each Language member, it loads Configs/Languages/&lt;name&gt;.bytes, for example
    /// Configs/Languages/german.bytes. The callback rebuilds that language's four tables from the
    /// document's "strings", "arrays", "dictionaries" and "multiStepMessages" nodes.
    /// </summary>
    private void LoadAll()
    {
        keys = new Dictionary<Language, Dictionary<string, string>>();
        arrayKeys = new Dictionary<Language, Dictionary<string, string[]>>();
        dictionaryKeys = new Dictionary<Language, Dictionary<string, Dictionary<string, string>>>();
        multiStepKeys = new Dictionary<Language, Dictionary<string, MessageStep[]>>();
        foreach (Language lang in System.Enum.GetValues(typeof(Language)))
        {
            DarkConfig.Config.Load("Configs/Languages/" + lang.ToString() + ".bytes", delegate(DarkConfig.DocNode doc)
            {
                // New tables are made on every callback run, so a second run for the same language
                // replaces the earlier data instead of merging with it.
                keys[lang] = new Dictionary<string, string>();
                arrayKeys[lang] = new Dictionary<string, string[]>();
                dictionaryKeys[lang] = new Dictionary<string, Dictionary<string, string>>();
                multiStepKeys[lang] = new Dictionary<string, MessageStep[]>();

                // A dictionary indexer can't be passed by ref, so each table goes through a local
                // that refers to the same object stored just above.
                var keysToModify = keys[lang];
                var arrayKeysToModify = arrayKeys[lang];
                var dictionaryKeysToModify = dictionaryKeys[lang];
                var multiStepKeysToModify = multiStepKeys[lang];

                DarkConfig.ConfigReifier.Reify(ref keysToModify, doc["strings"]);
                DarkConfig.ConfigReifier.Reify(ref arrayKeysToModify, doc["arrays"]);
                DarkConfig.ConfigReifier.Reify(ref dictionaryKeysToModify, doc["dictionaries"]);
                DarkConfig.ConfigReifier.Reify(ref multiStepKeysToModify, doc["multiStepMessages"]);

                // These checks only log. At lookup time, a missing key becomes "undefined" text in
                // Translate but throws in GetArray, GetMultiStep and the dictionary lookups.
                CheckAllKeys(lang);
                CheckAllArrayKeys(lang);
                CheckAllDictionaryKeys(lang);
                CheckAllMultistepKeys(lang);

                return false;
            });
        }

        // Runs once after the loop and indexes every language and category directly, so it needs
        // each callback to have filled dictionaryKeys by this point.
        CompareAllDictionaryKeysTo(Language.english);
    }

    /// <summary>
    /// Walks the enum rather than the file, so extra keys in a file pass silently and only missing
    /// members are logged.
    /// </summary>
    private void CheckAllKeys(Language lang)
    {
        var keysToCheck = keys[lang];
        System.Array toCheck = System.Enum.GetValues(typeof(TranslatorKeys));
        foreach (var key in toCheck)
        {
            if (!keysToCheck.ContainsKey(key.ToString()))
            {
                Debug.LogError("Dictionary " + lang.ToString() + ": missing key '" + key.ToString() + "'");
            }
        }
    }

    private void CheckAllArrayKeys(Language lang)
    {
        var keysToCheck = arrayKeys[lang];
        System.Array toCheck = System.Enum.GetValues(typeof(TranslatorArrayKeys));
        foreach (var key in toCheck)
        {
            if (!keysToCheck.ContainsKey(key.ToString()))
            {
                Debug.LogError("Dictionary " + lang.ToString() + ": missing array key '" + key.ToString() + "'");
            }
        }
    }

    private void CheckAllDictionaryKeys(Language lang)
    {
        var keysToCheck = dictionaryKeys[lang];
        System.Array toCheck = System.Enum.GetValues(typeof(TranslatorDictionaryKeys));
        foreach (var key in toCheck)
        {
            if (!keysToCheck.ContainsKey(key.ToString()))
            {
                Debug.LogError("Dictionary " + lang.ToString() + ": missing dictionary key '" + key.ToString() + "'");
            }
        }
    }
    
    /// <summary>
    /// Compares every other language with the reference language in both directions, category by
    /// category, and logs each element found on one side only. An element present only in English's
    /// CharacterName is logged once for each language that lacks it.
    /// </summary>
    private void CompareAllDictionaryKeysTo(Language lang)
    {
        foreach (Language another_lang in System.Enum.GetValues(typeof(Language)))
        {
            if (another_lang == lang)
            {
                continue;
            }

            // Indexed directly: a language or category absent from dictionaryKeys throws here
            // instead of being logged.
            var keysToCheck = dictionaryKeys[lang];
            var anotherKeysToCheck = dictionaryKeys[another_lang];


            System.Array allTypes = System.Enum.GetValues(typeof(TranslatorDictionaryKeys));
            foreach (var typeKey in allTypes)
            {
                var langElements = keysToCheck[typeKey.ToString()];
                var anotherLangElements = anotherKeysToCheck[typeKey.ToString()];

                foreach (var langElement in langElements)
                {
                    if (!anotherLangElements.ContainsKey(langElement.Key))
                    {
                        Debug.LogError("translation for '" + typeKey.ToString() + ":" + langElement.Key + "' exists in "
                            + lang.ToString() + " but not in " + another_lang.ToString());
                    }
                }

                foreach (var anotherLangElement in anotherLangElements)
                {
                    if (!langElements.ContainsKey(anotherLangElement.Key))
                    {
                        Debug.LogError("translation for '" + typeKey.ToString() + ":" + anotherLangElement.Key + "' exists in "
                            + another_lang.ToString() + " but not in " + lang.ToString());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Besides checking that each key is present, it checks every step's prefab name against
    /// GameResources. So the GameResources singleton must be usable while languages load, which
    /// happens on the first Instance access.
    /// </summary>
    private void CheckAllMultistepKeys(Language lang)
    {
        var keysToCheck = multiStepKeys[lang];
        System.Array toCheck = System.Enum.GetValues(typeof(TranslatorMultistepKeys));
        foreach (var key in toCheck)
        {
            if (!keysToCheck.ContainsKey(key.ToString()))
            {
                Debug.LogError("Dictionary " + lang.ToString() + ": missing multistep key '" + key.ToString() + "'");
                continue;
            }

            var steps = keysToCheck[key.ToString()];
            foreach (var step in steps)
            {
                // Steps with no prefab are text-only and need no check.
                if (step.prefab != null)
                {
                    if (!SingletonBehaviour<GameResources>.Instance.HasPrefab(step.prefab))
                    {
                        Debug.LogError("Dictionary " + lang.ToString() + ": invalid prefab '" + step.prefab + "' in multistep key '" + key.ToString() + "'");
                        continue;
                    }
                }
            }
        }
    }

}
