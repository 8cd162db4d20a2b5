using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Revenge for defeated bears: once the match has used a continue, points are worth the first
/// multiplier, and on the last continue the final one. MatchStats.AddScore multiplies by
/// Multiplier; this MatchUI widget shows which one is on.
/// </summary>
public class VengeanceMode : MonoBehaviour
{
	public const float firstMultiplier = 2f;
	public const float finalMultiplier = 3f;

	public GameObject widget;
	public Text titleText;
	public Text multiplierText;

	float shownMultiplier = 1f;

	/// <summary>
	/// 1 outside a match and before the first continue.
	/// </summary>
	public static float Multiplier
	{
		get
		{
			if (!SingletonBehaviour<Match>.HasInstance || SingletonBehaviour<Match>.Instance.matchStats == null) return 1f;

			MatchStats stats = SingletonBehaviour<Match>.Instance.matchStats;
			if (stats.numContinuesLeft >= stats.numContinuesTotal) return 1f;
			return stats.numContinuesLeft > 0 ? firstMultiplier : finalMultiplier;
		}
	}

	void Awake()
	{
		widget.SetActive(false);
	}

	void Update()
	{
		float multiplier = Multiplier;
		if (multiplier == shownMultiplier) return;

		shownMultiplier = multiplier;
		widget.SetActive(multiplier > 1f);

		bool final = multiplier == finalMultiplier;
		titleText.text = Translator.Instance.Translate(final ? Translator.TranslatorKeys.VengeanveFinalTitle : Translator.TranslatorKeys.VengeanveFirstTitle);
		multiplierText.text = Translator.Instance.Translate(final ? Translator.TranslatorKeys.VengeanveFinalMult : Translator.TranslatorKeys.VengeanveFirstMult, multiplier.ToString());
	}
}
