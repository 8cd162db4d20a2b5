using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Application = UnityEngine.Application;

public class LoadingController : MonoBehaviour {

    [SerializeField]
    private Text loadingText;

    public void SetText(string newText){
        loadingText.text = newText;
    }

    void Start() {
        StartCoroutine(Load());
    }

    /// <summary>
    /// A GameManager already present means the scenes were opened by hand, so nothing more is
    /// loaded.
    /// </summary>
    private IEnumerator Load() {
        GameManager gameManager = FindObjectOfType<GameManager>();
        if(gameManager != null) {
            // Manually loading a scene - no asynchronous load
            yield break;
        }

        // A scene is loaded from command line so need to asynchronously load the other scenes.

        Application.backgroundLoadingPriority = ThreadPriority.High;
        // Loads build index 1 on top of this scene without unloading it.
        AsyncOperation async = Application.LoadLevelAdditiveAsync(1);
        yield return async;
    }

    /// <summary>
    /// Waits each frame until social sign-in is no longer in progress; if it never finishes this
    /// never ends.
    /// </summary>
    public IEnumerator WaitForSocialSignIn(SignInToSocialOnBoot social) {

        // The loading screen is only shown if the game was started from the debugger, the location where sign in to
        // social is called on the first boot.
        Application.backgroundLoadingPriority = ThreadPriority.High;

        while(social.IsAuthenticationInProgress) {
            yield return null;
        }
    }

}
