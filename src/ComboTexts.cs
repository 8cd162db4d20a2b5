/*
 * Spawns floating number texts from one shared prefab under this object and animates them with
 * iTween. Combo multiplier texts stay in a list until MoveAllComboTextsTo or FadeAwayAllComboTexts
 * sends them off, destroys them and replaces the list. Points texts are not tracked: they fly to a
 * score corner computed in Start and destroy themselves. Their points reach the match score only
 * after a delay, through a coroutine that brackets the wait with the player's increment and
 * decrement calls. If Start has not run yet, points texts fly to the zero position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ComboTexts : SingletonBehaviour<ComboTexts>
{

	public delegate void UpdateScore( string text );

	/// <summary>
	/// World position of the viewport point (0.92, 0.97), near the top right of the main camera's
	/// view, set once in Start.
	/// </summary>
	Vector2 scoreScreenPosition;
	/// <summary>
	/// Holds only texts from CreateComboText; points and total texts are destroyed on their own
	/// timers instead.
	/// </summary>
	List<GameObject> comboTexts = new List<GameObject>();

	void Start ()
	{
		// Var
		Vector3 point = Camera.main.ViewportToWorldPoint( new Vector3( 0.92f, 0.97f, 0 ) );

		// Set shared var
		scoreScreenPosition.x = point.x;
		scoreScreenPosition.y = point.y;
	}

	public GameObject CreateComboText( Vector3 position, int comboInc, bool boostScale )
	{

		// Create
		GameObject comboText = Object.Instantiate( Resources.Load<GameObject>( "Prefabs/Effects/ComboText" ), position, Quaternion.identity );
		comboText.transform.SetParent (base.transform);

		// Set text
		comboText.GetComponent<TextMesh>().text = string.Format( "{0}x", comboInc );

		// Calculate Size
		float size = Mathf.Min( 0.5f + Mathf.Floor( comboInc / 3 ) * 0.2f, 1.5f );

		// Boost if large combo raise
		if( boostScale == true )
		{
			// Size comes from integer division, so comboInc 7 gives 7/3 = 2 and 0.5 + 2 * 0.2 =
			// 0.9, or 1.8 when boosted. The 1.5 cap applies before doubling, so a boosted text can
			// reach 3.0.
			size *= 2;
		}

		// Set scale
		comboText.transform.localScale = new Vector2( size, size );

		// Add to list
		comboTexts.Add( comboText );

		// Raise
		iTween.MoveTo( comboText, iTween.Hash( "y", position.y + 8, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo ) );

		// Return
		return comboText;
	}

	/// <summary>
	/// The text rises for 0.5 s, then from 1 s it moves to the score corner, fades and shrinks over
	/// 0.5 s, and at 1.5 s it is destroyed as the coroutine adds the points. Size example: 1200
	/// points gives 1200/500 = 2, so 0.75 + 0.4 = 1.15; from 2000 points on, 0.75 + 4 * 0.2 = 1.55
	/// is capped at 1.5.
	/// </summary>
	public GameObject CreatePointsText( Vector3 position, int points, ScoreType scoreType )
	{

		// Create
		GameObject comboText = Object.Instantiate( Resources.Load<GameObject>( "Prefabs/Effects/ComboText" ), position, Quaternion.identity );
		comboText.transform.SetParent (base.transform);

		// Set text
		comboText.GetComponent<TextMesh>().text = points.ToString("n0");

		// Calculate Size
		float size = Mathf.Min( 0.75f + Mathf.Floor( points / 500 ) * 0.2f, 1.5f );

		// Set scale
		comboText.transform.localScale = new Vector2( size, size );

		// Raise
		iTween.MoveTo( comboText, iTween.Hash( "y", position.y + 8, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo ) );
		iTween.ScaleTo( comboText, iTween.Hash( "scale", new Vector3( size, size, size), "time", 1f, "easetype", iTween.EaseType.easeOutExpo ) );

		// Fade
		iTween.FadeFrom( comboText, iTween.Hash( "amount", 0f, "time", 0.25f ) );

		// Move to score
		iTween.MoveTo( comboText, iTween.Hash( "x", scoreScreenPosition.x, "y", scoreScreenPosition.y, "time", 0.5f, "delay", 1.0f, "easetype", iTween.EaseType.easeOutQuad ) );
		iTween.FadeTo( comboText, iTween.Hash( "amount", 0f, "delay", 1f, "time", 0.5f ) );
		iTween.ScaleTo( comboText, iTween.Hash( "scale", new Vector3( 0.5f, 0.5f, 0.5f), "time", 0.5f, "delay", 1f, "easetype", iTween.EaseType.easeOutExpo ) );
		
		AudioManager.Instance.PlaySound( GameResources.Instance.GetAudioClip( GameResourceAudioName.sfxComboCount ), 1f, 1, 1.5f, false, true );

		// Wait then update score
		StartCoroutine( AddPointsCouroutine( points, 1.5f, scoreType ) );

		// Destroy
		UnityEngine.Object.Destroy( comboText, 1.5f );

		// Return
		return comboText;
	}

	/// <summary>
	/// If no Match exists at the start, nothing is counted or added. The increment runs before the
	/// wait. After the wait the score is added only if the Match still exists, and the matching
	/// decrement runs only if its player is still set.
	/// </summary>
	IEnumerator AddPointsCouroutine( int points, float delay, ScoreType scoreType )
	{
		if (!Match.HasInstance)
		{
			yield break;
		}

		Match.Instance.player.IncWaitForScoreUpdate();

		yield return new WaitForSeconds(delay);

		if (Match.HasInstance)
		{
			Match.Instance.matchStats.AddScore(points, scoreType);

			if (Match.Instance.player != null)
			{
				Match.Instance.player.DecWaitForScoreUpdate();
			}
		}
	}

	/// <summary>
	/// Appears 10 units above the given point at scale 0.5 and grows after 0.25 s. It leaves for
	/// the score corner at 1.5 s and is destroyed at 2 s, when the points are added. The text is
	/// plain digits, with no group separators.
	/// </summary>
	public GameObject CreateComboTotalText( Vector3 position, int points, ScoreType scoreType )
	{
		// Create
		GameObject comboText = Object.Instantiate( Resources.Load<GameObject>( "Prefabs/Effects/ComboText" ), new Vector2( position.x, position.y + 10 ), Quaternion.identity );
		comboText.transform.SetParent (base.transform);

		// Set text
		comboText.GetComponent<TextMesh>().text = points.ToString();

		// Calculate Size
		float size = Mathf.Min( 0.75f + Mathf.Floor( points / 500 ) * 0.2f, 1.5f );

		// Set scale
		comboText.transform.localScale = new Vector2( 0.5f, 0.5f );

		// Grow
		iTween.ScaleTo( comboText, iTween.Hash( "scale", new Vector3( size, size, size), "time", 1f, "delay", .25f, "easetype", iTween.EaseType.easeOutExpo ) );

		// Fade
		iTween.FadeFrom( comboText, iTween.Hash( "amount", 0f, "delay", .25f, "time", 0.25f ) );

		// Move to score
		iTween.MoveTo( comboText, iTween.Hash( "x", scoreScreenPosition.x, "y", scoreScreenPosition.y, "time", 0.5f, "delay", 1.5, "easetype", iTween.EaseType.easeOutQuad ) );
		iTween.FadeTo( comboText, iTween.Hash( "amount", 0f, "delay", 1.5f, "time", 0.5f ) );
		iTween.ScaleTo( comboText, iTween.Hash( "scale", new Vector3( 0.5f, 0.5f, 0.5f), "time", 0.5f, "delay", 1.5f, "easetype", iTween.EaseType.easeOutExpo ) );

		AudioManager.Instance.PlaySound( GameResources.Instance.GetAudioClip( GameResourceAudioName.sfxComboCollect ), 1f, 1, 0f, false, true );

		// Wait then update score
		StartCoroutine( AddPointsCouroutine( points, 2f, scoreType ) );

		// Destroy
		UnityEngine.Object.Destroy( comboText, 2f );

		// Return
		return comboText;
	}

	/// <summary>
	/// Each tracked text is destroyed once its delayed 0.5 s move is over and the list is replaced,
	/// so no later call touches these objects.
	/// </summary>
	public void MoveAllComboTextsTo( Vector3 position, float delay = 0 )
	{
		// Loop
		foreach( GameObject comboText in comboTexts )
		{
			// Move
			iTween.MoveTo( comboText, iTween.Hash( "x", position.x, "y", position.y + 10, "time", 0.5f, "delay", delay, "easetype", iTween.EaseType.easeOutQuad ) );
			// This shrink has no delay, so it starts at once even when the move and fade wait for
			// the given delay.
			iTween.ScaleTo( comboText, Vector3.one * 0.25f, 0.5f );
			iTween.FadeTo( comboText, iTween.Hash( "amount", 0f, "delay", delay, "time", 0.5f ) );

			// Destroy
			UnityEngine.Object.Destroy( comboText, delay + 0.5f );
		}

		// Created new list. Fire and forget
		comboTexts = new List<GameObject>();
	}

	/// <summary>
	/// Texts shrink and fade over 0.25 s and are destroyed at 0.5 s. Replacing the list keeps later
	/// calls from reaching them.
	/// </summary>
	public void FadeAwayAllComboTexts()
	{
		// Loop
		foreach( GameObject comboText in comboTexts )
		{
			// Shrink and fade
			iTween.ScaleTo( comboText, Vector3.one * 0.5f, 0.25f );
			iTween.FadeTo( comboText, 0, 0.25f );

			// Destroy
			UnityEngine.Object.Destroy( comboText, 0.5f );
		}

		// Created new list. Fire and forget
		comboTexts = new List<GameObject>();
	}
}
