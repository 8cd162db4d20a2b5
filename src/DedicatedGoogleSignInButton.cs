/*
 * Offers a manual sign-in button, which removes itself at once when the player is already
 * auto-signed in or the game is running on iPhone. A click shows a wait popup, freezes time and
 * starts authentication. The completion handler restores time, closes the popup, removes the
 * button on success and unsubscribes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class DedicatedGoogleSignInButton : MonoBehaviour
{
    public Button gpgsButton;

    //--------------------------------------------------------------------------
    private void Awake()
    {
        if (SocialController.IsAutoSignedIn || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Destroy(this.gameObject);
            return;
        }

        gpgsButton.onClick.AddListener(SignIn);
        gpgsButton.gameObject.SetActive(true);
    }

    //--------------------------------------------------------------------------
    private void SignIn()
    {
        string message = Translator.Instance.Translate(Translator.TranslatorKeys.PleaseWait);
        DefaultPopup thisCurtain = SingletonBehaviour<UIManager>.Instance.InstantiateDefaultPopup(message, null, null);

        // Declared as null first so the lambda can refer to itself and unsubscribe after one
        // completion.
        System.Action<bool> onAuthCompleted = null;
        onAuthCompleted = (bool signedIn) => {

            Time.timeScale = 1.0f;

            Destroy(thisCurtain.gameObject);

            if (signedIn)
            {
                Destroy(this.gameObject);
            }

            SingletonBehaviour<GameManager>.Instance.socialControl.AuthenticationCompleted -= onAuthCompleted;
        };

        SingletonBehaviour<GameManager>.Instance.socialControl.AuthenticationCompleted += onAuthCompleted;
        // Time stays frozen until AuthenticationCompleted fires; within this code, only that
        // handler sets the time scale back to 1.
        Time.timeScale = 0.0f;

        SingletonBehaviour<GameManager>.Instance.socialControl.AttemptAuthenticate();
    }
}
