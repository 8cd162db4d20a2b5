/*
 * A generic message popup that blocks other input while it exists. Awake increments
 * InputManager.ignoreCallbacks and OnDestroy decrements it, so each popup adds exactly one count.
 * The continue button starts hidden and appears once SetButtonMessageText gives it a label.
 * Without a label, SetButtonCallback turns on the optional full-screen button instead. Both
 * buttons invoke the same stored callback. If neither method is called, the popup has no active
 * button and stays until Deinit or some other destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefaultPopup : MonoBehaviour
{
    //---- References ----
    public Text messageText;
    public Button buttonContinue;
    public Text buttonContinueText;
    public Button fullScreenButton;

    public GameObject imageContainer;

    System.Action buttonCallback;

    //---- Monobehaviour Methods ----
    //--------------------------------------------------------------------------
    private void Awake()
    {
        SingletonBehaviour<InputManager>.Instance.ignoreCallbacks++;

        buttonContinue.onClick.AddListener(OnButtonContinueClicked);
        buttonContinue.gameObject.SetActive(false);
        buttonContinueText.text = Translator.Instance.Translate(Translator.TranslatorKeys.OK);

        if (fullScreenButton != null)
        {
            fullScreenButton.onClick.AddListener(OnButtonContinueClicked);
            fullScreenButton.gameObject.SetActive(false);
        }
    }

    //---- Public Methods ----
    //--------------------------------------------------------------------------
    public void SetImage(GameResourceName prefabName)
    {
        GameObject image = SingletonBehaviour<GameResources>.Instance.CreateInstance(prefabName);

        // After reparenting, the local position is zeroed, the scale reset and the anchored
        // position cleared, so the image sits centered in the container at its own size.
        image.transform.SetParent(imageContainer.transform);
        image.transform.localPosition = Vector3.zero;
        image.transform.localScale = Vector3.one;
        image.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    //--------------------------------------------------------------------------
    public void SetMessageText(string text)
    {
        messageText.text = text;
    }

    //--------------------------------------------------------------------------
    public void SetButtonMessageText(string text)
    {
        buttonContinueText.text = text;

        // A labelled button replaces the full-screen tap area, so the tap area is hidden.
        buttonContinue.gameObject.SetActive(true);

        if (fullScreenButton != null)
        {
            fullScreenButton.gameObject.SetActive(false);
        }
    }

    //--------------------------------------------------------------------------
    public void SetButtonCallback(System.Action callback)
    {
        buttonCallback = callback;

        // Call order matters. SetButtonMessageText first keeps the full-screen button hidden,
        // while calling this first shows it until a later SetButtonMessageText hides it again.
        if (!buttonContinue.gameObject.activeSelf && fullScreenButton != null)
        {
            fullScreenButton.gameObject.SetActive(true);
        }
    }

    //--------------------------------------------------------------------------
    public void Deinit()
    {
        Destroy(this.gameObject);
    }

    //--------------------------------------------------------------------------
    private void OnDestroy()
    {
        SingletonBehaviour<InputManager>.Instance.ignoreCallbacks--;
    }

    //---- Private Methods ----
    //--------------------------------------------------------------------------
    private void OnButtonContinueClicked()
    {
        // With no callback set, both buttons do nothing and the popup stays open.
        if (buttonCallback != null)
        {
            buttonCallback();
        }
    }
}
