using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Splash screen controller.
/// </summary>
public class SplashScreenController : MonoBehaviour
{
    private void Awake()
    {
        // Logging is enabled only when allowGoldFinger is set.
        Debug.logger.logEnabled = DialogGoldFingerController.allowGoldFinger;
    }

    /// <summary>
    /// Load the game scene when transiting.
    /// </summary>
	void Start()
	{
        // The theme store and old owned-item ids are set up before the game scene loads, so the
        // scene reads them in their final form.
        ThemeStore.Init();

        OwnedItems.GetInstance().ConvertOldId();

        // Holds the splash screen for 2 seconds before the game scene loads asynchronously.
        new ActionRunWait (this, 2.0f) 
        {
            doneCallback = (action) => { SceneManager.LoadSceneAsync ("GameScene"); }
        }.Run ();
	}
}
