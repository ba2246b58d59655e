/*
 * Drives a test panel for the ads system. Dropdowns select one provider or all of them and an ad
 * type, and every frame it enables only the chosen providers and shows whether the controller has
 * that type ready. Buttons show the selected type or load a scene by build index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ControlScript : MonoBehaviour
{
    public Dropdown adsProvider;
    public Dropdown adType;

    private List<AdsProvider> providers;

    private AdsController adsController;

    public Text lblReady;

    // Use this for initialization
    void Start()
    {
        adsController = AdsController.Instance();
        Debug.Log("Time scale " + Time.timeScale);
        Time.timeScale = 1f;

        // Options follow the enum's order, so the dropdown index casts straight back to AdType.
        List<string> options = new List<string>(System.Enum.GetNames(typeof(AdsProvider.AdType)));
        adType.AddOptions(options);

        providers = adsController.providers;

        List<string> providerNames = new List<string>();
        for (int i = 0; i < providers.Count; i++)
        {
            providerNames.Add(providers[i].name);
        }
        // "All" comes last, so its index equals the provider count, and it is the default
        // selection.
        providerNames.Add("All");
        adsProvider.AddOptions(providerNames);
        adsProvider.value = providerNames.Count - 1;

        Check();
    }

    void Update()
    {
        Check();
    }

    public void AdsProviderSelected()
    {
        Debug.Log("AdsProvider selected " + adsProvider.itemText + " " + adsProvider.value);
        Check();
    }

    public void AdTypeSelected()
    {
        Debug.Log("AdType selected " + adType.itemText + " " + adType.value);
        Check();
    }

    void Check()
    {
        // Any index at or past the count means all providers. With two providers, value 2 enables
        // both, while value 1 enables only the second.
        if (adsProvider.value >= adsController.providers.Count)
        {
            for (int i = 0; i < adsController.providers.Count; i++)
            {
                adsController.providers[i].enabled = true;
            }
        }
        else
        {
            for (int i = 0; i < adsController.providers.Count; i++)
            {
                adsController.providers[i].enabled = false;
            }
            adsController.providers[adsProvider.value].enabled = true;
        }

        if (adsController.IsAdReady((AdsProvider.AdType)adType.value))
        {
            lblReady.text = "Ready";
        }
        else
        {
            lblReady.text = "Not ready";
        }

    }

    public void ShowAd()
    {
        // Syncs the enabled providers with the dropdowns before showing, so the controller chooses
        // only among them.
        Check();
        adsController.ShowAd((AdsProvider.AdType)adType.value);
    }

    public void LoadScene(int buildIndex)
    {
        SceneManager.LoadScene(buildIndex);
    }

}
