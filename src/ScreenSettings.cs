/*
 * Handles the settings panel: closing it, opening the policy URL set in the inspector, switching
 * the I2 Localization language, and toggling vibration. The vibration flag lives in PlayerData and
 * is mirrored to PlayerPrefs under "IsVibrationActive" as 1 or 0. The button icon is refreshed on
 * every enable and after every toggle.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ScreenSettings : ScreenGUI
{
    [SerializeField] private Button closeButton;
    [SerializeField] private Button vibrationButton;
    [SerializeField] private Button policyButton;

    [SerializeField] private Sprite vibrationActiveSprite;
    [SerializeField] private Sprite vibrationDisableSprite;
    [SerializeField] private string policyUrl;

    // Методы -----------------------------------------------
    private void Start()
    {
        closeButton.onClick.AddListener(delegate {
            PlayerData.Instance.Vibration();
            Hide();
        });
        policyButton.onClick.AddListener(delegate {
            PlayerData.Instance.Vibration();
            Application.OpenURL(policyUrl);
        });

        vibrationButton.onClick.AddListener(ChangeVibration);
    }
    /// <summary>
    /// Sets the I2 language, re-localizes every component, then raises OnUpdateLocalizeAction so
    /// listeners rebuild any text the localizer does not cover. Russian() follows the same order.
    /// </summary>
    public void English()
    {
        I2.Loc.LocalizationManager.CurrentLanguage = "English";
        I2.Loc.LocalizationManager.LocalizeAll(true);
        ObserverPattern.instance.OnUpdateLocalizeAction?.Invoke();
    }

    public void Russian()
    {
        I2.Loc.LocalizationManager.CurrentLanguage = "Russian";
        I2.Loc.LocalizationManager.LocalizeAll(true);
        ObserverPattern.instance.OnUpdateLocalizeAction?.Invoke();
    }

    private void OnEnable()
    {
        UpdateInformation();
    }

    /// <summary>
    /// Chooses the icon from the current flag: vibrationDisableSprite while vibration is on,
    /// vibrationActiveSprite while it is off.
    /// </summary>
    private void UpdateInformation()
    {
        vibrationButton.GetComponent<Image>().sprite = PlayerData.Instance.IsVibrationActive ? vibrationDisableSprite : vibrationActiveSprite;
    }

    /// <summary>
    /// Flips and persists the flag before calling Vibration, so that call and the icon refresh both
    /// see the new setting.
    /// </summary>
    private void ChangeVibration() // метод для кнопки, переключение режима вибрации
    {
        PlayerData.Instance.IsVibrationActive = !PlayerData.Instance.IsVibrationActive;
        PlayerPrefs.SetInt("IsVibrationActive", PlayerData.Instance.IsVibrationActive ? 1 : 0);
        PlayerData.Instance.Vibration();
        UpdateInformation();
    }
}
