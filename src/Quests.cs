/*
 * Manages the player's current set of up to a few quests: it loads them from saved metagame data
 * on Start, regenerates them once a daily reset time passes, and persists them through MetaGame
 * after every change. New sets come first from the fixed initial quest lists, in order, and
 * afterwards from a weighted random draw over the random quest configs. The draw skips quests used
 * recently, tracked in randomQuestsToIgnore. Completed quests are queued and shown one popup at a
 * time from Update, and rewards are turned into coins and tokens on request. Reset times are only
 * computed when IsConnectedAndLocalTimeMakesSense passes, so an offline device waits instead of
 * trusting its clock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Quests : SingletonBehaviour<Quests> {
    public static Action OnQuestRewardsStart;
    public static Action<string, int, string> OnQuestRewardGiven; // param1 = reward type, param2: amount awarded, param 3: specific reason
    public static Action<QuestBase> OnQuestAdded;
    public static Action<QuestBase, QuestBase, string> OnQuestReplaced; // param1 = new quest, param2 = previous quest, param3 = location from we replaced quest
    public static Action<QuestBase> OnQuestCompleted;
    public static Action<List<QuestBase>> OnQuestsGenerated;

    public QuestsMetagameData metagameData { get; private set; }

    /// <summary>
    /// An empty list is the waiting-for-next-quests state that isWaitingForNextQuests and the
    /// counters key off.
    /// </summary>
    public List<QuestBase> currentQuests = new List<QuestBase>();
    /// <summary>
    /// Queue drained by Update, one entry per finished popup; showingCompletedQuestPopup blocks the
    /// next one until the current coroutine ends.
    /// </summary>
    private List<QuestBase> popupCompletedQuest = new List<QuestBase>();
    private bool showingCompletedQuestPopup = false;

	/// <summary>
	/// Public state for an in-progress replacement; nothing in this class reads or writes it.
	/// </summary>
	public int questIndexWeAreTryingToReplace;
	public string locationFromWhereWeAreTryingToReplaceQuest = null;

    /// <summary>
    /// Config is validated before anything is loaded, so errors are logged even when no saved
    /// quests exist.
    /// </summary>
    void Start() {
        ValidateConfigData();
        metagameData = MetaGame.Instance.GetQuestsMetagameData();
        if (metagameData == null) {
            metagameData = new QuestsMetagameData();
        }


        QuestData[] questsData = metagameData.currentQuests;
        // load previously saved quests from the current set of quests 
        if (questsData != null && questsData.Length > 0) {
            foreach(QuestData questData in questsData) {
                // AddNewQuest re-rolls rewards from config, so SetValues must come after it to
                // restore the saved rewards and progress.
                QuestBase quest = AddNewQuest(questData.config);
                quest.SetValues(questData);
                // Completed quests are restored without Init, so they stay disconnected, just as
                // QuestCompleted left them with Deinit.
                if (!questData.completed) {
                    quest.Init();
                }
            }
        }
    }

   

    /// <summary>
    /// Fails when the monitor is missing, offline or has no server time; otherwise it compares
    /// local time with the last server time.
    /// </summary>
    public bool IsConnectedAndLocalTimeMakesSense()
	{
		if (SingletonBehaviour<InternetConnectionMonitor>.HasInstance == false || SingletonBehaviour<InternetConnectionMonitor>.Instance.IsConnected == false
			|| SingletonBehaviour<InternetConnectionMonitor>.Instance.IsLastServerTimeAvailable == false) {
			return false;
		}
		float totalHours = (float)(DateTime.Now - SingletonBehaviour<InternetConnectionMonitor>.Instance.LastServerTime).TotalHours;
		// A gap over 26 hours in either direction fails: server time 12:00 with local time two
		// days later gives about 48 hours and returns false.
		if (Mathf.Abs(totalHours) > 26) {
			return false;
		}
		return true;
    }

	/// <summary>
	/// When the check fails it only sets a flag, so CheckGenerateNewQuests retries later instead of
	/// storing a time based on an untrusted clock.
	/// </summary>
	private void TryToGenerateQuestsResetTime()
	{
        if (!IsConnectedAndLocalTimeMakesSense())
		{
            metagameData.hasToGenerateQuestsResetTime = true;
            return;
		}

        // A reset time already in the past jumps to tomorrow's midnight, so days missed offline
        // are not replayed. A reset time of today 00:00 is not greater than Today, so it is pushed
        // to tomorrow 00:00.
        if(DateTime.Today > metagameData.currentQuestsResetTime)
		{
            metagameData.currentQuestsResetTime = DateTime.Today.AddDays(1);
        }
        else
		{
            metagameData.currentQuestsResetTime = metagameData.currentQuestsResetTime.AddDays(1);
        }

        metagameData.hasToGenerateQuestsResetTime = false;

        Save();
    }

    /// <summary>
    /// Meant to be polled. It does nothing while quests exist; otherwise it first makes sure a
    /// reset time exists, then generates once the clock reaches it.
    /// </summary>
    public void CheckGenerateNewQuests()
    {
        if (!isWaitingForNextQuests)
        {
            return;
        }

        if (!IsConnectedAndLocalTimeMakesSense())
		{
            return;
        }

        if (metagameData.hasToGenerateQuestsResetTime)
        {
            TryToGenerateQuestsResetTime();
            // Returning here means generation happens no earlier than the next call, even if the
            // new reset time is already due.
            return;
        }

        if (DateTime.Now >= metagameData.currentQuestsResetTime)
        {
            GenerateNewQuests();
        }
    }

    void Update() {
        if (showingCompletedQuestPopup) return;

        // Only the head of the queue starts, and the flag set inside the coroutine keeps later
        // frames from starting a second popup.
        if (popupCompletedQuest.Count > 0) {
            StartCoroutine(ShowCompletedQuest(popupCompletedQuest[0]));
            popupCompletedQuest.RemoveAt(0);
        }
    }

    /// <summary>
    /// Holds the popup for 3 seconds, then waits 1 more second after Deinit before the next queued
    /// quest may show.
    /// </summary>
    private IEnumerator ShowCompletedQuest(QuestBase quest) {
        showingCompletedQuestPopup = true;

        GameObject popup = SingletonBehaviour<UIManager>.Instance.InstantiateOnHighPriorityPopups("Prefabs/UI/QuestPopupUI");
        QuestPopupUI popupUI = popup.GetComponent<QuestPopupUI>();
        popupUI.Init(quest);

        yield return new WaitForSeconds(3f);

        popupUI.Deinit();

        yield return new WaitForSeconds(1f);

        showingCompletedQuestPopup = false;
    }

    /// <summary>
    /// Compares each quest's amounts with the values it last saved and refreshes those baselines,
    /// so repeated calls without progress write nothing.
    /// </summary>
    public void SaveIfChanged() {
        bool changed = false;
        foreach (var quest in currentQuests) {
            if (quest.AmountsChanged()) {
                quest.UpdatePreviouslySavedAmounts();
                changed = true;
            }
        }

        if (changed) {
            Save();
        }
    }

    /// <summary>
    /// Rebuilds the saved array from the live list each time, so replaced or cleared quests vanish
    /// from storage too.
    /// </summary>
    private void Save() {
        metagameData.currentQuests = new QuestData[currentQuests.Count];
        for (int i = 0; i < currentQuests.Count; ++i) {
            metagameData.currentQuests[i] = currentQuests[i].data;
        }

        MetaGame.Instance.SaveQuestsMetagameData(metagameData);

        // Finishing a whole set can change which stages are unlocked, so those are checked after
        // every save that sees all quests done.
        if (allCurrentQuestsCompleted) {
            StageManager.CheckAllStagesForUnlocking();
        }
    }

    protected override void OnDestroy() {
        DeinitCurrentQuests();
    }

    #region --- PUBLIC INFO ---
    /// <summary>
    /// Returns 0 while waiting, even though an empty list would give 0 - 0 anyway, keeping it in
    /// line with numQuestsCompleted.
    /// </summary>
    public int numQuestsLeft {
        get {
            if (isWaitingForNextQuests) return 0;
            return currentQuests.Count - numQuestsCompleted;
        }
    }

    public int numQuestsCompleted {
        get {
            if (isWaitingForNextQuests) return 0;

            int result = 0;
            foreach (var quest in currentQuests) {
                if (quest.data.completed) {
                    result += 1;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// The waiting guard matters here: without it an empty list would count as all completed and
    /// trigger stage unlock checks.
    /// </summary>
    public bool allCurrentQuestsCompleted {
        get {
            if (isWaitingForNextQuests) return false;
            return numQuestsLeft <= 0;
        }
    }

    public bool isWaitingForNextQuests {
        get {
            return currentQuests == null || currentQuests.Count == 0;
        }
    }

    /// <summary>
    /// Fields are assigned without construction, which the language allows only because
    /// QuestRewards is a value type. It adds up the rolled rewards of every current quest,
    /// completed or not.
    /// </summary>
    public QuestRewards ComputeTotalRewards() {
        QuestRewards result;
        result.coins = 0;
        result.characterTokens = 0;
        result.itemTokens = 0;
        foreach (var quest in currentQuests) {
            result.coins += quest.data.rewards.coins;
            result.characterTokens += quest.data.rewards.characterTokens;
            result.itemTokens += quest.data.rewards.itemTokens;
        }

        return result;
    }

    /// <summary>
    /// Coins are paid as given, while each token is rolled separately. A roll that yields no id
    /// pays 50 coins instead, so 100 coins plus 2 character tokens with one failed roll returns 150
    /// coins and one character id.
    /// </summary>
    public QuestRealRewards ComputeAndGiveRealRewards(QuestRewards rewards) {
        if (OnQuestRewardsStart != null) {
            OnQuestRewardsStart.Invoke();
        }

        QuestRealRewards realRewards = new QuestRealRewards();

        // get coins
        if (rewards.coins > 0) {
            realRewards.coins = rewards.coins;
            MetaGame.Instance.cash += rewards.coins;
            if (OnQuestRewardGiven != null) {
                OnQuestRewardGiven.Invoke("coins", rewards.coins, null);
            }
        }

        // get character tokens
        realRewards.characterTokens = new List<string>();
        for (int i = 0; i < rewards.characterTokens; ++i) {
            string char_id = MetaGame.Instance.GetRandomCharacterToken();
            if (char_id != null) {
                realRewards.characterTokens.Add(char_id);
                MetaGame.Instance.AddCharacterToken(char_id);
                if (OnQuestRewardGiven != null) {
                    OnQuestRewardGiven.Invoke(char_id + "_token", 1, null);
                }
            }
            else {
                const int replacementCost = 50;
                realRewards.coins += replacementCost;
                MetaGame.Instance.cash += replacementCost;
                if (OnQuestRewardGiven != null) {
                    OnQuestRewardGiven.Invoke("coins", replacementCost, "no_character_token");
                }
            }
        }

        // and item tokens too
        realRewards.itemTokens = new List<string>();
        for (int i = 0; i < rewards.itemTokens; ++i) {
            string item_id = MetaGame.Instance.GetRandomItemToken(RandomItemFrom.quest);
            if (item_id != null) {
                realRewards.itemTokens.Add(item_id);
                MetaGame.Instance.SetItemTokens(item_id, MetaGame.Instance.GetItemTokens(item_id) + 1);
                if (OnQuestRewardGiven != null) {
                    OnQuestRewardGiven.Invoke(item_id + "_item_token", 1, null);
                }
            }
            else {
                const int replacementCost = 50;
                realRewards.coins += replacementCost;
                MetaGame.Instance.cash += replacementCost;
                if (OnQuestRewardGiven != null) {
                    OnQuestRewardGiven.Invoke("coins", replacementCost, "no_item_token");
                }
            }
        }

        return realRewards;
    }

    /// <summary>
    /// Completed quests were already deinitialised in QuestCompleted, so only unfinished ones are
    /// disconnected here.
    /// </summary>
    private void DeinitCurrentQuests() {
        if (currentQuests == null) return;

        foreach (var quest in currentQuests) {
            if (!quest.data.completed) {
                quest.Deinit();
            }
        }
    }
    #endregion


    #region --- GAME ---
    /// <summary>
    /// Meant for a new game: progress on single-game quests goes back to 0, while quests that may
    /// span games keep their amounts.
    /// </summary>
    public void ResetQuestsThatHaveToBeCompletedOnASingleGame() {
        foreach(var quest in currentQuests) {
            if(!quest.data.completed && quest.data.config.mustCompleteOnSingleGame) {
                quest.data.currentAmount = 0;
            }
        }
    }
    #endregion

    #region --- QUESTS GENERATION ---
    public List<QuestBase> GetCurrentQuests()
    {
        return currentQuests;
    }

    /// <summary>
    /// Puts the manager into the waiting state. CheckGenerateNewQuests then builds the next set
    /// once the new reset time passes. TryToGenerateQuestsResetTime may already have saved, but
    /// this Save also covers the case where it only set the flag.
    /// </summary>
    public void ClearCurrentQuestsAndWaitBeforeGeneratingNewOnes()
    {
        DeinitCurrentQuests();

        currentQuests = new List<QuestBase>();

        TryToGenerateQuestsResetTime();

        Save();
    }

    public void GenerateNewQuests() {
        DeinitCurrentQuests();

        // numQuest counts generated sets. While it is below the number of initial lists it picks
        // that list, so the initial lists play in order once and random sets follow.
        if (metagameData.numQuest < ConfigData.Instance.data.initialQuests.Length) {
            GenerateInitialQuests(metagameData.numQuest);
        }
        else {
            GenerateRandomQuests();
        }

        // Counted for both kinds of set, so the first random set follows right after the last
        // initial list.
        metagameData.numQuest++;

        // save
        Save();

        if (OnQuestsGenerated != null) {
            OnQuestsGenerated.Invoke(currentQuests);
        }
    }

    public void GenerateInitialQuests(int numQuest) {

        currentQuests = new List<QuestBase>();

        QuestConfig[] questsToGenerate = ConfigData.Instance.data.initialQuests[numQuest];
        for (int i = 0; i < questsToGenerate.Length; ++i) {
            QuestConfig questConfig = questsToGenerate[i];
            // A config without conditionals always qualifies; one with conditionals is skipped
            // unless they are met.
            if (questConfig.conditionals != null ? !questConfig.conditionals.conditionsMet(questConfig) : false) continue;

            QuestBase quest = AddNewQuest(questConfig);
            quest.Init();

            if (OnQuestAdded != null) {
                OnQuestAdded.Invoke(quest);
            }
        }
    }

    public void GenerateRandomQuests() {
        List<QuestConfig> possibleQuests;
        int totalSpawnCount;
        // The list is built before the ignore list is cleared, so quests from the previous set and
        // its replacements are excluded from this draw.
        GenerateListOfPossibleRandomQuestsTryingToAvoidTheLatestUsedOnes(out possibleQuests, out totalSpawnCount);

        currentQuests = new List<QuestBase>();

        // Reset the randomQuestsToIgnore list
        metagameData.randomQuestsToIgnore.Clear();

        // The draw then refills randomQuestsToIgnore with this set's picks, to be avoided next
        // time.
        PickSomeRandomQuestsAndAddThemToCurrentQuests(possibleQuests, totalSpawnCount);
    }

    private void GenerateListOfPossibleRandomQuestsTryingToAvoidTheLatestUsedOnes(out List<QuestConfig> possibleQuests, out int totalSpawnCount)
	{
        GenerateListOfPossibleQuests(out possibleQuests, out totalSpawnCount, true);

        //If no quest is left after ignoring the latest ones, regenerate the list without ignoring them
        if(possibleQuests.Count == 0)
		{
            GenerateListOfPossibleQuests(out possibleQuests, out totalSpawnCount, false);
        }
    }

	/// <summary>
	/// Offline or with a suspicious clock it shows a popup whose message depends on which check
	/// failed, and changes nothing. If the weighted draw returns null, nothing changes either.
	/// </summary>
	public void ReplaceQuestWithRandomQuest(int index, string location)
    {
        if (!IsConnectedAndLocalTimeMakesSense())
        {
            string errorMessage = string.Empty;
            if(!SingletonBehaviour<InternetConnectionMonitor>.HasInstance || !SingletonBehaviour<InternetConnectionMonitor>.Instance.IsConnected)
			{
                errorMessage = Translator.Instance.Translate(Translator.TranslatorKeys.PleaseConnectToGenerateQuestsResetTime);
            }
			else
			{
                errorMessage = Translator.Instance.Translate(Translator.TranslatorKeys.CheckDeviceTimeToGenerateQuestsResetTime);
            }
            SingletonBehaviour<UIManager>.Instance.InstantiateDefaultPopup(errorMessage, Translator.Instance.Translate(Translator.TranslatorKeys.OK));
            return;
        }

        // Read before the draw, so an out-of-range index throws before any state is touched.
        QuestBase quest = currentQuests[index];

        List<QuestConfig> possibleQuests;
        int totalSpawnCount;
        GenerateListOfPossibleRandomQuestsTryingToAvoidTheLatestUsedOnes(out possibleQuests, out totalSpawnCount);

        QuestConfig randQuest = PickOneRandomQuest(possibleQuests, totalSpawnCount);

        if (randQuest != null)
        {
            // Advanced like the quest reset time: a past value jumps to tomorrow's midnight, and a
            // current or future one moves on by a day.
            if (DateTime.Today > metagameData.resetTimeForUsingQuestReplacementAgain)
            {
                metagameData.resetTimeForUsingQuestReplacementAgain = DateTime.Today.AddDays(1);
            }
            else
            {
                metagameData.resetTimeForUsingQuestReplacementAgain = metagameData.resetTimeForUsingQuestReplacementAgain.AddDays(1);
            }

            // remove the current quest
            quest.Deinit();

            // add the new
            QuestBase newQuest = CreateQuestFromConfig(randQuest);
            // Adding the pick to the ignore list keeps later replacements and the next random set
            // from choosing it again.
            metagameData.randomQuestsToIgnore.Add(randQuest.index);
            // numInSet here is the size of the ignore list rather than the slot position that
            // AddNewQuest would give.
            newQuest.data.numInSet = metagameData.randomQuestsToIgnore.Count;
            newQuest.Init();
            if (OnQuestReplaced != null) {
                // Listeners get the outgoing quest because the slot is only overwritten after the
                // event.
                OnQuestReplaced.Invoke(newQuest, currentQuests[index], location);
            }
            currentQuests[index] = newQuest;

            // save
            Save();
        }
    }

    /// <summary>
    /// Writes each config's position into quest.index, which is the value the ignore list stores
    /// and compares. Configs with unmet conditionals or a spawnChance of 0 or less are left out, so
    /// totalSpawnCount is the sum of positive weights only.
    /// </summary>
    private void GenerateListOfPossibleQuests(out List<QuestConfig> possibleQuests, out int totalSpawnCount, bool checkIfInRandomQuestsToIgnore)
    {
        possibleQuests = new List<QuestConfig>();
        totalSpawnCount = 0;
        for (int i = 0; i < ConfigData.Instance.data.randomQuests.Length; ++i)
        {
            var quest = ConfigData.Instance.data.randomQuests[i];
            quest.index = i;
            if (quest.conditionals != null ? !quest.conditionals.conditionsMet(quest) : false) continue;
            if (quest.spawnChance <= 0) continue;
            if (checkIfInRandomQuestsToIgnore && metagameData.randomQuestsToIgnore.IndexOf(quest.index) != -1) continue;
            possibleQuests.Add(quest);
            totalSpawnCount += quest.spawnChance;
        }
    }
       

    void PickSomeRandomQuestsAndAddThemToCurrentQuests(List<QuestConfig> possibleQuests, int totalSpawnCount)
    {
        // Draws at most 3 quests, fewer when the pool is smaller.
        int numQuests = Mathf.Min(3, possibleQuests.Count);
        for (int i = 0; i < numQuests; ++i) {
            var quest = PickOneRandomQuest(possibleQuests, totalSpawnCount);
            if (quest != null) {
                QuestBase questBase = AddNewQuest(quest);
                questBase.Init();
                if (OnQuestAdded != null) {
                    OnQuestAdded.Invoke(questBase);
                }

                // Removing the pick and its weight keeps the remaining total consistent, so the
                // next draw cannot return the same quest.
                possibleQuests.Remove(quest);
                totalSpawnCount -= quest.spawnChance;

                metagameData.randomQuestsToIgnore.Add(quest.index);
            }
        }
    }

    /// <summary>
    /// Weighted pick: with chances 5, 3 and 2 the total is 10 and the roll falls in 0 to 9. A roll
    /// of 6 passes the first bound of 5 and stops at 8, returning the second config. An empty list
    /// returns null.
    /// </summary>
    private QuestConfig PickOneRandomQuest(List<QuestConfig> possibleQuests, int totalSpawnCount) {
        int random = UnityEngine.Random.Range(0, totalSpawnCount);
        int count = 0;
        foreach (QuestConfig q in possibleQuests) {
            count += q.spawnChance;
            if (count > random) {
                return q;
            }
        }
        return null;
    }

    private QuestBase AddNewQuest(QuestConfig config) {

        QuestBase quest = CreateQuestFromConfig(config);

        // add all the data to the instance
        currentQuests.Add(quest);
        // numInSet is the 1-based position in the list at the time the quest is added.
        quest.data.numInSet = currentQuests.Count;

        return quest;
    }

    private QuestBase CreateQuestFromConfig(QuestConfig config)
    {
        QuestBase quest = QuestFactory.Create(config);

        // add the config
        quest.data.config = config;

        // roll out the rewards
        quest.ComputeRewards();

        return quest;
    }

    #endregion

    #region --- QUEST COMPLETED CALLBACK ---

    /// <summary>
    /// Repeat calls for an already completed quest return at once, so the event, popup and save
    /// happen once per quest.
    /// </summary>
    public void QuestCompleted(QuestBase quest) {
        if (quest.data.completed) {
            return;
        }
        quest.data.completed = true;

        if (OnQuestCompleted != null) {
            OnQuestCompleted.Invoke(quest);
        }

        // disconnect the quest
        quest.Deinit();

        // show the popup
        popupCompletedQuest.Add(quest);

        Debug.Log("completed quest: " + quest.data.config.questType);

        // Skips saving while a match is playing; the completed flag stays in memory until a later
        // Save.
        if (!SingletonBehaviour<Match>.HasInstance || !SingletonBehaviour<Match>.Instance.isPlaying) {
            Save();
        }
    }



    #endregion

    #region --- VALIDATION ---

    /// <summary>
    /// Only logs errors and never stops startup, so a bad config shows up in the log and still
    /// loads.
    /// </summary>
    private void ValidateConfigData() {
        Debug.Log("------ Validating all quests config data");

        // initial quests
        for (int i = 0; i < ConfigData.Instance.data.initialQuests.Length; ++i) {
            foreach (QuestConfig quest in ConfigData.Instance.data.initialQuests[i]) {
                ValidateQuestConfigData(quest, "Initial quest # " + i);
            }
        }

        // random quests
        for (int i = 0; i < ConfigData.Instance.data.randomQuests.Length; ++i) {
            ValidateQuestConfigData(ConfigData.Instance.data.randomQuests[i], "Random quest # " + i);
        }
    }

    private void ValidateQuestConfigData(QuestConfig quest, string msg) {
        if (Array.IndexOf(Enum.GetNames(typeof(QuestTypes)), quest.questType) == -1) {
            Debug.LogError(msg + ": unknown quest type '" + quest.questType + "'");
        }

        if (quest.parameters == null) {
            Debug.LogError(msg + ": Missing parameters field");
        }

        // rewards
        if (quest.rewards == null) {
            Debug.LogError(msg + ": Missing rewards field");
            // Without rewards, the stage, conditional and quest-specific checks below are skipped
            // for this config.
            return;
        }

        foreach (var reward in quest.rewards) {
            try {
                if (reward.powerups != null) {
                    Debug.LogError(msg + ": cant have powerup rewards");
                }
                reward.ValidateData();
            }
            catch (Exception e) {
                Debug.LogError(msg + ": " + e.Message);
            }
        }

        if (quest.mustCompleteOnStage != null) {
            var stagedata = ConfigData.Instance.GetStageData(quest.mustCompleteOnStage);
            if (stagedata == null) {
                Debug.LogError(msg + ": mustCompleteOnStage refers to a stage that doesnt exist: '" + quest.mustCompleteOnStage + "'");
            }
        }

        // conditionals
        if (quest.conditionals != null) {
            if (quest.conditionals.stageUnlocked != null) {
                var stagedata = ConfigData.Instance.GetStageData(quest.conditionals.stageUnlocked);
                if (stagedata == null) {
                    Debug.LogError(msg + ": stageUnlocked conditional refers to a stage that doesnt exist: '" + quest.conditionals.stageUnlocked + "'");
                }
            }

            if (quest.conditionals.maxRepelledWavesBiggerThan != QuestConditionals.DEFAULT_INT &&
                quest.conditionals.maxRepelledWavesSmallerThan != QuestConditionals.DEFAULT_INT) {
                // Needs a gap of at least 2 between the bounds: 3 and 4 log an error because 3 >=
                // 3, while 3 and 5 pass.
                if (quest.conditionals.maxRepelledWavesBiggerThan >= quest.conditionals.maxRepelledWavesSmallerThan - 1) {
                    Debug.LogError(msg + ": maxRepelledWavesBiggerThan >= maxRepelledWavesSmallerThan-1");
                }
            }


            // Either per-stage bound alone already needs mustCompleteOnStage, since these bounds
            // refer to that stage.
            if (quest.conditionals.maxRepelledWavesForThisStageBiggerThan != QuestConditionals.DEFAULT_INT ||
                quest.conditionals.maxRepelledWavesForThisStageSmallerThan != QuestConditionals.DEFAULT_INT) {
                if (quest.mustCompleteOnStage == null) {
                    Debug.LogError(msg + ": using maxRepelledWavesForThisStageBiggerThan or maxRepelledWavesForThisStageSmallerThan but mustCompleteOnStage is not defined");
                }
            }

            if (quest.conditionals.maxRepelledWavesForThisStageBiggerThan != QuestConditionals.DEFAULT_INT &&
                quest.conditionals.maxRepelledWavesForThisStageSmallerThan != QuestConditionals.DEFAULT_INT) {
                if (quest.conditionals.maxRepelledWavesForThisStageBiggerThan >= quest.conditionals.maxRepelledWavesForThisStageSmallerThan - 1) {
                    Debug.LogError(msg + ": maxRepelledWavesForThisStageBiggerThan >= maxRepelledWavesForThisStageSmallerThan-1");
                }
            }
        }

        // Builds a throwaway instance so each quest type can check its own parameters.
        QuestBase questBase = QuestFactory.Create(quest);

        if (questBase == null) {
            Debug.LogError(msg + ": cant create quest??!");
            return;
        }
        questBase.data.config = quest;

        try {
            // validate quest specific stuff
            questBase.ValidateConfigData();
        }
        catch (Exception e) {
            Debug.LogError(msg + ": " + questBase.data.config.questType + ": " + e.Message);
        }
    }

    #endregion
}
