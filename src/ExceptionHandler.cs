/*
 * Collects every log message Unity reports as an exception into a timestamped text buffer and
 * counts them in a static total that all instances share. While that count is above zero and the
 * overlay has not been closed, it draws a full-screen scrollable list with a CLOSE button.
 */
using UnityEngine;
using System.IO;

public class ExceptionHandler : MonoBehaviour
{

	public static int numExceptions {
		get;
		private set;
	}

	/// <summary>
	/// Stays true once any exception is counted, since nothing here lowers the count.
	/// </summary>
	public static bool error { get { return numExceptions > 0; } }

	public const string EXCEPTIONS_FILENAME = "exceptions.txt";
	private StreamWriter streamWriter;
	
	public string exceptions = string.Empty;
	private bool showExceptions = true;
	
	private Vector2 textAreaScrollPos = Vector2.zero;
	
	void Awake()
	{
		Application.logMessageReceived += HandleException;
	}

	void OnDestroy()
	{
		Application.logMessageReceived -= HandleException;
	}
	
	void HandleException(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Exception)
		{
			numExceptions++;
			// Each new exception reopens the overlay, even after CLOSE was pressed.
			showExceptions = true;
	
			string contents = string.Format("{0} {1}: {2}\n{3}", System.DateTime.Now.ToString(), type, condition, stackTrace);
			exceptions += contents + "\n";
		}
	}
	
	void OnGUI()
	{
		if (numExceptions == 0 || !showExceptions)
			return;

		GUI.depth = -1000;
		// Text scales with screen height: at 1080 pixels the font size is 32.
		int fontSize = (int) (Screen.height * 0.03f);
		GUI.skin.textArea.fontSize = fontSize;
		GUI.skin.box.fontSize = fontSize;
		GUI.skin.label.fontSize = fontSize;
		GUI.skin.button.fontSize = fontSize;
		
		Rect boxRect = new Rect(0, 0, Screen.width, Screen.height);
		GUI.Box(boxRect, "EXCEPTIONS: " + numExceptions);

		int top = fontSize * 2;		
		Rect textAreaRect = new Rect(fontSize, top, Screen.width - fontSize * 2, Screen.height - top - fontSize * 3);
		// The scroll content is fixed at seven view heights, with the vertical scrollbar always
		// shown.
		textAreaScrollPos = GUI.BeginScrollView(textAreaRect, textAreaScrollPos, new Rect(0, 0, 0, textAreaRect.height * 7), false, true);
		GUI.TextArea(new Rect(0, 0, textAreaRect.width, textAreaRect.height * 7), exceptions);
		GUI.EndScrollView();
		
		Rect buttonRect = new Rect(Screen.width / 2 - fontSize * 5, Screen.height - fontSize * 3, fontSize * 10, fontSize * 2);
		if (GUI.Button(buttonRect, "CLOSE"))
			showExceptions = false;
	}
}
