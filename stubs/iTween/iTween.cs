// Stands in for the iTween library: move, scale, fade and punch tweens, each run over frames (scaled time) by an iTween component added to the target.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutQuad, easeOutExpo }

	enum Kind { Move, Scale, Fade, Punch }

	Kind kind;
	Hashtable args;
	float delay, time, elapsed;
	EaseType ease;
	bool started, isLocal;
	Vector3 from, to;
	List<Component> faded;
	float[] alphaFrom, alphaTo;

	/// <summary>Pairs of key and value.</summary>
	public static Hashtable Hash(params object[] keysAndValues)
	{
		var hash = new Hashtable();
		for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
			hash[keysAndValues[i]] = keysAndValues[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { Launch(target, Kind.Scale, Hash("scale", scale, "time", time)); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, Kind.Fade, args); }
	public static void FadeTo(GameObject target, float alpha, float time) { Launch(target, Kind.Fade, Hash("amount", alpha, "time", time)); }
	public static void PunchScale(GameObject target, Vector3 amount, float time) { Launch(target, Kind.Punch, Hash("amount", amount, "time", time)); }

	/// <summary>Sets the alpha to "amount" at once, then fades back to the alpha the target had.</summary>
	public static void FadeFrom(GameObject target, Hashtable args)
	{
		iTween tween = Launch(target, Kind.Fade, args);
		if (tween == null) return;
		tween.CollectFaded();
		float amount = Float(args, "amount", 0f);
		tween.alphaTo = new float[tween.faded.Count];
		tween.alphaFrom = new float[tween.faded.Count];
		for (int i = 0; i < tween.faded.Count; i++)
		{
			tween.alphaTo[i] = GetAlpha(tween.faded[i]);
			tween.alphaFrom[i] = amount;
			SetAlpha(tween.faded[i], amount);
		}
	}

	static iTween Launch(GameObject target, Kind kind, Hashtable args)
	{
		if (target == null) return null;
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		tween.time = Float(args, "time", 1f);
		tween.delay = Float(args, "delay", 0f);
		// Only an EaseType value is taken; iTween also accepts the ease's name as a string, which
		// this cast rejects.
		tween.ease = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		tween.isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
		return tween;
	}

	static float Float(Hashtable args, string key, float fallback)
	{
		return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback;
	}

	void Update()
	{
		// No "ignoretimescale" argument is read, so every tween halts while timeScale is 0; iTween
		// honours that option.
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		if (!started) Begin();
		float t = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
		Apply(t);
		// Keys such as "oncomplete" and "looptype" are never read, so no callback follows the end
		// and nothing loops, unlike iTween.
		if (t >= 1f) Destroy(this);
	}

	/// <summary>Reads the start values; a newer tween of the same kind replaces a running one.</summary>
	void Begin()
	{
		started = true;
		foreach (iTween other in GetComponents<iTween>())
			if (other != this && other.started && other.kind == kind) { other.enabled = false; Destroy(other); }
		switch (kind)
		{
			case Kind.Move:
				from = isLocal ? transform.localPosition : transform.position;
				to = Target(args.ContainsKey("position") ? (Vector3)args["position"] : from);
				break;
			case Kind.Scale:
				from = transform.localScale;
				to = Target(args.ContainsKey("scale") ? (Vector3)args["scale"] : from);
				break;
			case Kind.Punch:
				from = transform.localScale;
				to = (Vector3)args["amount"];
				break;
			case Kind.Fade:
				if (faded != null) break;
				CollectFaded();
				alphaFrom = new float[faded.Count];
				alphaTo = new float[faded.Count];
				for (int i = 0; i < faded.Count; i++)
				{
					alphaFrom[i] = GetAlpha(faded[i]);
					alphaTo[i] = Float(args, "amount", 0f);
				}
				break;
		}
	}

	Vector3 Target(Vector3 v)
	{
		return new Vector3(Float(args, "x", v.x), Float(args, "y", v.y), Float(args, "z", v.z));
	}

	void Apply(float t)
	{
		float e = Ease(t);
		switch (kind)
		{
			case Kind.Move:
				if (isLocal) transform.localPosition = Vector3.Lerp(from, to, e);
				else transform.position = Vector3.Lerp(from, to, e);
				break;
			case Kind.Scale:
				transform.localScale = Vector3.Lerp(from, to, e);
				break;
			case Kind.Punch:
				// A shake that decays to the start scale.
				transform.localScale = from + to * (Mathf.Sin(t * Mathf.PI * 6f) * (1f - t));
				break;
			case Kind.Fade:
				for (int i = 0; i < faded.Count; i++)
					if (faded[i]) SetAlpha(faded[i], Mathf.Lerp(alphaFrom[i], alphaTo[i], e));
				break;
		}
	}

	float Ease(float t)
	{
		switch (ease)
		{
			case EaseType.easeOutQuad: return t * (2f - t);
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			default: return t;
		}
	}

	/// <summary>The colored parts of the target and its children.</summary>
	void CollectFaded()
	{
		faded = new List<Component>();
		faded.AddRange(GetComponentsInChildren<TextMesh>());
		faded.AddRange(GetComponentsInChildren<Graphic>());
		faded.AddRange(GetComponentsInChildren<SpriteRenderer>());
	}

	static float GetAlpha(Component c)
	{
		if (c is TextMesh) return ((TextMesh)c).color.a;
		if (c is Graphic) return ((Graphic)c).color.a;
		return ((SpriteRenderer)c).color.a;
	}

	static void SetAlpha(Component c, float a)
	{
		if (c is TextMesh) { Color k = ((TextMesh)c).color; ((TextMesh)c).color = new Color(k.r, k.g, k.b, a); }
		else if (c is Graphic) { Color k = ((Graphic)c).color; ((Graphic)c).color = new Color(k.r, k.g, k.b, a); }
		else { Color k = ((SpriteRenderer)c).color; ((SpriteRenderer)c).color = new Color(k.r, k.g, k.b, a); }
	}
}
