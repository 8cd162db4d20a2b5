/*
 * A singleton that covers the screen with one full-screen image, either by fading its colour alpha
 * or by driving a material's _Cutoff value. Every public method starts the same coroutine. The
 * callback versions suit fire-and-forget use, while the Coroutine-returning versions let a caller
 * yield until the transition ends. FadeIn ends with the screen covered; FadeOut ends uncovered and
 * deactivates the image.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ScreenTransitions : SingletonBehaviour<ScreenTransitions>
{
	private const float DefaultFadeInSeconds = 0.15f;
	private const float DefaultFadeOutSeconds = 0.6f;
	
	public enum ScreenTransitionType
	{
		fade,
		cutout,
	}

	public Image fullScreenFade;
	public Material fadeMaterial, cutoutMaterial;
	bool isFading;

	public void FadeIn(ScreenTransitionType type, System.Action callback = null, float seconds = DefaultFadeInSeconds) {
		StartCoroutine(FadeCoroutine(type, true, callback, seconds));
	}

	public void FadeOut(ScreenTransitionType type, System.Action callback = null, float seconds = DefaultFadeOutSeconds) {
		StartCoroutine(FadeCoroutine(type, false, callback, seconds));
	}

	public Coroutine FadeInCoroutine(ScreenTransitionType type, float seconds = DefaultFadeInSeconds) {
		return StartCoroutine(FadeCoroutine(type, true, null, seconds));
	}

	public Coroutine FadeOutCoroutine(ScreenTransitionType type, float seconds = DefaultFadeOutSeconds) {
		return StartCoroutine(FadeCoroutine(type, false, null, seconds));
	}

	void FadeCallback(float alpha) {
		fullScreenFade.color = new Color(fullScreenFade.color.r, fullScreenFade.color.g, fullScreenFade.color.b, alpha);
	}

	/// <summary>
	/// Inverts alpha into _Cutoff: alpha 1 sets 0 and alpha 0 sets 1.
	/// </summary>
	void DisolveCallback(float alpha) {
		fullScreenFade.material.SetFloat("_Cutoff", 1 - alpha);
	}

	IEnumerator FadeCoroutine(ScreenTransitionType type, bool fadeIn, System.Action callback, float seconds) {
		System.Action<float> effectUpdateCallback = null;
		// A second request is dropped and its callback is never called; the running transition
		// keeps its material.
		if(isFading) {
			Debug.LogError("FadeCoroutine: a fading is already in progress");
			yield break;
		}

		switch(type) {
			case ScreenTransitionType.fade:
				effectUpdateCallback = FadeCallback;
					fullScreenFade.material = fadeMaterial;
				break;
			case ScreenTransitionType.cutout:
				effectUpdateCallback = DisolveCallback;
				fullScreenFade.material = cutoutMaterial;
				break;
		}

		isFading = true;

		fullScreenFade.gameObject.SetActive(true);

		var startTime = Time.time;
		var endTime = startTime + seconds;
		while(Time.time < endTime) {
			// Example: for a 0.6 s fade with 0.15 s elapsed, alpha is 0.45/0.6 = 0.75 when fading
			// out and 0.25 when fading in.
			var alpha = (endTime - Time.time) / (endTime - startTime);
			if(fadeIn) {
				alpha = 1 - alpha;
			}
			effectUpdateCallback(alpha);
			yield return null;
		}
		// The loop stops before reaching the exact end value, so the final value is set
		// explicitly.
		effectUpdateCallback(fadeIn ? 1f : 0f);

		if(!fadeIn) 
			fullScreenFade.gameObject.SetActive(false);

		// To let the change of alpha take effect before we disable the parent
		yield return null;

		isFading = false;

		if(callback != null) callback();
	}
}
