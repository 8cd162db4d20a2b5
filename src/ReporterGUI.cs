/*
 * Forwards each OnGUI call to the Reporter on this GameObject.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour
{
	private Reporter reporter;
	
	private void Awake()
	{
		reporter = gameObject.GetComponent<Reporter>();
	}
	
	private void OnGUI()
	{
		reporter.OnGUIDraw();
	}
}
