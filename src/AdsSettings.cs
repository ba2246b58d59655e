using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class AdsSettings : MonoBehaviour
{
    public bool ready { get; private set; }

    [HideInInspector]
    public bool showAdsOnLoad = true;

    [HideInInspector]
    public List<string> scenesList;
    [HideInInspector]
    public List<bool> showAds;
    [HideInInspector]
    public List<bool> showTopBanner;

    private Dictionary<string, string> settings = new Dictionary<string, string>();

    public string adsSettingsURL = string.Empty;

    private int imageVer = -1;

    public GMADownloader.ProgressProvider DownloadProgress;

    private void Awake()
    {
        ready = false;
        LoadRemoteSettings();
    }

    private void StorePrefs()
    {
        for (int i = 0; i < showAds.Count; i++)
        {
            StoreBool("Ads.showAds" + i, showAds[i]);
        }

        for (int i = 0; i < showTopBanner.Count; i++)
        {
            StoreBool("Ads.showTopBanner" + i, showTopBanner[i]);
        }
    }

    private void RestorePrefs()
    {
        if (showAds == null)
        {
            showAds = new List<bool>();
        }
        if (showTopBanner == null)
        {
            showTopBanner = new List<bool>();
        }
        for (int i = 0; i < showAds.Count; i++)
        {
            showAds[i] = RestoreBool("Ads.showAds" + i);
        }
        for (int i = 0; i < showTopBanner.Count; i++)
        {
            showTopBanner[i] = RestoreBool("Ads.showTopBanner" + i);
        }
    }

    private void StoreBool(string key, bool value)
    {
        if (value) PlayerPrefs.SetInt(key, 1);
        else PlayerPrefs.SetInt(key, 0);
    }

    private bool RestoreBool(string key)
    {
        return PlayerPrefs.GetInt(key, 1) == 1;
    }

    private void AddSetting(string key, string val)
    {
        if (settings.ContainsKey(key) == false)
            settings.Add(key, string.Empty);
        settings[key] = val;
    }

    public T GetValue<T>(string key, T defaultVal)
    {
        if (settings.ContainsKey(key) == false)
            return defaultVal;
        string val = settings[key];
        System.Type type = typeof(T);
        if (type == typeof(bool))
        {
            int i = 1;
            if (int.TryParse(val, out i))
            {
                return (T)(object)(i == 1);
            }
            else return defaultVal;
        }
        if (type == typeof(int))
        {
            int i = (int)((object)defaultVal);
            if (int.TryParse(val, out i))
            {
                return (T)(object)(i);
            }
            else return defaultVal;
        }
        if (type == typeof(float))
        {

            float i = (float)(object)defaultVal;
            if (float.TryParse(val, out i))
            {
                return (T)(object)(i);
            }
            else return defaultVal;
        }
        if (type == typeof(string))
        {
            return (T)(object)(settings[key]);
        }

        return defaultVal;
    }

    private void ApplySettings(string settingsStr)
    {
        settings.Clear();
        Dictionary<string, string> meta = ParseMeta(settingsStr);
        if (meta.ContainsKey("IMAGEVER"))
        {
            int val = -1;
            int.TryParse(meta["IMAGEVER"], out val);
            if (imageVer < val)
            {
                AddSetting("UPDATEIMAGE", "1");
            }
            else
            {
                AddSetting("UPDATEIMAGE", "0");
            }
        }
        if (meta.ContainsKey("SHOWADS"))
        {
            string s = meta["SHOWADS"];
            s = s.Trim();
            s = s.Replace(" ", string.Empty);
            string[] values = s.Split(',');
            for (int i = 0; i < showAds.Count && i < values.Length; i++)
            {
                int val = 1;
                int.TryParse(values[i], out val);
                showAds[i] = val == 1;
                AddSetting("SHOWADS" + i, values[i]);
            }
            for (int i = showAds.Count; i < values.Length; i++)
            {
                int val = 1;
                int.TryParse(values[i], out val);
                showAds.Add(val == 1);
                AddSetting("SHOWADS" + i, values[i]);
            }
            meta.Remove("SHOWADS");
        }
        if (meta.ContainsKey("SHOWTOPBANNER"))
        {
            string s = meta["SHOWTOPBANNER"];
            s = s.Trim();
            s = s.Replace(" ", string.Empty);
            string[] values = s.Split(',');
            for (int i = 0; i < showTopBanner.Count && i < values.Length; i++)
            {
                int val = 1;
                int.TryParse(values[i], out val);
                showTopBanner[i] = val == 1;
                AddSetting("SHOWTOPBANNER" + i, values[i]);
            }
            for (int i = showTopBanner.Count; i < values.Length; i++)
            {
                int val = 1;
                int.TryParse(values[i], out val);
                showTopBanner.Add(val == 1);
                AddSetting("SHOWTOPBANNER" + i, values[i]);
            }
            meta.Remove("SHOWTOPBANNER");
        }

        foreach (KeyValuePair<string, string> pair in meta)
        {
            AddSetting(pair.Key, pair.Value);
        }

        StorePrefs();
        PlayerPrefs.SetInt("AdsControllerFirstLaunch", 0);

        ready = true;
    }

    private void LoadLocalSettings()
    {
        string filePath = Application.persistentDataPath + "/Files/AdsSettings.xml";
        if (System.IO.File.Exists(filePath))
        {
        }
        ApplySettings(string.Empty);
    }

    private void LoadRemoteSettings()
    {
        string url = adsSettingsURL + Application.identifier;
        url += "&market=android";
#if UNITY_WSA_8_1 && !UNITY_EDITOR
        url += "&market=wp81";
#endif
#if UNITY_WSA_10_0 && !UNITY_EDITOR
        url += "&market=wp10";
#endif
        DownloadProgress = GMADownloader.Instance().Download(url, DownloadFinished, DownloadError);
    }

    private void DownloadFinished(object result)
    {
        DownloadProgress = null;
        if ((result is WWW) == false) return;
        WWW download = (WWW)result;

        string filePath = Application.persistentDataPath + "/Files/AdsSettings.xml";
        if (System.IO.File.Exists(filePath))
        {
            string text = System.IO.File.ReadAllText(filePath);
            Dictionary<string, string> storedMeta = ParseMeta(text);
            if (storedMeta.ContainsKey("IMAGEVER"))
            {
                int val = -1;
                int.TryParse(storedMeta["IMAGEVER"], out val);
                imageVer = val;

            }
            System.IO.File.Delete(filePath);
        }
        if (!System.IO.Directory.Exists(Application.persistentDataPath + "/Files"))
        {
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/Files");
        }
        System.IO.File.WriteAllBytes(filePath, download.bytes);

        ApplySettings(download.text);
    }

    private void DownloadError(object result)
    {
        DownloadProgress = null;
        if ((result is WWW) == false) return;
        LoadLocalSettings();
    }

    private Dictionary<string, string> ParseMeta(string data)
    {
        var ret = new Dictionary<string, string>();
        var xmlDocument = new XmlDocument();
        xmlDocument.XmlResolver = null;
        try
        {
            xmlDocument.LoadXml(data);
        }
        catch
        {
            return ret;
        }
        XmlNodeList list = xmlDocument.GetElementsByTagName("META");

        foreach (XmlNode node in list)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.InnerText != string.Empty)
                    ret.Add(childNode.LocalName, childNode.InnerText);
            }
        }
        return ret;
    }

    public bool ShouldShowTopBanner(int level)
    {
        if (level < showTopBanner.Count)
            return showTopBanner[level];
        return true;
    }

    public bool ShouldShowInterstitial(int level)
    {
        if (showAdsOnLoad == false) return false;
        if (level < showAds.Count)
            return showAds[level];
        return true;
    }

}
