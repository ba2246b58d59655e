/*
 * Holds the player's persistent progress as a singleton that survives scene loads. Money,
 * experience and level are kept in PlayerPrefs, with the large values stored as decimal strings,
 * while shape, booster, hoe and game-board collections are written as JSON to a file under the
 * persistent data path. Awake chooses between Load and LoadDefault. ChangeMoney,
 * ChangeGlobalLevelExp and ChangeLevel do their arithmetic through UnityBigInteger, persist the
 * result at once and notify listeners through ObserverPattern. Save writes the JSON file only
 * while IsLoadSaving is set, and the vibration helpers check the player's vibration setting before
 * each haptic pulse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Numerics;
using UnityEngine;
using MoreMountains.NiceVibrations;
using UnityEngine.UI;


/// <summary>
/// Gives JsonUtility a root object, since it cannot serialise a bare array; LoadGameBoard reads
/// board data through it.
/// </summary>
[Serializable]
public class SerializedSaveGameBoard
{
    [SerializeField] public SaveGameBoardInformation[] SaveGameBoardInfoArray;
}

[Serializable]
public class SavePlayerData
{
    public List<ShapeBlockSpawn> ShapeBlocks;
    public List<SaveGameBoardInformation> SaveGameBoardInfoList;
    public HoeBaseDamage HoeBaseDamageInfo;
    public HoeCriticalHit HoeCriticalHitInfo;
    public HoeMultiCriticalHit HoeMultiCriticalHitInfo;
    public List<BoosterInfo> BoosterInfoList;
}

public class PlayerData : MonoBehaviour
{
    public static PlayerData Instance;
    private string dataPath;
    /// <summary>
    /// Awake combines this with Application.persistentDataPath into dataPath before any load, save
    /// or clear.
    /// </summary>
    private const string DataFileName = "harvest_version2.json";
    [SerializeField] private List<SaveGameBoardInformation> saveGameBoardInfoList = new List<SaveGameBoardInformation>();
    public List<SaveGameBoardInformation> GetSaveGameBoardInfoList => saveGameBoardInfoList;
    public int CurrentGameBoardId;
    public int Level = 1;
    /// <summary>
    /// Money and the three experience fields are decimal strings parsed into UnityBigInteger on
    /// each use.
    /// </summary>
    public string Money;
    public string CurrentGlobalLevelExp;
    public string PrevNeedGlobalLevelExp;
    public string NeedGlobalLevelExp;
    public List<ShapeBlockSpawn> ShapeBlocks;
    public List<BoosterInfo> BoosterInfoList;
    public HoeBaseDamage HoeBaseDamageInfo;
    public HoeCriticalHit HoeCriticalHitInfo;
    public HoeMultiCriticalHit HoeMultiCriticalHitInfo;
    public FieldConfig GetFieldConfig;
    public bool IsVibrationActive;
    public bool IsTutorial;
    public string LastGameTime;
    public bool IsAllowShapeRotate = true;
    public ShapeBlockList shapeBlockListConfig;
    /// <summary>
    /// Gate for Save: while false, Save writes nothing to disk. LoadDefault sets it to false.
    /// </summary>
    public bool IsLoadSaving;
    //Очищать данные при запуске
    [Header("Очистка данных при каждом запуске")]
    [SerializeField] private bool isClearStart;
    [Header("Режим разработчика")]
    public bool IsDeveloperMode;
    //Отключаем рекламу
    [Header("Отключаем рекламу")]
    public bool IsNoAds;

    private SerializedSaveGameBoard serializedSaveGameBoard;
    private SaveGameBoardConfig saveGameBoardConfig;

    public DateTime LoadedTime;
    public DateTime LastTime;

    public UnityBigInteger GetMoney()
    {
        return new UnityBigInteger(Money);
    }

    public void ChangeMoney(string value, bool isChangeProgress = true)
    {
        UnityBigInteger amountMoney = new UnityBigInteger(Money);
        UnityBigInteger valueBigInteger = new UnityBigInteger(value);
        UnityBigInteger resultBigInteger = amountMoney + valueBigInteger;

        // Negative results are clamped to "0"; e.g. a balance of 100 plus "-150" stores "0".
        Money = resultBigInteger <= 0 ? 0.ToString() : resultBigInteger.ToString;
        PlayerPrefs.SetString("GlobalMoney", Money);
        PlayerPrefs.Save();

        // Listeners are notified after the new balance is written to PlayerPrefs.
        ObserverPattern.instance.OnChangeMoneyAction?.Invoke(Money);
        ObserverPattern.instance.OnCheckLevelUpButtonEnableAction?.Invoke();
        ObserverPattern.instance.OnCheckInteractableUpgradeButtonsAction?.Invoke();
        // When isChangeProgress is true the same signed amount is also added to experience.
        if (isChangeProgress)
        {
            ChangeGlobalLevelExp(value);
        }
    }


    [ContextMenu("ShapeAllSet")]
    private void ShapeSet()
    {
        // Editor context-menu helper that copies the full shape and booster lists from the
        // assigned config into the live data.
        ShapeBlocks = shapeBlockListConfig.ShapeBlocks;
        BoosterInfoList = shapeBlockListConfig.BoosterBlocks;
    }

    [ContextMenu("TestAddExp")]
    public void TestAddExp()
    {
        // Editor test helper: notifies the money listeners and adds a very large amount of
        // experience, which ChangeGlobalLevelExp clamps to NeedGlobalLevelExp.
        UnityBigInteger addExp = new UnityBigInteger("100000000000000000000000000000000000000000000000000000");
        ObserverPattern.instance.OnChangeMoneyAction?.Invoke(Money);
        ObserverPattern.instance.OnCheckLevelUpButtonEnableAction?.Invoke();
        ObserverPattern.instance.OnCheckInteractableUpgradeButtonsAction?.Invoke();
        ChangeGlobalLevelExp(addExp.ToString);
    }

    public void LastGameTimeSave()
    {
        // Stored in the default DateTime string format; Load parses it back into LoadedTime with
        // DateTime.TryParse.
        LastGameTime = System.DateTime.Now.ToString();
        PlayerPrefs.SetString("LastGameTime", LastGameTime);
        PlayerPrefs.Save();
    }

    public void ChangeGlobalLevelExp(string value)
    {
        UnityBigInteger amountValue = new UnityBigInteger(CurrentGlobalLevelExp);
        UnityBigInteger valueBigInteger = new UnityBigInteger(value);

        // Experience is capped at NeedGlobalLevelExp; e.g. current 4000 plus 2000 with need 5000
        // stores "5000", so surplus is not carried into the next level.
        CurrentGlobalLevelExp = amountValue + valueBigInteger >= new UnityBigInteger(NeedGlobalLevelExp)
            ? NeedGlobalLevelExp
            : (amountValue + valueBigInteger).ToString;
        // Listeners receive whether experience has reached the requirement.
        ObserverPattern.instance.OnUpdateLevelUpButtonAction?.Invoke(new UnityBigInteger(CurrentGlobalLevelExp) >=
                                                                     new UnityBigInteger(NeedGlobalLevelExp));
        PlayerPrefs.SetString("CurrentGlobalLevelExp", CurrentGlobalLevelExp);
        PlayerPrefs.Save();

        ObserverPattern.instance.OnChangeProgressAction?.Invoke(CurrentGlobalLevelExp);
    }

    //Повышение уровня профиля
    public void ChangeLevel()
    {
        // Every 15th level (15, 30, 45...) moves CurrentGameBoardId to the next board and raises
        // the board-creation and unlock events; reaching exactly 15 also opens the new-board
        // tutorial.
        Level++;
        if (Level == 15)
        {
            GamePlayUI.Instance.TutorialNewGameBoard.SetActive(true);
        }

        ObserverPattern.instance.OnCheckUnlockShapeInfoAction?.Invoke();
        if (Level % 15 == 0)
        {
            CurrentGameBoardId++;
            ObserverPattern.instance.OnCreateGameBoardAction?.Invoke();
            ObserverPattern.instance.OnUnlockNextLevelAction?.Invoke();
        }

        // Experience resets to zero and the requirement triples each level; from the defaults it
        // goes 5000, 15000, 45000.
        CurrentGlobalLevelExp = "0";
        UnityBigInteger amountValue = new UnityBigInteger(NeedGlobalLevelExp) * 3;
        NeedGlobalLevelExp = amountValue.ToString;
        ObserverPattern.instance.OnGlobalChangeProgressAction?.Invoke(CurrentGlobalLevelExp,NeedGlobalLevelExp);
        PlayerPrefs.SetString("CurrentGlobalLevelExp", CurrentGlobalLevelExp);
        PlayerPrefs.SetString("NeedGlobalLevelExp", NeedGlobalLevelExp);
        // PrevNeedGlobalLevelExp is written with its current value; this method does not change
        // it.
        PlayerPrefs.SetString("PrevNeedGlobalLevelExp", PrevNeedGlobalLevelExp);
        PlayerPrefs.SetInt("GlobalLevel", Level);
        PlayerPrefs.SetInt("CurrentGameBoardId", CurrentGameBoardId);
        PlayerPrefs.Save();
    }

    [ContextMenu("TestAddMoney")]
    public void TestAddMoney()
    {
        // Editor test helper; passing false changes money but leaves experience alone.
        var value = "100000000000000000000000000000000000000000000000000000000000000000";
        ChangeMoney(value,false);
    }

    //Округления значения
    public string RoundUp(string value, double stepValue)
    {
        UnityBigInteger bigNumber = new UnityBigInteger(value);
        // Multiplies, then adds 1 whenever stepValue has a fractional part (e.g. 1.5), whether or
        // not the product itself has one.
        bigNumber = bigNumber * stepValue;
        if (stepValue % 1 > 0)
        {
            bigNumber = bigNumber + 1;
        }

        return bigNumber.ToString;
    }
  
    private void Awake()
    {
        // dataPath and the board config are set before Load or LoadDefault, both of which use
        // them.
        dataPath =
            Path.Combine(Application.persistentDataPath, DataFileName);
        saveGameBoardConfig = Resources.Load<SaveGameBoardConfig>("SaveGameBoardConfig");

        // The first instance becomes the persistent singleton and loads data; any later copy, such
        // as one in a reloaded scene, destroys its own GameObject.
        if (Instance == null)
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
            // With isClearStart set, every launch wipes PlayerPrefs and the save file through
            // LoadDefault.
            if (isClearStart)
            {
                LoadDefault();
            }
            else
            {
                Load();
            }
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void SetSaveGameBoardInfo(List<SaveGameBoardInformation> saveGameBoard)
    {
        // Stores the given list itself rather than a copy and saves at once, subject to the
        // IsLoadSaving gate.
        saveGameBoardInfoList = saveGameBoard;
        Save();
    }

    private void LoadGameBoard()
    {
        // Board data here is base64-encoded UTF-8 JSON kept in PlayerPrefs, separate from the JSON
        // file; an empty value leaves the current list untouched.
        var serializedText = PlayerPrefs.GetString("SerializedSaveGameBoard", string.Empty);

        if (serializedText == string.Empty)
        {
            Debug.Log("Text is empty");
            return;
        }

        try
        {
            var data = Convert.FromBase64String(serializedText);
            var json = System.Text.Encoding.UTF8.GetString(data);
            serializedSaveGameBoard = new SerializedSaveGameBoard();
            serializedSaveGameBoard = JsonUtility.FromJson<SerializedSaveGameBoard>(json);

            saveGameBoardInfoList = serializedSaveGameBoard.SaveGameBoardInfoArray.ToList();
        }
        catch (ArgumentException exception)
        {
            Debug.LogError("cant load saveGameBoard " + exception);
        }
    }

    private void LoadDefault()
    {
        Debug.Log("LoadDefault");
        // Clears everything first, then rebuilds starting values from the Resources configs,
        // resetting those assets through DefaultSettings.
        ClearData();
        var shapeBlockListConfig = Resources.Load<ShapeBlockList>("ShapeBlockList");
        shapeBlockListConfig.DefaultSettings();
        // The config asset gets a fresh empty list and saveGameBoardInfoList shares it, so boards
        // added to one appear in the other.
        saveGameBoardConfig.SaveGameBoardInfo = new List<SaveGameBoardInformation>();
        saveGameBoardInfoList = saveGameBoardConfig.SaveGameBoardInfo;
        ShapeBlocks = shapeBlockListConfig.ShapeBlocks;
        BoosterInfoList = shapeBlockListConfig.BoosterBlocks;
        Level = 1;
        CurrentGameBoardId = 0;
        Money = "0";
        CurrentGlobalLevelExp = "0";
        NeedGlobalLevelExp = "5000";
        PrevNeedGlobalLevelExp = "5000";
        IsVibrationActive = true;
        var confStartHoe = Resources.Load<HoeConfig>("HoeConfig");
        confStartHoe.DefaultSettings();
        HoeBaseDamageInfo = confStartHoe.BaseDamage;
        HoeCriticalHitInfo = confStartHoe.CriticalHit;
        HoeMultiCriticalHitInfo = confStartHoe.MultiCriticalHit;
        LoadedTime = DateTime.Now;
        IsAllowShapeRotate = false;
        PlayerPrefs.SetInt("GlobalLevel", Level);
        PlayerPrefs.SetInt("CurrentGameBoardId", CurrentGameBoardId);
        PlayerPrefs.SetString("GlobalMoney", Money);
        PlayerPrefs.SetString("CurrentGlobalLevelExp", CurrentGlobalLevelExp);
        PlayerPrefs.SetString("NeedGlobalLevelExp", NeedGlobalLevelExp);
        PlayerPrefs.SetInt("IsVibrationActive", IsVibrationActive ? 1 : 0);
        // Load checks this key to decide between reading saved data and resetting.
        PlayerPrefs.SetInt("firstStart", 1);
        PlayerPrefs.SetInt("IsTutorial", 1);
        PlayerPrefs.SetString("PrevNeedGlobalLevelExp", PrevNeedGlobalLevelExp);
        PlayerPrefs.SetInt("IsFirstStart", 1);
        PlayerPrefs.SetInt("IsLoadSaving", 0);
        PlayerPrefs.SetInt("isPolicyAgree", 1);
        PlayerPrefs.SetInt("IsLoadSaving", 0);
        PlayerPrefs.SetInt("IsAllowShapeRotate", 0);
        IsLoadSaving = false;
        PlayerPrefs.Save();
        // Read back after 1 was written above, so the tutorial is on after a reset.
        IsTutorial = PlayerPrefs.GetInt("IsTutorial") == 1;
        Save();
    }

    [ContextMenu("Calculate")]
    private void Calculate()
    {
        // Editor helper that logs eight rounds in which income grows ×12 and cost ×13 per step.
        UnityBigInteger income = new UnityBigInteger("520000000000000");
        UnityBigInteger cost = new UnityBigInteger("500000000000000");
        for (int i = 0; i < 8; i++)
        {
            income *= 12;
            cost *= 13;
            Debug.Log("Доход: " + income.ToString);
            Debug.Log("Стоимость: " + cost.ToString);
        }
    }

    [ContextMenu("Clear")]
    public void ClearData()
    {
        // DeleteAll also removes keys written elsewhere, such as the tip flags set by ScreenGUI.
        PlayerPrefs.DeleteAll();
        File.Delete(dataPath);
    }

    [ContextMenu("Save")]
    public void Save()
    {
        if (IsLoadSaving)
        {
            var data = SerializeTo();
            // Pretty-printed JSON replaces the whole file on each save.
            string fileContents = JsonUtility.ToJson(data, true);
            File.WriteAllText(dataPath, fileContents);
            PlayerPrefs.Save();
        }
    }
    

    private void Load()
    {
        // With no firstStart key, defaults were never written, so the state is reset.
        if (PlayerPrefs.HasKey("firstStart"))
        {
            if (File.Exists(dataPath))
            {
                string fileContents = File.ReadAllText(dataPath);
                var data = JsonUtility.FromJson<SavePlayerData>(fileContents);
                DeserializeFrom(data);
            }
            else
            {
                // The early return also skips the developer-mode money below.
                LoadDefault();
                return;
            }

            // In this branch the scalars come from PlayerPrefs even though the file supplied the
            // collections; a missing key yields 0 or an empty string.
            Level = PlayerPrefs.GetInt("GlobalLevel");
            Money = PlayerPrefs.GetString("GlobalMoney");
            CurrentGlobalLevelExp = PlayerPrefs.GetString("CurrentGlobalLevelExp");
            NeedGlobalLevelExp = PlayerPrefs.GetString("NeedGlobalLevelExp");
            CurrentGameBoardId = PlayerPrefs.GetInt("CurrentGameBoardId");
            IsVibrationActive = PlayerPrefs.GetInt("IsVibrationActive") == 1;
            PrevNeedGlobalLevelExp = PlayerPrefs.GetString("PrevNeedGlobalLevelExp");
            PlayerPrefs.SetInt("IsFirstStart", 0);
            LoadedTime = new DateTime();
            // When LastGameTime is missing or cannot be parsed, TryParse leaves LoadedTime at
            // DateTime.MinValue.
            DateTime.TryParse(PlayerPrefs.GetString("LastGameTime"), out LoadedTime);
            IsTutorial = PlayerPrefs.GetInt("IsTutorial") == 1;
            IsAllowShapeRotate = PlayerPrefs.GetInt("IsAllowShapeRotate") == 1;
            PlayerPrefs.Save();
        }
        else
        {
            LoadDefault();
        }

        if (IsDeveloperMode)
        {
            // Developer mode changes money only in memory; nothing is written to PlayerPrefs here.
            Money = "100000000000000000000000000000000000000000000000000000000000000000000000000000000000";
        }
    }

    SavePlayerData SerializeTo()
    {
        // Holds references to the live lists and hoe objects, which JsonUtility serialises when
        // Save calls ToJson.
        SavePlayerData data = new SavePlayerData
        {
            ShapeBlocks = ShapeBlocks,
            SaveGameBoardInfoList = saveGameBoardInfoList,
            HoeMultiCriticalHitInfo = HoeMultiCriticalHitInfo,
            HoeBaseDamageInfo = HoeBaseDamageInfo,
            HoeCriticalHitInfo = HoeCriticalHitInfo,
            BoosterInfoList = BoosterInfoList
        };
        return data;
    }

    void DeserializeFrom(SavePlayerData data)
    {
        // Overwrites every collection and hoe field with what the file held.
        ShapeBlocks = data.ShapeBlocks;
        saveGameBoardInfoList = data.SaveGameBoardInfoList;
        HoeBaseDamageInfo = data.HoeBaseDamageInfo;
        HoeCriticalHitInfo = data.HoeCriticalHitInfo;
        HoeMultiCriticalHitInfo = data.HoeMultiCriticalHitInfo;
        BoosterInfoList = data.BoosterInfoList;
    }

    public void Vibration()
    {
        if (IsVibrationActive)
        {
            MMVibrationManager.Haptic(HapticTypes.MediumImpact);
        }
    }

    private Coroutine vibrationCoroutine;

    public void Vibration(int count)
    {
        // Stopping the previous sequence means only one vibration sequence runs at a time.
        if (vibrationCoroutine != null)
        {
            StopCoroutine(vibrationCoroutine);
        }

        vibrationCoroutine = StartCoroutine(VibarationTime(count));
    }

    IEnumerator VibarationTime(int count)
    {
        // Pulses count times, 0.2 s apart; e.g. count 3 spans about 0.6 s. The setting is checked
        // again before each pulse, so turning it off mid-sequence silences the rest.
        for (int i = 0; i < count; i++)
        {
            if (IsVibrationActive)
            {
                MMVibrationManager.Haptic(HapticTypes.MediumImpact);
            }

            yield return new WaitForSeconds(0.2f);
        }

        StopCoroutine(vibrationCoroutine);
    }
}
