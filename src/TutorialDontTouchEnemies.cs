/*
 * Shows a full screen tutorial with translated wrong way and right way captions, and closes itself
 * on a tap. Callers can yield on the Coroutine returned by WaitForClick to wait until the screen
 * is gone.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialDontTouchEnemies : SingletonBehaviour<TutorialDontTouchEnemies>
{
	public Text wrongText;
	public Text rightText;
	public Button fullscreenButton;

	private bool keepWaiting = true;

	public static TutorialDontTouchEnemies InstantiateScreen()
	{
        return SingletonBehaviour<UIManager>.Instance.InstantiateOnScreensContainer("Prefabs/UI/TutorialDontTouchEnemies").GetComponent<TutorialDontTouchEnemies>();
	}

    protected override void Awake()
	{
        base.Awake();
		fullscreenButton.onClick.AddListener(FullscreenButtonClicked);
		wrongText.text = Translator.Instance.Translate(Translator.TranslatorKeys.DontTouchEnemiesWrongWay);
		rightText.text = Translator.Instance.Translate(Translator.TranslatorKeys.DontTouchEnemiesRightWay);
	}

	public Coroutine WaitForClick()
	{
		return StartCoroutine(WaitForClickCoroutine());
	}

	private IEnumerator WaitForClickCoroutine()
	{
		yield return new WaitForSeconds(2f);
		// Reset after the two second delay, so taps made during that delay are ignored.
		keepWaiting = true;

		while (keepWaiting)
		{
			yield return null;
		}

		// Destroying the object also ends this coroutine.
		Destroy (gameObject);
	}

	private void FullscreenButtonClicked()
	{
		keepWaiting = false;
	}
}
