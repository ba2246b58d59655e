/*
 * Keeps a single persistent object that starts the Facebook SDK once and reports an app
 * activation, either at once if the SDK is already up or from the init callback. Any later copy
 * destroys itself.
 */
using UnityEngine;
using Facebook.Unity;

public class FBInitializer : MonoBehaviour
{
    private static FBInitializer instance;
    private bool inited = false;

    private void Awake()
    {
        if (instance != null)
        {
            if (instance != this)
            {
                Destroy(gameObject);
            }
            return;
        }

        instance = this;
        DontDestroyOnLoad(this);

        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            Debug.LogError("Failed to initialize Facebook SDK");
        }
    }

    /// <summary>
    /// Passed to FB.Init as the hide callback; it changes no game state.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
    }
}
