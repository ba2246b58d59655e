/*
 * Drives a level progress bar and its label from PlayerData's experience strings, first in Start
 * and then through two ObserverPattern events: one updates only the current value, the other also
 * sets the maximum and relabels the level.
 */
using I2.Loc;
using Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class ProgressLevel : MonoBehaviour
{
    [SerializeField] private Image progressBar;
    [SerializeField] private Text progressValueText;
    [SerializeField] private string keyLevelLocalize;
    private UnityBigInteger currentProgressValue;
    private UnityBigInteger maxProgressValue;

    void Start()
    {
        // The maximum is set here, before subscribing, so the one-argument handler has a maximum
        // to divide by.
        ChangeProgress(PlayerData.Instance.CurrentGlobalLevelExp, PlayerData.Instance.NeedGlobalLevelExp);
        ObserverPattern.instance.OnChangeProgressAction += ChangeProgress;
        ObserverPattern.instance.OnGlobalChangeProgressAction += ChangeProgress;
    }

    private void ChangeProgress(string currentValue)
    {
        currentProgressValue = new UnityBigInteger(currentValue);
        UpdateProgress();
    }

    private void ChangeProgress(string currentValue, string maxValue)
    {
        currentProgressValue = new UnityBigInteger(currentValue);
        maxProgressValue = new UnityBigInteger(maxValue);
        progressValueText.text = LocalizationManager.GetTranslation(keyLevelLocalize) + " "  +PlayerData.Instance.Level.ToString();
        UpdateProgress();
    }

    private void UpdateProgress()
    {
        // Scales to a percentage, then truncates; e.g. 2500 of 5000 gives 250000 / 5000 = 50, a
        // fill of 0.5. currentProgressValue stays scaled until the next ChangeProgress call resets
        // it.
        currentProgressValue *= 100;
        int progressValue = (int)(currentProgressValue.Value / maxProgressValue.Value);
        progressBar.fillAmount = (float)progressValue / 100;
    }
}
