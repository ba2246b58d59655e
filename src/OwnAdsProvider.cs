/*
 * Serves an in-house full-screen interstitial from a promo image chosen by screen orientation.
 * Init reads settings overrides, picks the portrait or landscape image, and either loads the
 * cached copy or queues a download. The download callback caches the file, builds the sprite and
 * fits the canvas scaler; only then does the ad report ready. ShowAd saves audio and time
 * settings, hides every other scene root and the banner, and shows the image. Close or GoToUrl
 * restores all of it and reports completion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class OwnAdsProvider : AdsProvider
{
    private enum Orientation
    {
        vertical,
        horizontal
    };

    public string verticalImageURL = string.Empty;
    public string horizontalImageURL = string.Empty;
    public Canvas adCanvas;
    public Image imgVertical;
    public Image imgHorizontal;
    [SerializeField]
    private string gameUrl;

    private Image img;
    private Orientation orientation;
    private string imageURL;

    private Action<bool> onFinish;

    private bool imageReady = false;

    private GameObject[] objects;
    private List<bool> states = new List<bool>();
    private bool audoListenerPause;
    private float timeScale;
    private float volume;

    private bool shouldShowBanner = false;

    private bool updateImage = true;

    public override void Init()
    {
        if (adsSettings != null)
        {
            gameUrl = adsSettings.GetValue<string>("GAMEURL", gameUrl);
            updateImage = adsSettings.GetValue<bool>("UPDATEIMAGE", updateImage);
            // The chance key is prefixed with name, so providers with different names read
            // separate keys. A chance of 0 or less turns the ad off in IsAdReady and ShowAd.
            chance = adsSettings.GetValue<float>(name + "CHANCE", chance);
        }
        adCanvas.gameObject.SetActive(false);
        imgVertical.gameObject.SetActive(false);
        imgHorizontal.gameObject.SetActive(false);
        float ratio = (float)Screen.width / Screen.height;
        // Wider than tall means landscape: 1920 by 1080 gives 1.78. A square screen counts as
        // portrait.
        if (ratio > 1f)
        {
            orientation = Orientation.horizontal;
            img = imgHorizontal;
        } else
        {
            orientation = Orientation.vertical;
            img = imgVertical;
        }

        Initialize(updateImage);
        inited = true;
    }

    private void Initialize(bool updateImage)
    {

        Debug.LogError("!!!!!!!!!!!![OwnAdsProvider.Initialize] update image " + updateImage);

        imageURL = verticalImageURL;
        
        if ((float)Screen.width / Screen.height > 1f)
        {
            imageURL = horizontalImageURL;
        }
        string fname = "horizontalImage.png";
        if (orientation == Orientation.vertical)
        {
            fname = "verticalImage.png";
        }

        // The cached file is used only when updates are off. Otherwise, or when no cached file
        // exists, a fresh image is downloaded and overwrites the cache.
        if (!updateImage && File.Exists(Application.persistentDataPath + "/Data/" + fname))
        {
            Debug.LogError("!!!!!!!!!!!![OwnAdsProvider.Initialize] load local image");
            Texture2D texture = LoadTexture(Application.persistentDataPath + "/Data/" + fname);
            if (texture != null)
            {
                img.sprite = Sprite.Create(texture, Rect.MinMaxRect(0, 0, texture.width, texture.height), Vector2.zero);
                imageReady = true;
                return;
            }

        }
        // The configured URL is used as a prefix; the app identifier and "&market=android" are
        // appended with no separator of their own.
        imageURL = imageURL + Application.identifier + "&market=android";
        // The returned progress delegate is ignored. A null return for a URL already downloading
        // means this call registers no callback.
        GMADownloader.Instance().Download(imageURL, ImageDownloaded, DownloadError);
    }

    private void DownloadError(System.Object result)
    {
        Logger.Instance().Log("[OwnAdsProvider.DownloadError]");
        // Any result other than a WWW is logged only as a bare error.
        if (!(result is WWW))
        {
            return;
        }
        WWW www = (WWW)result;
        Logger.Instance().Log("[DownloadError] " + www.url + " failed:" + www.error);
    }

    private void ImageDownloaded(System.Object result)
    {
        Logger.Instance().Log("Image downloaded!!!!!!!!!!!");
        
        WWW www = result as WWW;
        if (www == null)
        {
            return;
        }

        string fname = "horizontalImage.png";
        if (orientation == Orientation.vertical)
        {
            fname = "verticalImage.png";
        }

        string path;
        // The storing result is not checked, so the ad still becomes ready when caching fails.
        StoreFile(www, fname, out path);
        imageReady = true;
        // Each read of www.texture decodes a new texture, so it is read once.
        Texture2D texture = www.texture;
        img.sprite = Sprite.Create(texture, Rect.MinMaxRect(0, 0, texture.width, texture.height), Vector2.zero);

        float ratio = (float)Screen.width / Screen.height;
        float imgRatio = img.sprite.textureRect.width / img.sprite.textureRect.height;

        if (orientation == Orientation.horizontal)
        {
            CanvasScaler scaler = adCanvas.GetComponent<CanvasScaler>();
            scaler.referenceResolution = new Vector2(1920, 1080);
            // Scales the canvas by width (0) when the image is wider than the screen in aspect,
            // and by height (1) otherwise. A 2.0 image on a 1.78 screen uses width.
            if (imgRatio > ratio)
            {
                scaler.matchWidthOrHeight = 0;
            } else
            {
                scaler.matchWidthOrHeight = 1;
            }
        } else
        {
            CanvasScaler scaler = adCanvas.GetComponent<CanvasScaler>();
            scaler.referenceResolution = new Vector2(1080, 1920);
            if (imgRatio > ratio)
            {
                scaler.matchWidthOrHeight = 0;
            } else
            {
                scaler.matchWidthOrHeight = 1;
            }

        }

        // The downloader disposes it again afterwards inside a try block.
        www.Dispose();
    }

    private Texture2D LoadTexture(string path)
    {
        if (!File.Exists(path))
        {
            return null;
        }
        byte[] fileData = File.ReadAllBytes(path);
        // The 2 by 2 size is only initial; LoadImage resizes the texture to the decoded image.
        Texture2D tex2D = new Texture2D(2, 2, TextureFormat.RGB24, false);
        tex2D.LoadImage(fileData);
        return tex2D;
    }

    /// <summary>
    /// Returns false with an empty path when any file step throws, after logging the exception.
    /// </summary>
    private bool StoreFile(WWW www, string fname, out string write_path)
    {
        try
        {
            if (!Directory.Exists(Application.persistentDataPath + "/Data"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/Data");
            }
            write_path = Application.persistentDataPath + "/Data/" + fname;

            Logger.Instance().Log("Store to " + write_path);

            if (File.Exists(write_path))
            {
                Logger.Instance().Log("Delete file");
                File.Delete(write_path);
            }
            Logger.Instance().Log("Write file");
            File.WriteAllBytes(write_path, www.bytes);
            return true;
        }
        catch (System.Exception ex)
        {
            Logger.Instance().Log("Exception: " + ex);
            write_path = string.Empty;
            return false;
        }
    }

    public override bool IsAdReady(AdType type)
    {
		// Only interstitials are served, and only after an image has been loaded or downloaded.
		if (chance <= 0)
		{
			return false;
		}
        if (type == AdType.interstitial)
        {
            return imageReady;
        }
        return false;
    }

    public override void ShowAd(AdType type, Action<bool> onFinish = null)
    {
        // Returns silently if Init did not mark the provider initialized.
        if (!inited)
        {
            Init();
            if (!inited)
            {
                return;
            }
        }

		if (chance <= 0)
		{
			return;
		}
		if (!imageReady)
		{
			return;
		}
        if (type == AdType.interstitial)
        {
            this.onFinish = onFinish;
            try
            {
                // If StartShow throws, the banner and canvas are left as they were and onFinish is
                // not called.
                StartShow();
            }
            catch (Exception ex)
            {
                Logger.Instance().Log("Exception " + ex);
                return;
            }
            // Records whether a banner was visible, so StopShow can bring it back after the ad.
            shouldShowBanner = AdsController.Instance().IsBannerShowing();
            AdsController.Instance().HideBanner();
            adCanvas.gameObject.SetActive(true);
            ShowImage();
        }
    }

    private void ShowImage()
    {
        img.gameObject.SetActive(true);
    }

    public void Close()
    {
        img.gameObject.SetActive(false);
        adCanvas.gameObject.SetActive(false);
        StopShow();
    }

    public void GoToUrl()
    {
        // Opened at once: a delayed Invoke runs on scaled time, which Close may restore to zero.
        OpenURL();
        Close();
    }

    private void OpenURL()
    {
        Application.OpenURL(gameUrl);
    }

    private void StartShow()
    {
        // Saves these before overriding them, so the ad plays with sound and running time even
        // over a paused game; StopShow writes them back.
        volume = AudioListener.volume;
        audoListenerPause = AudioListener.pause;
        timeScale = Time.timeScale;

        AudioListener.volume = 1;
        AudioListener.pause = false;
        Time.timeScale = 1;

        objects = RootObjects();
        states.Clear();
        // Records a state for every entry, nulls included, so states stays index-aligned with
        // objects for StopShow.
        for (int i = 0; i < objects.Length; i ++)
        {
            if (objects[i] == null)
            {
                states.Add(false);
            } else
            {
                states.Add(objects[i].activeSelf);
                // Keeps this object and the downloader active; deactivating a GameObject stops its
                // coroutines.
                if (objects[i] == gameObject)
                {
                    continue;
                }
                if (objects[i] == GMADownloader.Instance().gameObject)
                {
                    continue;
                }
                objects[i].SetActive(false);
            }
        }
    }
    private void StopShow()
    {
        AudioListener.volume = volume;
        AudioListener.pause = audoListenerPause;
        Time.timeScale = timeScale;
		if (objects == null)
		{
			return;
		}
        for (int i = 0; i < objects.Length; i++)
        {
            if (objects[i] == null)
            {
                continue;
            }
            if (objects[i] == gameObject)
            {
                continue;
            }
            if (objects[i] == GMADownloader.Instance().gameObject)
            {
                continue;
            }
            // The two skipped roots were never changed; every other root returns to its recorded
            // state.
            objects[i].SetActive(states[i]);
        }

        if (shouldShowBanner)
        {
            AdsController.Instance().ShowTopBanner();
        }

        if (onFinish != null)
        {
            // Always reports true, whether the ad was closed or the store link taken.
            onFinish(true);
        }
    }

    private GameObject[] RootObjects()
    {
        List<GameObject> roots = new List<GameObject>();
        // FindObjectsOfType returns only active objects, so roots that are already inactive are
        // not collected and stay as they are.
        Transform[] ts = GameObject.FindObjectsOfType<Transform>();
        for (int i = 0; i < ts.Length; i++)
        {
            GameObject go = ts[i].root.gameObject;
            if (!roots.Contains(go))
            {
                roots.Add(go);
            }
        }
        return roots.ToArray();
    }

}
