using UnityEngine;

/// <summary>
/// Answers whether this runs on a developer's device, for crash report tags.
/// </summary>
public class PhantasmMediator : MonoBehaviour
{
	public bool CalculateIsDevDevice()
	{
		return Application.isEditor;
	}
}
