/*
 * Serves as the shared base for shrine reward cards. Subclasses fill the title, subtitle and
 * detailString, and switch on a token graphic by child name. InitButton wires the detail button,
 * and a click on it shows a copy of the card over a dimmed screen with a popup of detailString.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardBaseUI : MonoBehaviour {
	[SerializeField] protected Text titleText;
	[SerializeField] protected Text subtitleText;
	[SerializeField] protected GameObject tokenContainer;
	protected string detailString = string.Empty;
	public Button detailButton;

	/// <summary>
	/// A null name, or a name with no matching child under tokenContainer, leaves every graphic as
	/// it was.
	/// </summary>
	protected void ActivateChild(string name) {
		if(name == null) {
			return;
		}
		
		var tr = tokenContainer.transform.Find(name);
		if(tr != null) {
			tr.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// The titles are disabled only while cloning, so the copy starts with them off. The layout
	/// components are stripped so they cannot size the copy, which is placed at the card's position
	/// and scale.
	/// </summary>
	void OnDetailClick() {
		titleText.enabled = false;
		subtitleText.enabled = false;
		var replica = GameObject.Instantiate(gameObject);

		if(replica.GetComponent<LayoutElement>()) {
			Destroy(replica.GetComponent<LayoutElement>());
		}
		if(replica.GetComponent<ContentSizeFitter>()) {
			Destroy(replica.GetComponent<ContentSizeFitter>());
		}

		replica.transform.SetParent(gameObject.transform.parent);
		replica.transform.position = gameObject.transform.position;
		replica.transform.localScale = gameObject.transform.localScale;
		titleText.enabled = true;
		subtitleText.enabled = true;

		SingletonBehaviour<UIManager>.Instance.TutorialDimScreenOn();
		SingletonBehaviour<UIManager>.Instance.GameObjectToTutorial(replica, true);

		var popup = SingletonBehaviour<UIManager>.Instance.InstantiateTutorialPopup(detailString, null, delegate() {
			SingletonBehaviour<UIManager>.Instance.TutorialOffAndRemoveAll();
		}, GameResourceName.popupTutorial);
		popup.SetImage(GameResourceName.popupMasterHappy);
	}

	/// <summary>
	/// SetParent with true keeps the button's world position while it moves into the shared buttons
	/// container.
	/// </summary>
	public void InitButton(Transform buttonsContainer) {
		if(detailButton == null) {
			return;
		}

		detailButton.onClick.AddListener(OnDetailClick);
		detailButton.transform.SetParent(buttonsContainer, true);
	}
}
