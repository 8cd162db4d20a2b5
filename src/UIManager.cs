using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Host of screens, popups and tutorials. Screens and popups go under screensContainer, so a screen
/// is topmost only while it is the container's sole child; highPriorityPopups sits above it.
/// Prefab paths are Resources paths.
/// </summary>
public class UIManager : SingletonBehaviour<UIManager>
{
	const string defaultPopupPath = "Prefabs/UI/DefaultPopup";
	const string questionPopupPath = "Prefabs/UI/ConfirmationPopup";
	/// <summary>
	/// A DefaultPopup in tutorial look; also shows each step of a multi-step message.
	/// </summary>
	const string tutorialPopupPath = "Prefabs/UI/TutorialPopup";
	/// <summary>
	/// Full-screen dim; objects given to GameObjectToTutorial sit above it as its children.
	/// </summary>
	const string tutorialDimPath = "Prefabs/UI/TutorialDim";

	public GameObject screensContainer;
	public GameObject highPriorityPopups;

	/// <summary>
	/// Path of the last prefab made by InstantiateOnScreensContainer.
	/// </summary>
	public string latestInstantiatedScreenPrefab { get; private set; }

	GameObject tutorialDim;
	/// <summary>
	/// Tutorial popups and copies, destroyed by TutorialOffAndRemoveAll.
	/// </summary>
	List<GameObject> tutorialCopies = new List<GameObject>();
	/// <summary>
	/// Objects moved above the dim, with the parent and place they are returned to.
	/// </summary>
	struct MovedObject
	{
		public GameObject go;
		public Transform parent;
		public int siblingIndex;
	}
	List<MovedObject> tutorialMoved = new List<MovedObject>();
	/// <summary>
	/// onDone of a multi-step message whose last shown step waits for an event; that event ends the
	/// tutorial through TutorialOffAndRemoveAll.
	/// </summary>
	Action multiStepWaitingOnDone;
	GameObject antiCheatPopup;

	//---- Prefabs ----
	//--------------------------------------------------------------------------
	public GameObject InstantiateOnScreensContainer(string path)
	{
		latestInstantiatedScreenPrefab = path;
		return InstantiateAsChildOf(path, screensContainer.transform);
	}

	public GameObject InstantiateOnHighPriorityPopups(string path)
	{
		return InstantiateAsChildOf(path, highPriorityPopups.transform);
	}

	public GameObject InstantiateAsChildOf(string path, Transform parent)
	{
		var prefab = Resources.Load<GameObject>(path);
		if (prefab == null)
		{
			Debug.LogError("UIManager: missing prefab " + path);
			return null;
		}
		return Instantiate(prefab, parent, false);
	}

	//---- Popups ----
	//--------------------------------------------------------------------------
	/// <summary>
	/// Without buttonText the popup is a curtain that the caller destroys. With buttonText and no
	/// onButton the button closes the popup; a given onButton closes it itself.
	/// </summary>
	public DefaultPopup InstantiateDefaultPopup(string message, string buttonText, Action onButton = null)
	{
		var popup = InstantiateAsChildOf(defaultPopupPath, screensContainer.transform).GetComponent<DefaultPopup>();
		popup.SetMessageText(message);
		if (buttonText != null)
		{
			popup.SetButtonMessageText(buttonText);
			popup.SetButtonCallback(onButton ?? popup.Deinit);
		}
		else if (onButton != null)
		{
			popup.SetButtonCallback(onButton);
		}
		return popup;
	}

	/// <summary>
	/// The popup closes on any choice, then cb gets it.
	/// </summary>
	public void InstantiateQuestionPopup(Translator.TranslatorKeys message, Action<ConfirmationPopup.Choice> cb, bool showMaybe, Translator.TranslatorKeys yes, Translator.TranslatorKeys no, Translator.TranslatorKeys maybe)
	{
		var popup = InstantiateAsChildOf(questionPopupPath, screensContainer.transform).GetComponent<ConfirmationPopup>();
		var t = Translator.Instance;
		popup.SetMessageText(t.Translate(message));
		popup.Init(t.Translate(yes), t.Translate(no), t.Translate(maybe), showMaybe, choice =>
		{
			popup.Deinit();
			if (cb != null)
			{
				cb(choice);
			}
		});
	}

	/// <summary>
	/// Removed by TutorialOffAndRemoveAll. The button (or, without buttonText, a tap anywhere when
	/// onClose is given) closes it and calls onClose.
	/// </summary>
	public DefaultPopup InstantiateTutorialPopup(string message, string buttonText, Action onClose, GameResourceName image)
	{
		var popup = InstantiateAsChildOf(tutorialPopupPath, screensContainer.transform).GetComponent<DefaultPopup>();
		tutorialCopies.Add(popup.gameObject);
		popup.SetMessageText(message);
		if (image != GameResourceName.none)
		{
			popup.SetImage(image);
		}
		if (buttonText != null)
		{
			popup.SetButtonMessageText(buttonText);
		}
		if (buttonText != null || onClose != null)
		{
			popup.SetButtonCallback(() =>
			{
				tutorialCopies.Remove(popup.gameObject);
				popup.Deinit();
				if (onClose != null)
				{
					onClose();
				}
			});
		}
		return popup;
	}

	/// <summary>
	/// Shows the steps of Translator.GetMultiStep(key) one after another as tutorial popups. A
	/// step's highlightObjects index into highlight; those objects sit above the dim during the
	/// step. A step's prefab (a GameResourceName) overrides image. onDone runs after the last
	/// step's button; a step with waitForEvent has no button and ends the message when the event
	/// calls TutorialOffAndRemoveAll (e.g. a tap on the highlighted object), which then runs onDone.
	/// </summary>
	public void InstantiateMultiStepMessage(Translator.TranslatorMultistepKeys key, GameObject[] highlight, Action onDone = null, GameResourceName image = GameResourceName.none)
	{
		ShowMessageStep(Translator.Instance.GetMultiStep(key), 0, highlight, onDone, image);
	}

	void ShowMessageStep(MessageStep[] steps, int index, GameObject[] highlight, Action onDone, GameResourceName image)
	{
		var step = steps[index];
		if (highlight != null && step.highlightObjects != null && step.highlightObjects.Length > 0)
		{
			TutorialDimScreenOn();
			foreach (int i in step.highlightObjects)
			{
				GameObjectToTutorial(highlight[i], false);
			}
		}

		var stepImage = string.IsNullOrEmpty(step.prefab) ? image : SingletonBehaviour<GameResources>.Instance.GetGameResourceEnumByName(step.prefab);
		if (step.waitForEvent)
		{
			multiStepWaitingOnDone = onDone;
			InstantiateTutorialPopup(step.message, null, null, stepImage);
			return;
		}

		string button = step.button ?? Translator.Instance.Translate(Translator.TranslatorKeys.OK);
		InstantiateTutorialPopup(step.message, button, () =>
		{
			TutorialOffAndRemoveAll();
			if (index + 1 < steps.Length)
			{
				ShowMessageStep(steps, index + 1, highlight, onDone, image);
			}
			else if (onDone != null)
			{
				onDone();
			}
		}, stepImage);
	}

	/// <summary>
	/// One at a time on the high priority popups; a later call replaces the message.
	/// </summary>
	public void ShowAntiCheatPopup(string message)
	{
		if (antiCheatPopup == null)
		{
			antiCheatPopup = InstantiateAsChildOf(defaultPopupPath, highPriorityPopups.transform);
			var popup = antiCheatPopup.GetComponent<DefaultPopup>();
			popup.SetButtonMessageText(Translator.Instance.Translate(Translator.TranslatorKeys.OK));
			popup.SetButtonCallback(popup.Deinit);
		}
		antiCheatPopup.GetComponent<DefaultPopup>().SetMessageText(message);
	}

	//---- Tutorial ----
	//--------------------------------------------------------------------------
	public void TutorialDimScreenOn()
	{
		if (tutorialDim == null)
		{
			tutorialDim = InstantiateAsChildOf(tutorialDimPath, screensContainer.transform);
		}
	}

	/// <summary>
	/// Puts go above the dim, keeping its place on screen. isCopy: go was made for the tutorial and
	/// is destroyed by TutorialOffAndRemoveAll; otherwise it goes back to its parent then.
	/// </summary>
	public void GameObjectToTutorial(GameObject go, bool isCopy)
	{
		TutorialDimScreenOn();
		if (isCopy)
		{
			tutorialCopies.Add(go);
		}
		else
		{
			tutorialMoved.Add(new MovedObject { go = go, parent = go.transform.parent, siblingIndex = go.transform.GetSiblingIndex() });
		}
		go.transform.SetParent(tutorialDim.transform, true);
	}

	/// <summary>
	/// Returns moved objects, destroys tutorial popups, copies and the dim, and ends a multi-step
	/// message that waits for an event (running its onDone).
	/// </summary>
	public void TutorialOffAndRemoveAll()
	{
		foreach (var moved in tutorialMoved)
		{
			if (moved.go == null)
			{
				continue;
			}
			// An object whose screen is gone goes with it.
			if (moved.parent == null)
			{
				Destroy(moved.go);
				continue;
			}
			moved.go.transform.SetParent(moved.parent, true);
			moved.go.transform.SetSiblingIndex(moved.siblingIndex);
		}
		tutorialMoved.Clear();

		foreach (var go in tutorialCopies)
		{
			if (go != null)
			{
				Destroy(go);
			}
		}
		tutorialCopies.Clear();

		if (tutorialDim != null)
		{
			Destroy(tutorialDim);
			tutorialDim = null;
		}

		var onDone = multiStepWaitingOnDone;
		multiStepWaitingOnDone = null;
		if (onDone != null)
		{
			onDone();
		}
	}
}
