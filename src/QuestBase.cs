using System;
using UnityEngine;

/// <summary>
/// A quest of one kind (QuestKinds.cs): counts its game event into data.currentAmount between Init
/// and Deinit and tells Quests once the "amount" parameter is reached.
/// </summary>
public abstract class QuestBase {
	public QuestData data = new QuestData();

	int savedAmount;
	bool savedCompleted;

	/// <summary>Adds (on) or removes (off) the handler of the kind's event.</summary>
	protected abstract void Subscribe(bool on);

	/// <summary>%1% of the description (a target's name), or null.</summary>
	protected virtual string TargetName() { return null; }

	/// <summary>A GameResources name (questIcons) or Resources path.</summary>
	protected abstract string IconName();

	public void Init() {
		Subscribe(true);
	}

	/// <summary>Safe to call twice: removing an absent handler does nothing.</summary>
	public void Deinit() {
		Subscribe(false);
	}

	/// <summary>Takes the saved data (config, progress, rewards) as this quest's own.</summary>
	public void SetValues(QuestData savedData) {
		data = savedData;
		UpdatePreviouslySavedAmounts();
	}

	public bool AmountsChanged() {
		return data.currentAmount != savedAmount || data.completed != savedCompleted;
	}

	public void UpdatePreviouslySavedAmounts() {
		savedAmount = data.currentAmount;
		savedCompleted = data.completed;
	}

	/// <summary>
	/// Picks one entry of config.rewards, then one value of each of its arrays, as the shrine does;
	/// power-ups are not quest rewards.
	/// </summary>
	public void ComputeRewards() {
		QuestRewards rewards = new QuestRewards();
		PossibleRewards[] possible = data.config.rewards;
		if(possible != null && possible.Length > 0) {
			PossibleRewards p = possible[UnityEngine.Random.Range(0, possible.Length)];
			rewards.coins = Pick(p.coins);
			rewards.characterTokens = Pick(p.tokens);
			rewards.itemTokens = Pick(p.itemTokens);
		}
		data.rewards = rewards;
	}

	static int Pick(int[] values) {
		return values == null || values.Length == 0 ? 0 : values[UnityEngine.Random.Range(0, values.Length)];
	}

	/// <summary>Throws on a missing or bad parameter; kinds with more parameters check them too.</summary>
	public virtual void ValidateConfigData() {
		int amount;
		if(!int.TryParse(GetParameter("amount"), out amount) || amount <= 0) {
			throw new Exception("parameter 'amount' must be a positive integer");
		}
	}

	/// <summary>
	/// Example: "Kill 20 goblins. In a single game." (withProgress adds " (5/20)").
	/// </summary>
	public string GetLongDescription(bool withProgress) {
		Translator t = Translator.Instance;
		var key = (Translator.TranslatorKeys)Enum.Parse(typeof(Translator.TranslatorKeys), "Quest" + data.config.questType);
		string amount = targetAmount.ToString("n0");
		string text = t.Translate(key, amount, TargetName() ?? string.Empty);
		if(data.config.mustCompleteOnSingleGame) {
			text += " " + t.Translate(Translator.TranslatorKeys.QuestCompleteInASingleGame);
		}
		if(!string.IsNullOrEmpty(data.config.mustCompleteOnStage)) {
			text += " " + t.Translate(Translator.TranslatorKeys.QuestCompleteInStage, t.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.StageName, data.config.mustCompleteOnStage));
		}
		if(withProgress) {
			text += " (" + data.currentAmount.ToString("n0") + "/" + amount + ")";
		}
		return text;
	}

	public void SetIcon(Transform parent) {
		GameObject icon = SingletonBehaviour<GameResources>.Instance.CreateInstanceByName(IconName());
		if(icon != null) {
			icon.transform.SetParent(parent, false);
		}
	}

	protected int targetAmount { get { return int.Parse(GetParameter("amount")); } }

	protected string GetParameter(string key) {
		string value;
		if(data.config.parameters == null || !data.config.parameters.TryGetValue(key, out value) || string.IsNullOrEmpty(value)) {
			throw new Exception("missing parameter '" + key + "'");
		}
		return value;
	}

	/// <summary>
	/// Match events count only in a non-tutorial match on the quest's stage (any stage when
	/// mustCompleteOnStage is not set).
	/// </summary>
	protected bool CountsInThisMatch() {
		if(!Match.HasInstance || Match.Instance.IsTutorial) return false;
		string stage = data.config.mustCompleteOnStage;
		return string.IsNullOrEmpty(stage) || stage == Match.Instance.matchStats.stage;
	}

	protected void Add(int amount) {
		SetAmount(data.currentAmount + amount);
	}

	/// <summary>For "reach N" kinds: progress is the best value seen.</summary>
	protected void Reach(int value) {
		if(value > data.currentAmount) SetAmount(value);
	}

	void SetAmount(int value) {
		if(data.completed) return;
		int target = targetAmount;
		data.currentAmount = Mathf.Min(value, target);
		if(data.currentAmount >= target) {
			Quests.Instance.QuestCompleted(this);
		}
	}
}
