/*
 * Fills and drives one sapling card. CreateShape copies a ShapeInfo's block data into the texts,
 * sprite, progress bar and upgrade price, then picks the locked or unlocked face from the player
 * level. Start subscribes four handlers to ObserverPattern.instance so the game can refresh
 * income, counts, button state, lock face and localization from outside. All of these handlers
 * except UpdateLocalize read shapeInfo, so CreateShape must run before those events fire. A click
 * on the upgrade button runs ShapeLevelUp, which changes the block's experience, level, income,
 * cost and sapling cap, charges the player and saves the game.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ShapeInfoPrefab : MonoBehaviour
{
    /// <summary>
    /// Read from the first card by the tutorial step in ShapeLevelUp.
    /// </summary>
    public Transform ShapeSpawn; //точка появления фигуры для реюза

    [Header("Unlocked Shape")]
    [SerializeField]
    private GameObject unlockedShape;

    [Header("Locked Shape")]
    [SerializeField]
    private GameObject lockedShape;
    [SerializeField]
    private Text unlockedText;

    [Header("Название саженца")]
    public Text SaplingNameText;
    [SerializeField]
    private string lvlLocalization = "lvlText";
    [SerializeField]
    private string unlockedOneLocalization = "unlockedOne";
    [SerializeField]
    private string unlockedTwoLocalization = "unlockedTwo";


    [Header("Доход саженца в секунду")]
    public Text SaplingIncomPerSecondText;

    [Header("Количество саженцев, которое можно посадить")]
    public Text SaplingCountText;

    [Header("Картинка саженца")]
    public Image SaplingImage;

    [Header("Прогресс прокачки саженца")]
    public Image ProgressImage;
    public Text ProgressValueText;

    [Header("Кнопка повышения уровня")]
    public Button LevelUpButton;
    [SerializeField]
    private Text costUpgradeText;
    /// <summary>
    /// Upgrade counts needed for each sapling-cap step, read through UpdateCountsToNextLevel. The
    /// card with ShapeID 0 gets 10, 40 and 50 in CreateShape, whatever the inspector holds.
    /// </summary>
    public List<int> UnlockLevel = new List<int>();

    //кол-во доступных блоков
    public int PermittedToUse;

    [Header("Анимация открытия дубликата карточки")]
    [SerializeField]
    private GameObject addFigureAnimation;

    //картинка блока для реюза
    [SerializeField]
    private Image figureImage;

    private ShapeInfo shapeInfo;

    public int UpdateCounts;
    public int Level;

    /// <summary>
    /// These hold term names. Assigning a plain string to an I2 LocalizedString stores it as the
    /// term, and reading it as a string returns the current translation.
    /// </summary>
    private LocalizedString lvlString;
    private LocalizedString shapeNameString;

    //for level up
    private Numerics.UnityBigInteger costLevelUp = new Numerics.UnityBigInteger();

    private void Start()
    {
        if (LevelUpButton != null)
        {
            LevelUpButton.onClick.AddListener(ShapeLevelUp);
        }
        ObserverPattern.instance.ShapeInfoUpdateInformationAction += UpdateInformation;
        ObserverPattern.instance.OnCheckLevelUpButtonEnableAction += CheckLevelUpButtonEnable;
        ObserverPattern.instance.OnCheckUnlockShapeInfoAction += UnlockedShape;

        ObserverPattern.instance.OnUpdateLocalizeAction += UpdateLocalize;
    }

    private void LockedShape()
    {
        unlockedShape.SetActive(false);
        lockedShape.SetActive(true);

        // Shows the required player level between the two translated phrases.
        unlockedText.text = $"{LocalizationManager.GetTranslation(unlockedOneLocalization)} {shapeInfo.ShapeBlockInfo.UnlockedLevel} {LocalizationManager.GetTranslation(unlockedTwoLocalization)}";
    }
    
    private void UnlockedShape()
    {
        // Developer mode shows every card unlocked. Otherwise the card switches to unlocked once
        // the player level reaches UnlockedLevel, and nothing here switches it back to locked.
        if (PlayerData.Instance.IsDeveloperMode)
        {
            unlockedShape.SetActive(true);
            lockedShape.SetActive(false);
            return;
        }

        if (PlayerData.Instance.Level >= shapeInfo.ShapeBlockInfo.UnlockedLevel)
        {
            unlockedShape.SetActive(true);
            lockedShape.SetActive(false);
        }
    }

    //заполняем информацию о фигуре
    public void CreateShape(ShapeInfo shapeInfo)
    {
        this.shapeInfo = shapeInfo;

        // Only the card with ShapeID 0 replaces its unlock table. It gets thresholds 10, 40 and 50
        // for caps 1, 2, and 3 or more.
        if(shapeInfo.ShapeID == 0)
        {
            UnlockLevel.Clear();

            UnlockLevel.Add(10);
            UnlockLevel.Add(40);
            UnlockLevel.Add(50);
        }

        // Order matters: UpdateLocalize sets shapeNameString and lvlString before SetShapeSettings
        // writes them into the texts.
        UpdateLocalize();

        SetShapeSettings();

        if (PlayerData.Instance.IsDeveloperMode)
        {
            UnlockedShape();
        }
        else
        {
            // Below UnlockedLevel the locked face and the required level are shown; at or above
            // it, the unlocked face is shown.
            if (PlayerData.Instance.Level < shapeInfo.ShapeBlockInfo.UnlockedLevel)
            {
                LockedShape();
            }
            else
            {
                UnlockedShape();
            }
        }

        
    }

    //выставляем настройки блока
    private void SetShapeSettings()
    {
        // Without block data the card keeps its prefab texts, and the button state is not
        // refreshed.
        if (shapeInfo.ShapeBlockInfo == null)
        {
            Debug.LogError("Shape block info not found");
            return;
        }

        SaplingNameText.text = shapeNameString;

        Numerics.UnityBigInteger incomeBigInt = new Numerics.UnityBigInteger(shapeInfo.ShapeBlockInfo.CurrentIncomePerSecond);
        SaplingIncomPerSecondText.text = "+" + incomeBigInt.Short;

        // Free plantings are the cap minus the planted count; for example, cap 3 with 1 planted
        // shows "2/3".
        PermittedToUse = shapeInfo.ShapeBlockInfo.MaxSaplingCount - shapeInfo.ShapeBlockInfo.CurrentSaplingCount;
        SaplingCountText.text = PermittedToUse.ToString() + "/" + shapeInfo.ShapeBlockInfo.MaxSaplingCount;

        if (shapeInfo.ShapeBlockInfo.SaplingSprite != null)
        {
            SaplingImage.sprite = shapeInfo.ShapeBlockInfo.SaplingSprite;
            // figureImage mirrors the card sprite so the reused block image matches the sapling.
            figureImage.sprite = SaplingImage.sprite;
        }

        ProgressUpdate();

        // The cached price drives CheckLevelUpButtonEnable and the charge in ShapeLevelUp.
        costLevelUp = new Numerics.UnityBigInteger(shapeInfo.ShapeBlockInfo.CurrentCostLevelUp);

        shapeInfo.CurrentIndexForms = 0;

        CheckLevelUpButtonEnable();
    }

    public int UpdateCountsToNextLevel
    {
        get
        {
            // Picks the threshold for the current cap, limited to the table's last entry. With
            // {10, 40, 50}, MaxSaplingCount 1 gives 10, 2 gives 40, and 3 or more give 50. The
            // table needs at least one entry and MaxSaplingCount must be at least 1, or the index
            // falls outside the list.
            return UnlockLevel[Math.Min(shapeInfo.ShapeBlockInfo.MaxSaplingCount - 1, UnlockLevel.Count - 1)];
        }
    }

    private void UpdateLocalize()
    {
        lvlString = lvlLocalization;

        // shapeInfo is null until CreateShape runs, so a localization event before that only
        // refreshes lvlString.
        if (shapeInfo != null)
        {
            shapeNameString = shapeInfo.ShapeBlockInfo.SaplingName;
        }
    }

    //обновляем ProgressBar и текстовое значение
    private void ProgressUpdate()
    {
        var exp = shapeInfo.ShapeBlockInfo.CurrentExp;
        ProgressValueText.text = $"{shapeInfo.ShapeBlockInfo.CurrentLevelUp} {lvlString}";
        // After a cap increase CurrentExp is -1, so for caps above 1 the +1 makes the bar start at
        // 0. For example, cap 2 with exp -1 and target 40 gives 0/40, and exp 19 gives 20/40 =
        // 0.5. A cap of 1 uses exp directly: exp 3 of 10 gives 0.3.
        ProgressImage.fillAmount = (exp + ((shapeInfo.ShapeBlockInfo.MaxSaplingCount == 1) ? 0 : 1)) / (float)UpdateCountsToNextLevel; 
    }

    private void UpdateInformation()
    {
        Numerics.UnityBigInteger income = new Numerics.UnityBigInteger(shapeInfo.ShapeBlockInfo.CurrentIncomePerSecond);

        // Only the label falls back to DefaultIncomePerSecond when the stored income is zero or
        // less; the stored value is left as is.
        if (income <= 0)
        {
            income = new Numerics.UnityBigInteger(shapeInfo.ShapeBlockInfo.DefaultIncomePerSecond);
        }

        SaplingIncomPerSecondText.text = "+" + income.Short;

        PermittedToUse = shapeInfo.ShapeBlockInfo.MaxSaplingCount - shapeInfo.ShapeBlockInfo.CurrentSaplingCount;
        if (SaplingCountText != null)
        {
            SaplingCountText.text = (PermittedToUse.ToString() + "/" + shapeInfo.ShapeBlockInfo.MaxSaplingCount);
        }


        ProgressUpdate();
    }

    //проверяем можно ли сейчас нажимать на кнопку
    private void CheckLevelUpButtonEnable()
    {
        // The button is enabled when money is at least the cached price, and the price label is
        // refreshed on every check.
        LevelUpButton.interactable = PlayerData.Instance.GetMoney().Value >= costLevelUp.Value;
        costUpgradeText.text = costLevelUp.Short;
    }

    private void ShapeLevelUp()
    {
        PlayerData.Instance.Vibration();
        // The charge is taken from the price before CostLevelUp raises it, so the player pays what
        // the button showed.
        var negativeCost = costLevelUp * -1;
        shapeInfo.ShapeBlockInfo.CurrentExp++;
        shapeInfo.ShapeBlockInfo.CurrentLevelUp++;

        // The check uses the incremented exp. With cap 1 and target 10, the press that takes exp
        // to 9 triggers it: exp resets to -1, the cap rises to 2 and DefaultIncomePerSecond
        // doubles. From -1, the next step then needs 40 presses to reach exp 39.
        if (shapeInfo.ShapeBlockInfo.CurrentExp + 1 >= UpdateCountsToNextLevel)
        {
            shapeInfo.ShapeBlockInfo.CurrentExp = -1; //Обнуление

            //добавляем к максимальному кол-ву блоков
            shapeInfo.ShapeBlockInfo.MaxSaplingCount++;
            addFigureAnimation.SetActive(true);

            //увеличиваем доход в 2 раза при каждом повышении
            var incomePerSecondBigInt = new Numerics.UnityBigInteger(shapeInfo.ShapeBlockInfo.DefaultIncomePerSecond) * 2;
            shapeInfo.ShapeBlockInfo.DefaultIncomePerSecond = incomePerSecondBigInt.ToString;
            // In tutorial step 4, a cap increase stops the tap hint, turns on shape rotation and
            // stores that flag in PlayerPrefs so it survives restarts. It then points the tutorial
            // at the first card's ShapeSpawn.
            if (PlayerData.Instance.IsTutorial)
            {
                if (GamePlay.Instance.TutorialStep == 4)
                {
                    ScreenTutorial.Instance.StopTap();
                    PlayerData.Instance.IsAllowShapeRotate = true;
                    PlayerPrefs.SetInt("IsAllowShapeRotate", 1);
                    PlayerPrefs.Save();
                    Vector3 pos = BlockShapeSpawner.Instance.ShapeInfoPrefabList[0].ShapeSpawn.position;
                    ScreenTutorial.Instance.TutorialSteps(pos, BlockShapeSpawner.Instance.ShapeInfoPrefabList[0].transform, 4);
                }
            }
        }

        // CostLevelUp must see the new CurrentLevelUp, and UpdateInformation must follow SetIncome
        // so the label shows the raised income.
        CostLevelUp();
        SetIncome();

        UpdateInformation();
        // Money changes by the negated old price after the UI refresh, and then the whole board is
        // saved.
        PlayerData.Instance.ChangeMoney(negativeCost.ToString, false);
        GameBoardGenerator.Instance.SaveGame();
    }

    //устанавливаем прибыль
    private void SetIncome()
    {
        Numerics.UnityBigInteger currentIncomeBigInt = new Numerics.UnityBigInteger(shapeInfo.ShapeBlockInfo.CurrentIncomePerSecond);

        // At level 1 the income stays as stored. Each later call adds the current
        // DefaultIncomePerSecond: income 5 with default 5 at level 2 becomes 10, and after the
        // default doubles to 10, the next press adds 10.
        if (shapeInfo.ShapeBlockInfo.CurrentLevelUp > 1)
        {
            currentIncomeBigInt += new Numerics.UnityBigInteger(shapeInfo.ShapeBlockInfo.DefaultIncomePerSecond);
        }

        shapeInfo.ShapeBlockInfo.CurrentIncomePerSecond = currentIncomeBigInt.ToString;
    }

    //устанавливаем стоимость для последующего повышения
    private void CostLevelUp()
    {
        // At level 1 the price resets to DefaultCostLevelUp. Otherwise the stored price and the
        // factor 1.1 go to PlayerData.Instance.RoundUp, and its result becomes the new price. The
        // cached costLevelUp is refreshed either way for the button check.
        if (shapeInfo.ShapeBlockInfo.CurrentLevelUp == 1)
        {
            shapeInfo.ShapeBlockInfo.CurrentCostLevelUp = shapeInfo.ShapeBlockInfo.DefaultCostLevelUp;
        }
        else
        {
            Numerics.UnityBigInteger costLevelUpBigInt = new Numerics.UnityBigInteger(shapeInfo.ShapeBlockInfo.CurrentCostLevelUp);

            var costFactor = 1.1;
            costLevelUpBigInt = new Numerics.UnityBigInteger(PlayerData.Instance.RoundUp(costLevelUpBigInt.ToString, costFactor));
            
            shapeInfo.ShapeBlockInfo.CurrentCostLevelUp = costLevelUpBigInt.ToString;
        }

        costLevelUp = new Numerics.UnityBigInteger(shapeInfo.ShapeBlockInfo.CurrentCostLevelUp);
    }

}
