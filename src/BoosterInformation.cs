/*
 * Drives one booster's UI card. Init copies a ShapeInfo's booster data into the texts, lock panel
 * and button, and Start then wires the button and overlays the countdown saved in PlayerPrefs.
 * While the booster is active, Update counts the timer down each frame; at zero it switches the
 * booster off, resets the timer to its default and raises OnChangeBoosterActivateAction. Pressing
 * the button activates the booster, at once for no-ads players or after a completed ad, and then
 * saves the game. The local flags and the shared BoosterBlockInfo are kept in step, and
 * UpdateInformation re-reads the shared data whenever the observer asks.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoosterInformation : MonoBehaviour
{
    [SerializeField] private Text boosterNameText;
    [SerializeField] private Text boosterDescriptionText;
    [SerializeField] private Text boosterTimerText;
    [SerializeField] private Text boosterCountText;

    [SerializeField] private Button boosterActiveButton;
    [SerializeField] private GameObject lockPanel;
    [SerializeField] private GameObject backProgress;
    public Transform SpawnBooster;

    public ShapeInfo shapeInfo;
    private bool isBoosterActive;
    private bool isBoosterPosted;
    /// <summary>
    /// Seconds left while the booster is active; while it is inactive, the time shown on the card.
    /// </summary>
    private float currentTimer;

    public Transform GetBoosterActiveButton { get { return boosterActiveButton.gameObject.transform; } }

    /// <summary>
    /// Must run before Start, because LoadPrefs in Start reads shapeInfo to build its PlayerPrefs
    /// keys.
    /// </summary>
    public void Init(ShapeInfo shapeInfo)
    {
        this.shapeInfo = shapeInfo;
        SetBoosterSettings();

    }

    void Start()
    {
        if (boosterActiveButton != null)
        {
            // Each press vibrates and then runs the activation flow; the button is
            // non-interactable while the booster runs, so presses only arrive while it is
            // inactive.
            boosterActiveButton.onClick.AddListener(() =>
            {
                PlayerData.Instance.Vibration();
                BoosterActived();
            });
        }

        // Lets other code push changes in BoosterBlockInfo to this card through UpdateInformation.
        ObserverPattern.instance.OnUpdateBoosterInformationAction += UpdateInformation;
        // Runs after SetBoosterSettings, so the saved timer and flag replace the ones copied from
        // BoosterBlockInfo.
        LoadPrefs();
    }

    /// <summary>
    /// Keys end with the booster type name, so each booster type keeps its own timer and flag pair.
    /// </summary>
    void SavePrefs()
    {
        var type = shapeInfo.BoosterBlockInfo.BoosterType.ToString();
        PlayerPrefs.SetFloat($"CurrentTime{type}", currentTimer);
        PlayerPrefs.SetInt($"IsBoosterActive{type}", isBoosterActive ? 1 : 0);
        PlayerPrefs.Save();
    }

    private void OnApplicationFocus(bool isFocus)
    {
        // Saving on focus loss stores the remaining time, so LoadPrefs can subtract the elapsed
        // seconds on the next start.
        if (!isFocus)
        {
            SavePrefs();
        }
    }

    /// <summary>
    /// Restores the saved countdown, minus the seconds that GamePlay reports as elapsed if the
    /// booster is active. For example, 300 saved minus 120 elapsed resumes at 180; 300 minus 400
    /// resets to the default timer and switches the booster off. An inactive booster keeps its
    /// saved time.
    /// </summary>
    void LoadPrefs()
    {
        var type = shapeInfo.BoosterBlockInfo.BoosterType.ToString();
        // A missing flag key is written as inactive, so later loads find it.
        if (PlayerPrefs.HasKey($"IsBoosterActive{type}"))
        {
            isBoosterActive = PlayerPrefs.GetInt($"IsBoosterActive{type}") == 1 ? true : false;
        }
        else
        {
            isBoosterActive = false;
            PlayerPrefs.SetInt($"IsBoosterActive{type}", isBoosterActive ? 1 : 0);
        }

        if (PlayerPrefs.HasKey($"CurrentTime{type}"))
        {
            var tempSeconds = PlayerPrefs.GetFloat($"CurrentTime{type}");
            if (tempSeconds > 0)
            {
                if (isBoosterActive) tempSeconds -= GamePlay.Instance.GetSeconds;
                if (tempSeconds > 0)
                {
                    currentTimer = tempSeconds;
                }
                else
                {
                    currentTimer = shapeInfo.BoosterBlockInfo.DefaultBoosterTimer;
                    isBoosterActive = false;
                    shapeInfo.BoosterBlockInfo.IsBoosterActive = false;
                    ObserverPattern.instance.OnChangeBoosterActivateAction?
                        .Invoke(shapeInfo.BoosterBlockInfo.BoosterType,
                        shapeInfo.BoosterBlockInfo.IsBoosterActive,
                        true);
                }
            }
            else
            {
                // A stored time of zero or less resets the booster just like an expiry, even when
                // it was saved as inactive.
                isBoosterActive = false;
                currentTimer = shapeInfo.BoosterBlockInfo.DefaultBoosterTimer;
                shapeInfo.BoosterBlockInfo.IsBoosterActive = false;
                ObserverPattern.instance.OnChangeBoosterActivateAction?
                    .Invoke(shapeInfo.BoosterBlockInfo.BoosterType,
                    shapeInfo.BoosterBlockInfo.IsBoosterActive,
                    true);
            }
        }
        else
        {
            // On first run the default timer is stored, so the key exists on the next load.
            currentTimer = shapeInfo.BoosterBlockInfo.DefaultBoosterTimer;
            PlayerPrefs.SetFloat($"CurrentTime{type}", currentTimer);
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Texts go through I2 localization. The lock panel covers an inactive booster, the progress
    /// backdrop shows behind an active one, and the button is disabled while active so it cannot be
    /// pressed twice.
    /// </summary>
    private void SetBoosterSettings()
    {
        boosterNameText.text = I2.Loc.LocalizationManager.GetTranslation(shapeInfo.BoosterBlockInfo.BoosterName);
        boosterDescriptionText.text = I2.Loc.LocalizationManager.GetTranslation(shapeInfo.BoosterBlockInfo.BoosterDescription);
        currentTimer = shapeInfo.BoosterBlockInfo.CurrentBoosterTimer;
        UpdateTimer(shapeInfo.BoosterBlockInfo.CurrentBoosterTimer, boosterTimerText);
        isBoosterActive = shapeInfo.BoosterBlockInfo.IsBoosterActive;
        isBoosterPosted = shapeInfo.BoosterBlockInfo.IsPosted;
        lockPanel.SetActive(!isBoosterActive);
        backProgress.SetActive(isBoosterActive);
        boosterActiveButton.interactable = !isBoosterActive;
    }

    void Update()
    {
        if (isBoosterActive)
        {
            // Uses scaled frame time, so a time scale of 0 also stops the countdown.
            currentTimer -= Time.deltaTime;
            if (currentTimer > 0)
            {
                UpdateTimer(currentTimer, boosterTimerText);
            }
            else
            {
                // The shared flag is cleared before the event and UpdateInformation, because both
                // read it back; the card then unlocks and shows the reset default time.
                isBoosterActive = false;
                shapeInfo.BoosterBlockInfo.IsBoosterActive = false;
                currentTimer = shapeInfo.BoosterBlockInfo.DefaultBoosterTimer;
                ObserverPattern.instance.OnChangeBoosterActivateAction?.Invoke(shapeInfo.BoosterBlockInfo.BoosterType, shapeInfo.BoosterBlockInfo.IsBoosterActive, true);
                UpdateInformation();
            }
        }
    }

    /// <summary>
    /// The count text shows the uses left, e.g. a max of 3 with 1 used gives "2/3". The timer text
    /// is redrawn only while inactive, because Update refreshes it every frame while active.
    /// </summary>
    void UpdateInformation()
    {
        isBoosterActive = shapeInfo.BoosterBlockInfo.IsBoosterActive;
        isBoosterPosted = shapeInfo.BoosterBlockInfo.IsPosted;
        boosterActiveButton.interactable = !isBoosterActive;
        lockPanel.SetActive(!isBoosterActive);
        backProgress.SetActive(isBoosterActive);
        boosterCountText.text = (shapeInfo.BoosterBlockInfo.MaxBoosterCount - shapeInfo.BoosterBlockInfo.CurrentBoosterCount) + "/" + shapeInfo.BoosterBlockInfo.MaxBoosterCount;
        if (!isBoosterActive)
        {
            UpdateTimer(currentTimer, boosterTimerText);
        }
    }

    /// <summary>
    /// Both branches do the same activation: reset to the default time, set the shared flag,
    /// redraw, raise OnChangeBoosterActivateAction with false as the third argument (the expiry
    /// paths pass true) and save the game. An already active booster is left unchanged.
    /// </summary>
    void BoosterActived()
    {
        if (PlayerData.Instance.IsNoAds)
        {
            if (!shapeInfo.BoosterBlockInfo.IsBoosterActive)
            {
                currentTimer = shapeInfo.BoosterBlockInfo.DefaultBoosterTimer;
                shapeInfo.BoosterBlockInfo.IsBoosterActive = true;
                UpdateTimer(currentTimer, boosterTimerText);
                isBoosterActive = shapeInfo.BoosterBlockInfo.IsBoosterActive;
                isBoosterPosted = shapeInfo.BoosterBlockInfo.IsPosted;
                boosterActiveButton.interactable = !isBoosterActive;
                lockPanel.SetActive(!isBoosterActive);
                backProgress.SetActive(isBoosterActive);
                ObserverPattern.instance.OnChangeBoosterActivateAction?.Invoke(shapeInfo.BoosterBlockInfo.BoosterType, shapeInfo.BoosterBlockInfo.IsBoosterActive, false);
                GameBoardGenerator.Instance.SaveGame();
            }
        }
        else
        {
            // Without the no-ads purchase, nothing changes until the ad callback reports back.
            AdsController.Instance().ShowAd(AdsProvider.AdType.unskipablevideo, (bool b)=> 
            {
                // Only a completed ad (true) grants the booster.
                if (b && !shapeInfo.BoosterBlockInfo.IsBoosterActive)
                {
                    currentTimer = shapeInfo.BoosterBlockInfo.DefaultBoosterTimer;
                    shapeInfo.BoosterBlockInfo.IsBoosterActive = true;
                    UpdateTimer(currentTimer, boosterTimerText);
                    isBoosterActive = shapeInfo.BoosterBlockInfo.IsBoosterActive;
                    isBoosterPosted = shapeInfo.BoosterBlockInfo.IsPosted;
                    boosterActiveButton.interactable = !isBoosterActive;
                    lockPanel.SetActive(!isBoosterActive);
                    backProgress.SetActive(isBoosterActive);
                    ObserverPattern.instance.OnChangeBoosterActivateAction?.Invoke(shapeInfo.BoosterBlockInfo.BoosterType, shapeInfo.BoosterBlockInfo.IsBoosterActive, false);
                    GameBoardGenerator.Instance.SaveGame();
                }
            });           
        }
    }

    /// <summary>
    /// Formats seconds as "mm : ss" with floored minutes and rounded seconds, e.g. 125.6 gives 2
    /// and 6, shown as "02 : 06". Rounding can yield 60: 119.7 gives 1 and 60, and the carry turns
    /// it into "02 : 00".
    /// </summary>
    void UpdateTimer(float totalSeconds, Text timerText)
    {
        int minutes = Mathf.FloorToInt(totalSeconds / 60);
        int seconds = Mathf.RoundToInt(totalSeconds % 60);

        if (seconds == 60)
        {
            seconds = 0;
            minutes++;
        }
        timerText.text = string.Format("{0:00} : {1:00}", minutes, seconds);
    }
}
