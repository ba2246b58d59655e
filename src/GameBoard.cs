/*
 * Builds and runs one board of cells. Init picks the board's field theme from the previous board,
 * locks the board until the player's level reaches fifteen per board id, and fills cells with
 * garbage. Board 0 gets a fixed layout through CreateGarbage, while later boards get randomly
 * placed garbage whose health continues doubling from the previous board's table. LoadGarbage
 * restores saved garbage. After every garbage change, the free-cell list usedBlockList is rebuilt
 * from blockList by dropping cells whose IsGarbage is set. Init for board n reads board n-1 from
 * GameBoardGenerator, so boards must be initialized in order of id.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameBoard : MonoBehaviour
{
    public Image FieldImage;

    public Image TileImage;

    [SerializeField]
    [Header("Key localization")]
    private string fieldLockTextOne = "fieldLockTextOne";

    [SerializeField]
    private string fieldLockTextTwo = "fieldLockTextTwo";

    [SerializeField]
    private int gameBoardId;

    [SerializeField]
    private AdaptationFields adaptationFields;

    /// <summary>
    /// Every cell of the board, with or without garbage; usedBlockList is always derived from this
    /// list.
    /// </summary>
    [SerializeField]
    private List<Block> blockList = new List<Block>();

    [SerializeField]
    private GameObject incomeAnimation;

    [SerializeField]
    private GameObject fieldClosed;

    [SerializeField]
    private Text unlockLevelText;

    [SerializeField]
    [Header("Garbage")] private int minCountGarbage = 1;

    [SerializeField] private int maxCountGarbage = 5;

    /// <summary>
    /// Per-type garbage health as decimal strings. SetGarbage overwrites these entries by index,
    /// and the next board reads the last entry as its starting health, so this list needs at least
    /// as many entries as the field's GarbageInfoList.
    /// </summary>
    [SerializeField] private List<GarbageHealthConfig> garbageHealthInfo = new List<GarbageHealthConfig>();

    [SerializeField] private GameObject DamageGarbageAnimationPrefab;

    /// <summary>
    /// Cells of blockList whose IsGarbage is false. Every garbage placement replaces it with a
    /// freshly filtered list, so a reference kept from earlier can go stale.
    /// </summary>
    public List<Block> usedBlockList = new List<Block>();

    public FieldTypeEnum FieldType;

    /// <summary>
    /// Garbage definitions for the current FieldType, set by Init and UpdateSettingGameBoard;
    /// CreateGarbage, SetGarbage and LoadGarbage all read it, so it must be set before any of them
    /// run.
    /// </summary>
    private GarbageConfig garbageConfig;

    public List<GarbageHealthConfig> GetGarbageHealthInfo => garbageHealthInfo;

    public GarbageConfig GetGarbageConfig => garbageConfig;

    
    
    public Transform GetBlocksParent => adaptationFields.gameObject.transform;

    public GameObject GetDamageGarbageAnimationPrefab
    {
        get
        {
            return DamageGarbageAnimationPrefab;
        }
    }
    public GameObject GetIncomeAnimation
    {
        get
        {
            return incomeAnimation;
        }
    }

    /// <summary>
    /// Reapplies the field, tile and cell sprites and the garbage config for the current FieldType;
    /// it does not move or recreate garbage.
    /// </summary>
    public void UpdateSettingGameBoard()
    {
        FieldImage.sprite = PlayerData.Instance.GetFieldConfig.GetFieldInfo(FieldType).FiedSprite;
        TileImage.sprite = PlayerData.Instance.GetFieldConfig.GetFieldInfo(FieldType).TileSprite;
        for(int i = 0; i < blockList.Count; i++)
        {
            blockList[i].GetComponent<Image>().sprite = PlayerData.Instance.GetFieldConfig.GetFieldInfo(FieldType).CellSprite;
            
            garbageConfig = PlayerData.Instance.GetFieldConfig.GetFieldInfo(FieldType).GarbageConfig;
        }
    }
    void Start()
    {
        if (fieldClosed != null)
        {

            // Sizes the lock overlay to the cells' area.
            var rect = fieldClosed.GetComponent<RectTransform>();

            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, adaptationFields.GetComponent<RectTransform>().rect.size.x);
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, adaptationFields.GetComponent<RectTransform>().rect.size.y);

        }
    }

    [System.Serializable]
    public class GarbageHealthConfig
    {
        public GarbageTypeEnum GarbageType;
        public string Health;
    }

    /// <summary>
    /// Must run after board id-1 has been initialized, because this board's field type and garbage
    /// health are derived from it.
    /// </summary>
    public void Init(int id, RectTransform rect)
    {
        gameBoardId = id;
        // Both fields now point to the same list object until the first garbage placement replaces
        // usedBlockList with a filtered copy.
        usedBlockList = blockList;

        // A board unlocks at level id*15: board 2 opens at level 30, and board 0's threshold is 0.
        if (gameBoardId*15 <= PlayerData.Instance.Level)
        {
            fieldClosed.gameObject.SetActive(false);
        }

        if (gameBoardId * 15 > PlayerData.Instance.Level)
        {
            // A locked board has its cell colliders turned off, so it ignores input until
            // UnlockGameBoard turns them back on.
            ColliderEnable(false);
            UnlockInformation();
        }

        if (id == 0)
        {
            FieldType = FieldTypeEnum.Default;
        }
        else
        {
            // Field types cycle in order: each board uses the entry for the previous board's
            // FieldId plus one, and after the last entry it wraps to entry 0. With three entries,
            // a previous FieldId of 1 gives 2, and 2 gives 0.
            int lastFieldId = PlayerData.Instance.GetFieldConfig.FieldInfoList.Count - 1; 
            var previousFieldInfo = PlayerData.Instance.GetFieldConfig.GetFieldInfo(GameBoardGenerator.Instance.GetGameBoardList[id - 1].FieldType);
            
            if(previousFieldInfo.FieldId < lastFieldId)
            {
                FieldType = PlayerData.Instance.GetFieldConfig.GetFieldInfo(previousFieldInfo.FieldId + 1).FieldType;
            }
            else
            {
                FieldType = PlayerData.Instance.GetFieldConfig.GetFieldInfo(0).FieldType;
            }
            
        }

        // garbageConfig must be set here, before the garbage creation below reads it.
        FieldImage.sprite = PlayerData.Instance.GetFieldConfig.GetFieldInfo(FieldType).FiedSprite;
        TileImage.sprite = PlayerData.Instance.GetFieldConfig.GetFieldInfo(FieldType).TileSprite;
        garbageConfig = PlayerData.Instance.GetFieldConfig.GetFieldInfo(FieldType).GarbageConfig;

        for(int i = 0; i < blockList.Count; i++)
        {
            blockList[i].GetComponent<Image>().sprite = PlayerData.Instance.GetFieldConfig.GetFieldInfo(FieldType).CellSprite;
        }
        

        // Board 0 always gets the same hand-placed layout, and later boards get random garbage.
        if (id == 0)
        {
            SetOneLevelGarbage();
        }
        else
        {
            SetGarbage();
        }
    }

    private void UnlockInformation()
    {
        // Adds 15 once per board id, which gives id*15, the same threshold Init uses; board 3
        // shows 45.
        int unlockLevel = 0;
        for(int i = 0; i < gameBoardId; i++)
        {
            unlockLevel += 15;
        }

        unlockLevelText.text = LocalizationManager.GetTranslation(fieldLockTextOne) + " " + unlockLevel + " " + LocalizationManager.GetTranslation(fieldLockTextTwo);
    }

    private void ColliderEnable(bool enable)
    {
        for(int i = 0; i < blockList.Count; i++)
        {
            blockList[i].GetBoxCollider.enabled = enable;
        }
    }

    /// <summary>
    /// Reverses the lock that Init applied: hides the overlay and re-enables the cell colliders.
    /// </summary>
    public void UnlockGameBoard()
    {
        fieldClosed.SetActive(false);
        ColliderEnable(true);
    }

    public int GetGameBoardId()
    {
        return gameBoardId;
    }

    void AddListeners()
    {

    }

    public List<Block> GetBlockList
    {
        get
        {
            return usedBlockList;
        }
    }

    public List<Block> GetAllBlockList
    {
        get
        {
            return blockList;
        }
    }

    /// <summary>
    /// Places 22 fixed garbage cells, given as row and column pairs on a grid indexed 0 to 4. Pairs
    /// that match no free cell are skipped by CreateGarbage.
    /// </summary>
    private void SetOneLevelGarbage()
    {
        if (blockList.Count > 0)
        {
            CreateGarbage(0, 1, GarbageTypeEnum.Garbage1);
            CreateGarbage(0, 2, GarbageTypeEnum.Garbage2);
            CreateGarbage(0, 3, GarbageTypeEnum.Garbage2);
            CreateGarbage(0, 4, GarbageTypeEnum.Garbage4);
            CreateGarbage(1, 1, GarbageTypeEnum.Garbage1);
            CreateGarbage(1, 2, GarbageTypeEnum.Garbage1);
            CreateGarbage(1, 3, GarbageTypeEnum.Garbage3);
            CreateGarbage(1, 4, GarbageTypeEnum.Garbage3);
            CreateGarbage(2, 1, GarbageTypeEnum.Garbage1);
            CreateGarbage(2, 2, GarbageTypeEnum.Garbage1);
            CreateGarbage(2, 3, GarbageTypeEnum.Garbage2);
            CreateGarbage(2, 4, GarbageTypeEnum.Garbage4);
            CreateGarbage(3, 0, GarbageTypeEnum.Garbage3);
            CreateGarbage(3, 1, GarbageTypeEnum.Garbage2);
            CreateGarbage(3, 2, GarbageTypeEnum.Garbage3);
            CreateGarbage(3, 3, GarbageTypeEnum.Garbage3);
            CreateGarbage(3, 4, GarbageTypeEnum.Garbage2);
            CreateGarbage(4, 0, GarbageTypeEnum.Garbage4);
            CreateGarbage(4, 1, GarbageTypeEnum.Garbage4);
            CreateGarbage(4, 2, GarbageTypeEnum.Garbage2);
            CreateGarbage(4, 3, GarbageTypeEnum.Garbage3);
            CreateGarbage(4, 4, GarbageTypeEnum.Garbage4);
        }
    }

    /// <summary>
    /// Turns the free cell at rowId, columnId into garbage of the given type. A cell that is
    /// already garbage is no longer in usedBlockList, so it is left alone.
    /// </summary>
    private void CreateGarbage(int rowId, int columnId, GarbageTypeEnum garbageType)
    {
        var blockIndex = usedBlockList.FindIndex((info) => info.rowID == rowId && info.columnID == columnId);
        if (blockIndex == -1)
        {
            return;
        }

        var block = usedBlockList[blockIndex];
        var garbageInfo = garbageConfig.GetGarbage(garbageType);
        
        GarbageObject garbage = block.blockImage.gameObject.AddComponent<GarbageObject>();
        garbage.CurrentBlock = block;
        garbage.GarbageInfo = new GarbageInformation();
        Numerics.UnityBigInteger defaultHealth = new Numerics.UnityBigInteger(garbageInfo.DefaultHealth);
        
        // Health doubles per board id: a base of 10 gives 10 on board 0 and 40 on board 2.
        defaultHealth *= new Numerics.UnityBigInteger(2).Pow(gameBoardId);
        if (rowId == 2 && columnId == 1)
        {            
            // This one cell gets a fixed health of 20, which replaces the scaled value.
            defaultHealth = new Numerics.UnityBigInteger(20);
        }
        
        garbage.GarbageInfo.CurrentHealth = garbage.GarbageInfo.DefaultHealth = defaultHealth.ToString;
        garbage.GarbageInfo.GarbageSprite = garbageInfo.GarbageSprite;
        garbage.GarbageInfo.GargabeType = garbageInfo.GargabeType;
        garbage.GarbageInfo.GarbageDirtTypes = garbageInfo.GarbageDirtTypes;
        garbage.CurrentBlock.blockID = -1;
        
            garbage.GarbageInfo.GrassParticle = garbageInfo.GrassParticle;
            garbage.GarbageInfo.StonesParticle = garbageInfo.StonesParticle;
        

        block.GarbageObject = garbage;
        block.IsGarbage = true;

        block.blockImage.sprite = block.GarbageObject.GarbageInfo.GarbageSprite;
        var color = block.blockImage.color;
        // Forces the cell image to full opacity so the garbage sprite shows.
        color.a = 1;
        block.blockImage.color = color;

        // Rebuilds the free list so later CreateGarbage calls cannot pick this cell again.
        var newList = new List<Block>();
        for (int z = 0; z < blockList.Count; z++)
        {
            if (!blockList[z].IsGarbage)
            {
                newList.Add(blockList[z]);
            }
        }

        usedBlockList = newList;
    }


    /// <summary>
    /// Only called for boards with an id above 0, since it reads the health table of board
    /// gameBoardId-1.
    /// </summary>
    private void SetGarbage()
    {
        if (blockList.Count > 0)
        {
            
            for (int typeIndex = 0; typeIndex < garbageConfig.GarbageInfoList.Count; typeIndex++)
            {
                var previousHealthInfo = GameBoardGenerator.Instance.GetGameBoardList[gameBoardId - 1].GetGarbageHealthInfo;

                // Health chain: the first type starts at the previous board's last health entry,
                // and each later type doubles the entry before it on this board. If the previous
                // board's last entry is 40, this board stores 40, 80 and 160 for three types.
                Numerics.UnityBigInteger health = typeIndex == 0 ? new Numerics.UnityBigInteger(previousHealthInfo[previousHealthInfo.Count - 1].Health) : new Numerics.UnityBigInteger(garbageHealthInfo[typeIndex - 1].Health);
                if (typeIndex > 0)
                    health *= 2;
                // Writing back into garbageHealthInfo is what carries the chain on to the next
                // board.
                garbageHealthInfo[typeIndex].Health = health.ToString;

                // SpawnCount garbage of this type go to random free cells. Each pick comes from
                // usedBlockList, which is rebuilt after each placement, so no cell is picked
                // twice.
                for (int i = 0; i < garbageConfig.GarbageInfoList[typeIndex].SpawnCount; i++)
                {
                    // Random.Range with ints excludes the upper bound, so any free cell can be
                    // chosen. If usedBlockList is empty, the index is out of range.
                    Block randBlock = usedBlockList[UnityEngine.Random.Range(0, usedBlockList.Count)];
                    var garbageInfo = garbageConfig.GetGarbage(garbageConfig.GarbageInfoList[typeIndex].GargabeType);
                    if (garbageInfo == null)
                    {
                        // A type missing from garbageConfig ends spawning for that type: i jumps
                        // to SpawnCount, so the loop exits at its next check.
                        i = garbageConfig.GarbageInfoList[typeIndex].SpawnCount;
                        continue;
                    }
                    GarbageObject garbage = randBlock.blockImage.gameObject.AddComponent<GarbageObject>();
                    garbage.CurrentBlock = randBlock;
                    garbage.GarbageInfo = new GarbageInformation();

                    // Health comes from the chain computed above for this type; if no entry
                    // matches, this method leaves the health fields unset.
                    var indexHealth = garbageHealthInfo.FindIndex((info) => info.GarbageType == garbageConfig.GarbageInfoList[typeIndex].GargabeType);
                    if (indexHealth != -1)
                    {
                        Numerics.UnityBigInteger currentHealth = new Numerics.UnityBigInteger(garbageHealthInfo[indexHealth].Health);
                        garbage.GarbageInfo.CurrentHealth = garbage.GarbageInfo.DefaultHealth = currentHealth.ToString;
                    }

                    garbage.GarbageInfo.GarbageSprite = garbageInfo.GarbageSprite;
                    garbage.GarbageInfo.GargabeType = garbageInfo.GargabeType;
                    garbage.GarbageInfo.GarbageDirtTypes = garbageInfo.GarbageDirtTypes;
                    garbage.CurrentBlock.blockID = -1;
                    
                        garbage.GarbageInfo.GrassParticle = garbageInfo.GrassParticle;
                        garbage.GarbageInfo.StonesParticle = garbageInfo.StonesParticle;
                    

                    randBlock.GarbageObject = garbage;
                    randBlock.IsGarbage = true;

                    randBlock.blockImage.sprite = randBlock.GarbageObject.GarbageInfo.GarbageSprite;
                    var color = randBlock.blockImage.color;
                    color.a = 1;
                    randBlock.blockImage.color = color;

                    var newList = new List<Block>();
                    for (int z = 0; z < blockList.Count; z++)
                    {
                        if (!blockList[z].IsGarbage)
                        {
                            newList.Add(blockList[z]);
                        }
                    }

                    usedBlockList = newList;
                }
            }
        }
    }

    /// <summary>
    /// Restores saved garbage on a cell using the stored health strings, and reuses an existing
    /// GarbageObject on the cell image when there is one. A type missing from the current
    /// garbageConfig is skipped, so garbageConfig must already match this board's FieldType.
    /// </summary>
    public void LoadGarbage(GarbageTypeEnum type, string currentHealth,string defaultHealth, Block block)
    {
        var garbageIndex = garbageConfig.GarbageInfoList.FindIndex((info) => info.GargabeType == type);
        if (garbageIndex == -1)
        {
            return;
        }
        var garbageInfo = garbageConfig.GarbageInfoList[garbageIndex];
        GarbageObject garbage = block.blockImage.gameObject.GetComponent<GarbageObject>() == null ? block.blockImage.gameObject.AddComponent<GarbageObject>()
            : block.blockImage.gameObject.GetComponent<GarbageObject>();

        garbage.CurrentBlock = block;
        garbage.GarbageInfo = new GarbageInformation()
        {
            CurrentHealth = currentHealth,
            DefaultHealth = defaultHealth,
            GarbageSprite = garbageInfo.GarbageSprite,
            GargabeType = garbageInfo.GargabeType,
            GrassParticle = garbageInfo.GrassParticle,
            StonesParticle = garbageInfo.StonesParticle,
            GarbageDirtTypes = garbageInfo.GarbageDirtTypes
        };
        block.GarbageObject = garbage;
        block.IsGarbage = true;

        block.blockImage.sprite = block.GarbageObject.GarbageInfo.GarbageSprite;

        var newList = new List<Block>();
        for (int z = 0; z < blockList.Count; z++)
        {
            if (!blockList[z].IsGarbage)
            {
                newList.Add(blockList[z]);
            }
        }

        usedBlockList = newList;
    }

    /// <summary>
    /// Recomputes the free-cell list after IsGarbage flags were changed elsewhere; with an empty
    /// blockList the old list is kept.
    /// </summary>
    public void ChangeUsedBlockList()
    {
        if (blockList.Count > 0)
        {
            List<Block> newList = new List<Block>();
            for (int z = 0; z < blockList.Count; z++)
            {
                if (!blockList[z].IsGarbage)
                {
                    newList.Add(blockList[z]);
                }
            }

            usedBlockList = newList;
        }
    }


    /// <summary>
    /// Does the same rebuild, then destroys the given damage text objects and saves one second
    /// later.
    /// </summary>
    public void ChangeUsedBlockList(List<GameObject> damageText)
    {
        if (blockList.Count > 0)
        {
            List<Block> newList = new List<Block>();
            for (int z = 0; z < blockList.Count; z++)
            {
                if (!blockList[z].IsGarbage)
                {
                    newList.Add(blockList[z]);
                }
            }

            usedBlockList = newList;
        }

        for(int i = 0; i < damageText.Count; i++)
        {
            Destroy(damageText[i]);
        }

        // Invoke finds Save by its name, so renaming Save stops the delayed save without any
        // compile error.
        Invoke("Save", 1f);

    }

    private void Save()
    {
        GameBoardGenerator.Instance.SaveGame();
    }

}
