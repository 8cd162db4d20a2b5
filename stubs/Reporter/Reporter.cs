// Stands in for the Reporter in-game log viewer: keeps whether it is showing; a tap anywhere closes it.
using UnityEngine;

public class Reporter : MonoBehaviour
{
	public bool isShowing;

	public void doShow() { isShowing = true; }

	/// <summary>Called from OnGUI by ReporterGUI.</summary>
	public void OnGUIDraw()
	{
		if (isShowing && GUI.Button(new Rect(0, 0, Screen.width, Screen.height), "Close"))
			isShowing = false;
	}
}
