/*
 * Requests a banner once the ads controller is ready, both at startup and after every scene load,
 * unless no-ads is set. The object persists across scenes, so its scene-load handler keeps firing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AutoBanner : MonoBehaviour
{

    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(CheckCoroutine());
        SceneManager.sceneLoaded += delegate (Scene scene, LoadSceneMode mode)
         {
             StartCoroutine(CheckCoroutine());
         };
    }

    IEnumerator CheckCoroutine()
    {
        while (AdsController.Instance().IsReady() == false)
        {
            yield return null;
        }
        if (AdsController.Instance().IsNoAds() == false)
        {
            AdsController.Instance().ShowAd(AdsProvider.AdType.banner);
        }
    }

}
