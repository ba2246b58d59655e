/*
 * Drives the gameplay HUD: the level-up button, a health bar shown only briefly, a doubled-income
 * timer, and three timed booster offers that appear, wait for a tap and hide in turn. Each frame,
 * Update ticks the income timer through MoneyBoost and the three booster state machines through
 * ActiveBoosters, all using Time.deltaTime. Button taps go through the Booster methods,
 * ActivateMoneyBoost and AddMoneyBoostSecond. For players flagged IsNoAds these apply the effect
 * at once; for everyone else they apply it only after an unskippable video's callback reports
 * success. All timers and flags are written to PlayerPrefs when the app loses focus and read back
 * in Start, which replays the matching panels and animations so the HUD resumes where it stopped.
 */
using System.Collections;
using Assets.Scripts.MenuGui.MainGuiMenu;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Each booster has three flags. isStartTime... means its cycle is running, ...BoostActive means
/// its effect is running, and isVisible... means its offer is on screen waiting for a tap.
/// ActiveBoosters checks them in that priority order.
/// </summary>
public class GamePlayUI : Singleton<GamePlayUI>
{
    [SerializeField] Button settingsButton;
    
    [Header("Кнопка повышения уровня")] [SerializeField]
    Button globalLevelUp;

    /// <summary>
    /// The pulse animation and glint image mark the level-up button while it is available;
    /// UpdateLevelUpButton switches both together with the button's interactable state.
    /// </summary>
    [SerializeField] Animator levelUpPulsarAnimator;
    [SerializeField] Image levelUpBlikImage;

    [Header("Health progress bar")] [SerializeField]
    GameObject backHealthProgressBar;

    [SerializeField] Image healthProgressBar;
    [SerializeField] Text healthText;
    public Text GetHealthText => healthText;

    [Header("Кнопка увеличения дохода в 2 раза")] [SerializeField]
    GameObject backMoneyX2;

    [SerializeField] Animator animatorMoneyX2Button;
    [SerializeField] Button moneyX2Button;

    [Header("Панель с увеличением времени дохода в 2 раза")] [SerializeField]
    GameObject backMoneyX2Add;

    [SerializeField] Animator animatorMoneyX2AddMin;
    [SerializeField] Button addMinutesButton;

    [Header("Панель с таймером дохода в 2 раза")] [SerializeField]
    GameObject backMoneyX2Timer;

    [SerializeField] Animator animatorMoneyX2Timer;
    [SerializeField] Text moneyX2TimerText;

    [Header("Активный бустер ускоренного созревания")] [SerializeField]
    GameObject backMaturationTimer;

    [SerializeField] Animator animatorBoosterMaturation;
    [SerializeField] Animator animatorBoosterIconMaturation;
    [SerializeField] Animator animatorMaturationTimer;
    /// <summary>
    /// This is the maturation offer button; the fill image below shows how much of the offer window
    /// is left before the offer hides.
    /// </summary>
    [SerializeField] Button boosterMaturationButton;
    [SerializeField] Image boosterMaturationProgressBar;
    [SerializeField] Text maturationTimerText;

    /// <summary>
    /// These are the maturation booster's three countdowns: seconds until the offer appears,
    /// seconds the offer stays on screen, and seconds of effect left. The poliv and motiga triples
    /// below work the same way, and each is refilled from the shared defaults when it runs out.
    /// </summary>
    [SerializeField] float currentTimeOfAppearanceMaturation;
    [SerializeField] float currentTimeToHideMaturation;
    [SerializeField] float currentTimeBoostMaturation;

    [Header("Активный бустер увеличенного дохода")] [SerializeField]
    GameObject backPolivTimer;

    [SerializeField] Animator animatorBoosterPoliv;
    [SerializeField] Animator animatorBoosterIconPoliv;
    [SerializeField] Animator animatorPolivTimer;
    [SerializeField] Button boosterPolivButton;
    [SerializeField] Image boosterPolivProgressBar;
    [SerializeField] Text polivTimerText;

    [SerializeField] float currentTimeOfAppearancePoliv;
    [SerializeField] float currentTimeToHidePoliv;
    [SerializeField] float currentTimeBoostPoliv;

    [Header("Активный бустер усиления мотыги")] [SerializeField]
    GameObject backMotigaTimer;

    [SerializeField] Animator animatorBoosterMotiga;
    [SerializeField] Animator animatorBoosterIconMotiga;
    [SerializeField] Animator animatorMotigaTimer;
    [SerializeField] Button boosterMotigaButton;
    [SerializeField] Image boosterMotigaProgressBar;
    [SerializeField] Text motigaTimerText;

    [SerializeField] float currentTimeOfAppearanceMotiga;
    [SerializeField] float currentTimeToHideMotiga;
    [SerializeField] float currentTimeBoostMotiga;

    [Header("Время появления и действия бустеров")] [SerializeField]
    float defaultTimeOfAppearance = 30f;

    [SerializeField] float defaultTimeToHide = 15f;
    [SerializeField] float defaultTimeBoost = 60f;

    /// <summary>
    /// This is the number of seconds of doubled income that must pass before the add-time panel is
    /// offered. The current value counts down in MoneyBoost and is refilled on each activation.
    /// </summary>
    [SerializeField] float defaultTimeSecondApperat = 20f; [SerializeField] protected float currentTimeSecondApperat = 20f;
    /// <summary>
    /// Seconds added per extension; 900 here, so fifteen minutes go on top of whatever time
    /// remains.
    /// </summary>
    [SerializeField] float addTimerSecond = 900f;
    /// <summary>
    /// This is the doubled-income length given on activation, 300 s here. currentTimerSecond holds
    /// the remaining time, which UpdateTimer draws as mm : ss.
    /// </summary>
    [SerializeField] float defaultTimerSecond = 300f; [SerializeField] float currentTimerSecond = 300f;
    public GameObject TutorialNewGameBoard;

    /// <summary>
    /// These flags are public so other code can read whether an effect is running. ActiveBoosters
    /// clears each one when its effect countdown reaches zero.
    /// </summary>
    public bool MaturationBoostActive { get; set; }
    public bool PolivBoostActive { get; set; }
    public bool MotigaBoostActive { get; set; }

    /// <summary>
    /// This flag is set once the player has extended the doubled income, so MoneyBoost stops
    /// offering the add-time panel for that run. It is cleared on every new activation and on
    /// expiry.
    /// </summary>
    bool isBoosterMoneyX2AddTime = false;
    [SerializeField] bool isStartTimeMaturationBooster = false;
    [SerializeField] bool isStartTimePolivBooster = false;
    [SerializeField] bool isStartTimeMotigaBooster = false;

    [SerializeField] bool isVisibleMaturationBooster = false;
    [SerializeField] bool isVisiblePolivBooster = false;
    [SerializeField] bool isVisibleMotigaBooster = false;


    void Start()
    {
        // Subscribing here refreshes the button whenever the level-up event fires; the direct call
        // below sets its state on start.
        ObserverPattern.instance.OnUpdateLevelUpButtonAction += UpdateLevelUpButton;

        if (globalLevelUp != null)
        {
            globalLevelUp.onClick.AddListener(OpenLevelUpScreen);
        }

        // Exp values are compared as big integers. The button is enabled once current exp reaches
        // the required amount, so equal values enable it.
        UpdateLevelUpButton(new Numerics.UnityBigInteger(PlayerData.Instance.CurrentGlobalLevelExp) >= new Numerics.UnityBigInteger(PlayerData.Instance.NeedGlobalLevelExp));

        // Every HUD button vibrates first and then runs its action.
        moneyX2Button.onClick.AddListener(() =>
        {
            PlayerData.Instance.Vibration();
            ActivateMoneyBoost();

        });

        addMinutesButton.onClick.AddListener(() =>
        {
            PlayerData.Instance.Vibration();
            AddMoneyBoostSecond();
        });

        boosterMaturationButton.onClick.AddListener(() =>
        {
            PlayerData.Instance.Vibration();
            BoosterMaturation();

        });

        boosterPolivButton.onClick.AddListener(() =>
        {
            PlayerData.Instance.Vibration();
            BoosterPoliv();
        });

        boosterMotigaButton.onClick.AddListener(() =>
        {
            PlayerData.Instance.Vibration();
            BoosterMotiga();
        });
        
        if (settingsButton != null)
        {
            settingsButton.onClick.AddListener(() =>
            {
                PlayerData.Instance.Vibration();
                GUIController.Instance.showScreen<ScreenSettings>(true);
            });
        }

        // The restore runs after the listeners are wired, so any offer it reopens is already
        // clickable. It replaces the inspector starting values only where saved keys exist.
        LoadPlayerPrefs();
    }

    /// <summary>
    /// Board scrolling is disabled while the level-up screen is open. The button is greyed out at
    /// once so it can't be opened twice, and the game is saved after any tutorial step is
    /// completed.
    /// </summary>
    void OpenLevelUpScreen()
    {
        PlayerData.Instance.Vibration();
        GameBoardGenerator.Instance.GetScrollRect.enabled = false;
        GUIController.Instance.showScreen<ScreenLevelUp>(true);
        UpdateLevelUpButton(false);
        if (PlayerData.Instance.IsTutorial)
        {
            ScreenTutorial.Instance.TutorialComplited();
        }
        GameBoardGenerator.Instance.SaveGame();
    }

    /// <summary>
    /// Losing focus is the point at which this class persists its booster and income timers.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            SavePlayerPrefs();
        }
    }

    /// <summary>
    /// This enables or disables the level-up button together with its glint and pulse. When the
    /// button becomes available during the tutorial, the button's position and transform are handed
    /// to the tutorial so it can point at it.
    /// </summary>
    void UpdateLevelUpButton(bool interactable)
    {
        globalLevelUp.interactable = interactable;

        if (interactable && PlayerData.Instance.IsTutorial)
        {
            ScreenTutorial.Instance.TutorialSteps(globalLevelUp.gameObject.transform.position, globalLevelUp.gameObject.transform, 8);
        }

        levelUpBlikImage.gameObject.SetActive(interactable);
        levelUpPulsarAnimator.SetBool("IsPulsar", interactable);
    }

    // Changing health progress bar percantage
    public void ChangeHealthProgressBar(float currentHealth)
    {
        // currentHealth is used directly as the fill fraction, so callers pass a value from 0 to
        // 1; for example, 0.25 fills a quarter of the bar.
        backHealthProgressBar.SetActive(true);
        healthProgressBar.fillAmount = currentHealth;
        // Any pending hide is stopped and a new one started, so the bar stays up until 0.5 s after
        // the last change rather than the first.
        if (changeHealthProgressCoroutine != null)
        {
            StopCoroutine(changeHealthProgressCoroutine);
            changeHealthProgressCoroutine = null;
        }

        changeHealthProgressCoroutine = StartCoroutine(cr_healthProgressBarDisable());
    }

    // Disable health progress bar after N counts sec
    IEnumerator cr_healthProgressBarDisable()
    {
        yield return new WaitForSeconds(0.5f);
        backHealthProgressBar.SetActive(false);
    }

    /// <summary>
    /// This holds the most recently started hide coroutine so that the next health change can stop
    /// it.
    /// </summary>
    private Coroutine changeHealthProgressCoroutine;

    public void OnPauseButtonPressed()
    {
        // The pause screen opens only when the input manager's canInput check with 0.25 allows it.
        if (InputManager.Instance.canInput(0.25f, true))
        {
            AudioManager.Instance.PlayButtonClickSound();

            StackManager.Instance.pauseSceen.SetActive(true);
        }
    }

    /// <summary>
    /// This is true while doubled income is counting down. Update ticks MoneyBoost only while it
    /// holds.
    /// </summary>
    private bool isMoneyBoostActive;

    /// <summary>
    /// MoneyBoost runs before ActiveBoosters on each frame, and both subtract the same
    /// Time.deltaTime. All timers therefore advance in scaled game time.
    /// </summary>
    void Update()
    {
        if (isMoneyBoostActive)
        {
            MoneyBoost();
        }
        ActiveBoosters();
    }

    /// <summary>
    /// The Save... marker keys record that a snapshot exists, and LoadPlayerPrefs checks them
    /// before reading. Bools are stored as 1/0 ints because PlayerPrefs has no bool type.
    /// </summary>
    void SavePlayerPrefs()
    {
        PlayerPrefs.SetInt("SaveBoosterMaturation", 1);
        PlayerPrefs.SetFloat("currentTimeBoostMaturation", currentTimeBoostMaturation);
        PlayerPrefs.SetFloat("currentTimeOfAppearanceMaturation", currentTimeOfAppearanceMaturation);
        PlayerPrefs.SetFloat("currentTimeToHideMaturation", currentTimeToHideMaturation);    
        PlayerPrefs.SetInt("isStartTimeMaturationBooster", isStartTimeMaturationBooster ? 1 : 0);
        PlayerPrefs.SetInt("MaturationBoostActive", MaturationBoostActive ? 1 : 0);
        PlayerPrefs.SetInt("isVisibleMaturationBooster", isVisibleMaturationBooster ? 1 : 0);
        
        PlayerPrefs.SetInt("SaveBoosterPoliv", 1);
        PlayerPrefs.SetFloat("currentTimeBoostPoliv", currentTimeBoostPoliv);
        PlayerPrefs.SetFloat("currentTimeOfAppearancePoliv", currentTimeOfAppearancePoliv);
        PlayerPrefs.SetFloat("currentTimeToHidePoliv", currentTimeToHidePoliv);
        PlayerPrefs.SetInt("isStartTimePolivBooster", isStartTimePolivBooster ? 1 : 0);
        PlayerPrefs.SetInt("PolivBoostActive", PolivBoostActive ? 1 : 0);
        PlayerPrefs.SetInt("isVisiblePolivBooster", isVisiblePolivBooster ? 1 : 0);

        PlayerPrefs.SetInt("SaveBoosterMotiga", 1);
        PlayerPrefs.SetFloat("currentTimeBoostMotiga", currentTimeBoostMotiga);
        PlayerPrefs.SetFloat("currentTimeOfAppearanceMotiga", currentTimeOfAppearanceMotiga);
        PlayerPrefs.SetFloat("currentTimeToHideMotiga", currentTimeToHideMotiga);
        PlayerPrefs.SetInt("isStartTimeMotigaBooster", isStartTimeMotigaBooster ? 1 : 0);
        PlayerPrefs.SetInt("MotigaBoostActive", MotigaBoostActive ? 1 : 0);
        PlayerPrefs.SetInt("isVisibleMotigaBooster", isVisibleMotigaBooster ? 1 : 0);

        PlayerPrefs.SetInt("SavePlayerPrefsMoneyBoost", 1);
        PlayerPrefs.SetFloat("currentTimerSecond", currentTimerSecond);
        PlayerPrefs.SetFloat("currentTimeSecondApperat", currentTimeSecondApperat);
        PlayerPrefs.SetInt("isBoosterMoneyX2AddTime", isBoosterMoneyX2AddTime ? 1 : 0);
        PlayerPrefs.SetInt("isMoneyBoostActive", isMoneyBoostActive ? 1 : 0);

        // This writes the preferences to storage immediately instead of waiting for the player to
        // quit.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// For each booster, the counters and flags are restored, then the visuals are replayed. An
    /// active effect shows its running timer; otherwise a visible offer shows again with its fill
    /// bar. An idle cycle shows nothing until ActiveBoosters reaches it. Timers resume from their
    /// saved values, so time spent away isn't counted.
    /// </summary>
    void LoadPlayerPrefs()
    {
        if (PlayerPrefs.HasKey("SaveBoosterMaturation"))
        {
            isStartTimeMaturationBooster = PlayerPrefs.GetInt("isStartTimeMaturationBooster") == 1;
            currentTimeBoostMaturation = PlayerPrefs.GetFloat("currentTimeBoostMaturation");
            currentTimeOfAppearanceMaturation = PlayerPrefs.GetFloat("currentTimeOfAppearanceMaturation");
            currentTimeToHideMaturation = PlayerPrefs.GetFloat("currentTimeToHideMaturation");
            isStartTimeMaturationBooster = PlayerPrefs.GetInt("isStartTimeMaturationBooster") == 1;
            MaturationBoostActive = PlayerPrefs.GetInt("MaturationBoostActive") == 1;
            isVisibleMaturationBooster = PlayerPrefs.GetInt("isVisibleMaturationBooster") == 1;

            if (isStartTimeMaturationBooster)
            {
                if (MaturationBoostActive)
                {
                    backMaturationTimer.SetActive(true);
                    animatorMaturationTimer.SetTrigger("Appear");
                    animatorBoosterMaturation.SetTrigger("Hide");
                }
                else if (isVisibleMaturationBooster)
                {
                    // The fill is the share of the offer window left; for example, 6 s of 15 s
                    // gives 0.4.
                    boosterMaturationProgressBar.fillAmount = currentTimeToHideMaturation / defaultTimeToHide;
                    animatorBoosterMaturation.SetTrigger("Show");
                    animatorBoosterIconMaturation.SetBool("IsPulsar", true);
                }
            }
        }
        else
        {
            // With no snapshot the maturation cycle is the one that starts, and it later hands the
            // turn to poliv and then to motiga.
            isStartTimeMaturationBooster = true;
        }

        if (PlayerPrefs.HasKey("SaveBoosterMaturation"))
        {
            isStartTimePolivBooster = PlayerPrefs.GetInt("isStartTimePolivBooster") == 1;
            currentTimeBoostPoliv = PlayerPrefs.GetFloat("currentTimeBoostPoliv");
            currentTimeOfAppearancePoliv = PlayerPrefs.GetFloat("currentTimeOfAppearancePoliv");
            currentTimeToHidePoliv = PlayerPrefs.GetFloat("currentTimeToHidePoliv");
            isStartTimePolivBooster = PlayerPrefs.GetInt("isStartTimePolivBooster") == 1;
            PolivBoostActive = PlayerPrefs.GetInt("PolivBoostActive") == 1;
            isVisiblePolivBooster = PlayerPrefs.GetInt("isVisiblePolivBooster") == 1;

            if (isStartTimePolivBooster)
            {
                if (PolivBoostActive)
                {
                    backPolivTimer.SetActive(true);
                    animatorPolivTimer.SetTrigger("Appear");
                    animatorBoosterPoliv.SetTrigger("Hide");
                }
                else if (isVisiblePolivBooster)
                {
                    boosterPolivProgressBar.fillAmount = currentTimeToHidePoliv / defaultTimeToHide;
                    animatorBoosterPoliv.SetTrigger("Show");
                    animatorBoosterIconPoliv.SetBool("IsPulsar", true);
                }
            }
        }
        else
        {
            // The poliv and motiga cycles stay idle until the cycle before them passes the turn
            // on.
            isStartTimePolivBooster = false;
        }

        if (PlayerPrefs.HasKey("SaveBoosterMotiga"))
        {
            isStartTimeMotigaBooster = PlayerPrefs.GetInt("isStartTimeMotigaBooster") == 1;
            currentTimeBoostMotiga = PlayerPrefs.GetFloat("currentTimeBoostMotiga");
            currentTimeOfAppearanceMotiga = PlayerPrefs.GetFloat("currentTimeOfAppearanceMotiga");
            currentTimeToHideMotiga = PlayerPrefs.GetFloat("currentTimeToHideMotiga");
            isStartTimeMotigaBooster = PlayerPrefs.GetInt("isStartTimeMotigaBooster") == 1;
            MotigaBoostActive = PlayerPrefs.GetInt("MotigaBoostActive") == 1;
            isVisibleMotigaBooster = PlayerPrefs.GetInt("isVisibleMotigaBooster") == 1;

            if (isStartTimeMotigaBooster)
            {
                if (MotigaBoostActive)
                {
                    backMotigaTimer.SetActive(true);
                    animatorMotigaTimer.SetTrigger("Appear");
                    animatorBoosterMotiga.SetTrigger("Hide");
                }
                else if (isVisibleMotigaBooster)
                {
                    boosterMotigaProgressBar.fillAmount = currentTimeToHideMotiga / defaultTimeToHide;
                    animatorBoosterMotiga.SetTrigger("Show");
                    animatorBoosterIconMotiga.SetBool("IsPulsar", true);
                }
            }
        }
        else
        {
            isStartTimeMotigaBooster = false;
        }

        // The income timer's text isn't redrawn here; MoneyBoost refreshes it on the first Update
        // after the restore.
        if (PlayerPrefs.HasKey("SavePlayerPrefsMoneyBoost"))
        {
            currentTimerSecond = PlayerPrefs.GetFloat("currentTimerSecond");
            currentTimeSecondApperat = PlayerPrefs.GetFloat("currentTimeSecondApperat");
            isBoosterMoneyX2AddTime = PlayerPrefs.GetInt("isBoosterMoneyX2AddTime") == 1;
            isMoneyBoostActive = PlayerPrefs.GetInt("isMoneyBoostActive") == 1;

            if (isMoneyBoostActive)
            {
                backMoneyX2Timer.SetActive(true);
                animatorMoneyX2Timer.SetTrigger("Appear");
                animatorMoneyX2Button.SetTrigger("Hide");
                
                // Subscribers get the same "doubled income on" signal that ActivateMoneyBoost
                // sends, and the null check covers the case of no subscribers.
                ObserverPattern.instance.OnBoosterMoneyX2ActiveAction?.Invoke(true);
            }
        }
    }

    /// <summary>
    /// Three chained state machines run here in the order maturation, poliv, motiga. In a running
    /// cycle, an active effect counts down and ends the cycle at zero. Otherwise, if no offer is
    /// shown, the appearance countdown runs and shows one at zero. Otherwise the hide countdown
    /// drains the fill bar and, at zero, hides the offer and starts the next cycle. A cycle started
    /// by an earlier block already ticks in this same call.
    /// </summary>
    void ActiveBoosters()
    {
        if (isStartTimeMaturationBooster)
        {
            if (MaturationBoostActive)
            {
                // Subtracting deltaTime can overshoot below zero. The else branch then fires on
                // the next frame and refills the effect time for the next use.
                if (currentTimeBoostMaturation > 0)
                {
                    currentTimeBoostMaturation -= Time.deltaTime;
                    maturationTimerText.text = Mathf.RoundToInt(currentTimeBoostMaturation).ToString();
                }
                else
                {
                    maturationTimerText.text = "0";
                    MaturationBoostActive = false;
                    boosterMaturationProgressBar.fillAmount = 0;
                    currentTimeBoostMaturation = defaultTimeBoost;
                    isVisibleMaturationBooster = false;
                    // Ending the effect stops this cycle without starting another one, because the
                    // next cycle was already started when the booster was taken.
                    isStartTimeMaturationBooster = false;

                    animatorMaturationTimer.SetTrigger("Hide");
                }
            }
            else if (!isVisibleMaturationBooster)
            {
                if (currentTimeOfAppearanceMaturation > 0)
                {
                    currentTimeOfAppearanceMaturation -= Time.deltaTime;
                }
                else
                {
                    isVisibleMaturationBooster = true;
                    boosterMaturationProgressBar.fillAmount = 1;
                    // The appearance countdown is refilled now, ready for the next time this cycle
                    // is started.
                    currentTimeOfAppearanceMaturation = defaultTimeOfAppearance;

                    boosterMaturationButton.gameObject.SetActive(true);
                    animatorBoosterMaturation.SetTrigger("Show");
                    animatorBoosterIconMaturation.SetBool("IsPulsar", true);
                }
            }
            else
            {
                if (currentTimeToHideMaturation > 0)
                {
                    currentTimeToHideMaturation -= Time.deltaTime;
                    // The fill drains linearly; for example, 3 s left of 15 gives 0.2.
                    boosterMaturationProgressBar.fillAmount = currentTimeToHideMaturation / defaultTimeToHide;
                }
                else
                {
                    // An offer left untaken hides, and the turn passes to the poliv cycle.
                    animatorBoosterMaturation.SetTrigger("Hide");
                    isStartTimeMaturationBooster = false;
                    isStartTimePolivBooster = true;
                    isVisibleMaturationBooster = false;
                    currentTimeToHideMaturation = defaultTimeToHide;
                }
            }
        }

        if (isStartTimePolivBooster)
        {
            if (PolivBoostActive)
            {
                if (currentTimeBoostPoliv > 0)
                {
                    currentTimeBoostPoliv -= Time.deltaTime;
                    polivTimerText.text = Mathf.RoundToInt(currentTimeBoostPoliv).ToString();
                }
                else
                {
                    polivTimerText.text = "0";
                    PolivBoostActive = false;
                    boosterPolivProgressBar.fillAmount = 0;
                    currentTimeBoostPoliv = defaultTimeBoost;
                    isVisiblePolivBooster = false;
                    isStartTimePolivBooster = false;

                    animatorPolivTimer.SetTrigger("Hide");
                }

            }
            else if (!isVisiblePolivBooster)
            {
                if (currentTimeOfAppearancePoliv > 0)
                {
                    currentTimeOfAppearancePoliv -= Time.deltaTime;
                }
                else
                {
                    isVisiblePolivBooster = true;
                    boosterPolivProgressBar.fillAmount = 1;
                    currentTimeOfAppearancePoliv = defaultTimeOfAppearance;

                    boosterPolivButton.gameObject.SetActive(true);

                    animatorBoosterPoliv.SetTrigger("Show");
                    animatorBoosterIconPoliv.SetBool("IsPulsar", true);
                }
            }
            else
            {
                if (currentTimeToHidePoliv > 0)
                {
                    currentTimeToHidePoliv -= Time.deltaTime;
                    boosterPolivProgressBar.fillAmount = currentTimeToHidePoliv / defaultTimeToHide;
                }
                else
                {
                    isStartTimePolivBooster = false;
                    animatorBoosterPoliv.SetTrigger("Hide");
                    isVisiblePolivBooster = false;
                    currentTimeToHidePoliv = defaultTimeToHide;

                    // Poliv passes the turn to motiga; motiga later passes it back to maturation,
                    // which closes the loop.
                    isStartTimeMotigaBooster = true;
                }
            }
        }

        if (isStartTimeMotigaBooster)
        {
            if (MotigaBoostActive)
            {
                if (currentTimeBoostMotiga > 0)
                {
                    currentTimeBoostMotiga -= Time.deltaTime;
                    motigaTimerText.text = Mathf.RoundToInt(currentTimeBoostMotiga).ToString();
                }
                else
                {
                    motigaTimerText.text = "0";
                    MotigaBoostActive = false;
                    boosterMotigaProgressBar.fillAmount = 0;
                    currentTimeBoostMotiga = defaultTimeBoost;
                    isVisibleMotigaBooster = false;
                    isStartTimeMotigaBooster = false;

                    animatorMotigaTimer.SetTrigger("Hide");
                }
            }
            else if (!isVisibleMotigaBooster)
            {
                if (currentTimeOfAppearanceMotiga > 0)
                {
                    currentTimeOfAppearanceMotiga -= Time.deltaTime;
                }
                else
                {
                    isVisibleMotigaBooster = true;
                    boosterMotigaProgressBar.fillAmount = 1;
                    currentTimeOfAppearanceMotiga = defaultTimeOfAppearance;

                    boosterMotigaButton.gameObject.SetActive(true);

                    animatorBoosterMotiga.SetTrigger("Show");
                    animatorBoosterIconMotiga.SetBool("IsPulsar", true);
                }
            }
            else
            {
                if (currentTimeToHideMotiga > 0)
                {
                    currentTimeToHideMotiga -= Time.deltaTime;
                    boosterMotigaProgressBar.fillAmount = currentTimeToHideMotiga / defaultTimeToHide;
                }
                else
                {
                    isStartTimeMotigaBooster = false;
                    animatorBoosterMotiga.SetTrigger("Hide");
                    isVisibleMotigaBooster = false;
                    currentTimeToHideMotiga = defaultTimeToHide;

                    // This closes the rotation back to maturation. The maturation block has
                    // already run this frame, so it resumes on the next Update.
                    isStartTimeMaturationBooster = true;
                }
            }
        }
    }

    /// <summary>
    /// Taking the offer swaps it for the running timer and starts the poliv cycle at once, so
    /// another offer can come while the effect runs. It also refills the hide countdown for the
    /// next offer. The effect time is not refilled here; that happened when the previous effect
    /// ended.
    /// </summary>
    void BoosterMaturation()
    {
        if (PlayerData.Instance.IsNoAds)
        {
            backMaturationTimer.SetActive(true);
            animatorMaturationTimer.SetTrigger("Appear");
            animatorBoosterMaturation.SetTrigger("Hide");

            maturationTimerText.text = Mathf.RoundToInt(currentTimeBoostMaturation).ToString();
            MaturationBoostActive = true;
            isStartTimePolivBooster = true;

            currentTimeToHideMaturation = defaultTimeToHide;
            isVisibleMaturationBooster = false;

            GameBoardGenerator.Instance.SaveGame();
        }
        else

        {
            // These are the same steps as the ad-free branch, but they run inside the ad callback,
            // so nothing changes until the ad reports back.
            AdsController.Instance().ShowAd(AdsProvider.AdType.unskipablevideo, b =>
            {
                if (!b) return;   // only a completed ad grants the reward
                backMaturationTimer.SetActive(true);
                animatorMaturationTimer.SetTrigger("Appear");
                animatorBoosterMaturation.SetTrigger("Hide");

                maturationTimerText.text = Mathf.RoundToInt(currentTimeBoostMaturation).ToString();
                MaturationBoostActive = true;
                isStartTimePolivBooster = true;

                currentTimeToHideMaturation = defaultTimeToHide;
                isVisibleMaturationBooster = false;

                GameBoardGenerator.Instance.SaveGame();


            });
        }
    }

    /// <summary>
    /// In the poliv version no timer text is written, so the label updates on the next
    /// ActiveBoosters tick. Taking it starts the motiga cycle.
    /// </summary>
    void BoosterPoliv()
    {
        if (PlayerData.Instance.IsNoAds)
        {

            backPolivTimer.SetActive(true);
            animatorPolivTimer.SetTrigger("Appear");
            animatorBoosterPoliv.SetTrigger("Hide");

            PolivBoostActive = true;
            isStartTimeMotigaBooster = true;

            currentTimeToHidePoliv = defaultTimeToHide;
            isVisiblePolivBooster = false;

            GameBoardGenerator.Instance.SaveGame();
        }
        else
        {
            AdsController.Instance().ShowAd(AdsProvider.AdType.unskipablevideo, b =>
            {
                if (!b) return;   // only a completed ad grants the reward
                backPolivTimer.SetActive(true);
                animatorPolivTimer.SetTrigger("Appear");
                animatorBoosterPoliv.SetTrigger("Hide");

                PolivBoostActive = true;
                isStartTimeMotigaBooster = true;

                currentTimeToHidePoliv = defaultTimeToHide;
                isVisiblePolivBooster = false;

                GameBoardGenerator.Instance.SaveGame();

            });
        }
    }

    /// <summary>
    /// In the motiga version, taking the offer restarts the maturation cycle, which closes the
    /// loop.
    /// </summary>
    void BoosterMotiga()
    {
        if (PlayerData.Instance.IsNoAds)
        {
            backMotigaTimer.SetActive(true);
            animatorMotigaTimer.SetTrigger("Appear");
            animatorBoosterMotiga.SetTrigger("Hide");

            MotigaBoostActive = true;
            isStartTimeMaturationBooster = true;

            currentTimeToHideMotiga = defaultTimeToHide;
            isVisibleMotigaBooster = false;

            GameBoardGenerator.Instance.SaveGame();
        }
        else
        {
            AdsController.Instance().ShowAd(AdsProvider.AdType.unskipablevideo, b =>
            {
                if (!b) return;   // only a completed ad grants the reward
                backMotigaTimer.SetActive(true);
                animatorMotigaTimer.SetTrigger("Appear");
                animatorBoosterMotiga.SetTrigger("Hide");

                MotigaBoostActive = true;
                isStartTimeMaturationBooster = true;

                currentTimeToHideMotiga = defaultTimeToHide;
                isVisibleMotigaBooster = false;

                GameBoardGenerator.Instance.SaveGame();

            });
        }
    }

    /// <summary>
    /// Doubled income starts at the default length and the timer is drawn at once. The activation
    /// button is swapped for the timer panel. The add-time offer is rearmed: its countdown is
    /// refilled and the extension flag is cleared.
    /// </summary>
    void ActivateMoneyBoost()
    {
        if (PlayerData.Instance.IsNoAds)
        {
            currentTimerSecond = defaultTimerSecond;
            UpdateTimer(currentTimerSecond, moneyX2TimerText);

            isMoneyBoostActive = true;

            backMoneyX2Timer.SetActive(true);
            animatorMoneyX2Timer.SetTrigger("Appear");
            animatorMoneyX2Button.SetTrigger("Hide");

            currentTimeSecondApperat = defaultTimeSecondApperat;

            isBoosterMoneyX2AddTime = false;

            // This tells subscribers that doubled income is on; MoneyBoost sends false when it
            // ends.
            ObserverPattern.instance.OnBoosterMoneyX2ActiveAction?.Invoke(true);
            
        }
        else
        { 
            AdsController.Instance().ShowAd(AdsProvider.AdType.unskipablevideo, b =>
            {
                if (!b) return;   // only a completed ad grants the reward
                currentTimerSecond = defaultTimerSecond;
                UpdateTimer(currentTimerSecond, moneyX2TimerText);

                isMoneyBoostActive = true;

                backMoneyX2Timer.SetActive(true);
                animatorMoneyX2Timer.SetTrigger("Appear");
                animatorMoneyX2Button.SetTrigger("Hide");

                currentTimeSecondApperat = defaultTimeSecondApperat;

                isBoosterMoneyX2AddTime = false;

                ObserverPattern.instance.OnBoosterMoneyX2ActiveAction?.Invoke(true);
                
                
            });
        }
        
    }

    /// <summary>
    /// Once the add-time countdown reaches zero and no extension has been taken, the panel is
    /// activated and its Appear trigger is set on each frame until the player extends or the time
    /// runs out. At zero remaining time, the end is announced, the timer and add-time panel hide,
    /// and the activation button returns.
    /// </summary>
    void MoneyBoost()
    {
        currentTimerSecond -= Time.deltaTime;

        if (currentTimerSecond > 0)
        {
            if (moneyX2TimerText != null)
            {
                UpdateTimer(currentTimerSecond, moneyX2TimerText);
            }
            if (currentTimeSecondApperat > 0)
            {
                currentTimeSecondApperat -= Time.deltaTime;
            }
            else
            {
                if (!isBoosterMoneyX2AddTime)
                {
                    backMoneyX2Add.SetActive(true);
                    animatorMoneyX2AddMin.SetTrigger("Appear");
                }
            }
        }
        else
        {
            ObserverPattern.instance.OnBoosterMoneyX2ActiveAction?.Invoke(false);
            
            isMoneyBoostActive = false;

            animatorMoneyX2Timer.SetTrigger("Hide");

            animatorMoneyX2AddMin.SetTrigger("Hide");

            backMoneyX2.SetActive(true);
            animatorMoneyX2Button.SetTrigger("Appear");

            isBoosterMoneyX2AddTime = false;

            // The remaining time is clamped so that an overshoot below zero isn't saved or carried
            // into a later activation.
            currentTimerSecond = 0;
        }
    }

    /// <summary>
    /// This adds addTimerSecond to the remaining time; for example, 120 s left becomes 1020 s,
    /// shown as 17 : 00. The panel then hides, and the extension is marked as taken so MoneyBoost
    /// won't offer it again during this run.
    /// </summary>
    void AddMoneyBoostSecond()
    {
        if (PlayerData.Instance.IsNoAds)
        {
            currentTimerSecond += addTimerSecond;

            animatorMoneyX2AddMin.SetTrigger("Hide");
            isBoosterMoneyX2AddTime = true;
        }
        else
        {
            AdsController.Instance().ShowAd(AdsProvider.AdType.unskipablevideo, b =>
            {
                if (!b) return;   // only a completed ad grants the reward
                currentTimerSecond += addTimerSecond;

                animatorMoneyX2AddMin.SetTrigger("Hide");
                isBoosterMoneyX2AddTime = true;

            });
        }
    }
    /// <summary>
    /// Seconds are formatted as mm : ss. Because seconds are rounded, 119.6 s gives minute 1 and 60
    /// seconds, and the carry below turns that into 02 : 00.
    /// </summary>
    private void UpdateTimer(float totalSeconds, Text timerText)
    {
        int minutes = Mathf.FloorToInt(totalSeconds / 60);
        int seconds = Mathf.RoundToInt(totalSeconds % 60);

        if (seconds == 60)
        {
            seconds = 0;
            minutes++;
            Mathf.Abs(minutes);
        }

        // The {0:00} format pads to two digits. Minutes are not wrapped into hours, so 3600 s
        // shows as 60 : 00.
        timerText.text = string.Format("{0:00} : {1:00}", minutes, seconds);
    }
}
