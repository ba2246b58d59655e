/*
 * Holds scene-wide references, the current game mode and the screen's height-to-width ratio, and
 * reports network reachability.
 */
using UnityEngine;

public class GameController : Singleton<GameController>
{
    public Camera MainCamera;
    public Canvas UICanvas;
    public float screenAspect = 1.775f;
    public static GameMode gameMode = GameMode.CLASSIC;

    void Awake()
    {
        // Replaces the inspector value with height over width; 1920 by 1080 gives about 1.78.
        screenAspect = (float)Screen.height / Screen.width;
    }

    public bool isInternetAvailable()
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ||
            Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
