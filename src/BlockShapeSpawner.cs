/*
 * Builds the shelves and spawns the shapes that are dragged onto the fields. FillShapeContainer
 * makes one sapling card per PlayerData.ShapeBlocks entry and one booster card per
 * PlayerData.BoosterInfoList entry, each holding its own shelf shape. ShapeInfoList keeps those
 * shelf shapes, saplings first and boosters after them, so that a shape's ShapeID (its data's
 * BlockID) is also its index in the list. CreateShapeID makes the copy that follows the finger
 * while a sapling or booster is being placed or moved.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BlockShapeSpawner : Singleton<BlockShapeSpawner>
{
    [Header("Карточка саженца")]
    [SerializeField]
    private ShapeInfoPrefab saplingCardPrefab;

    [Header("Карточка бустера")]
    [SerializeField]
    private BoosterInformation boosterCardPrefab;

    [Header("Прокрутка полки саженцев")]
    public ScrollRect Scroll;

    [Header("Прокрутка полки бустеров")]
    [SerializeField]
    private ScrollRect boosterScrollRect;

    /// <summary>
    /// Parent of the sapling cards (the shelf's layout group stacks them).
    /// </summary>
    [Header("Контейнеры карточек")]
    [SerializeField]
    private Transform saplingCardContainer;

    /// <summary>
    /// Places for the booster cards, one per booster in order: the entries a
    /// BoostersVerticalGroup stacks.
    /// </summary>
    [SerializeField]
    private List<Transform> boosterCardSlots = new List<Transform>();

    /// <summary>
    /// Shelf shapes, saplings in PlayerData.ShapeBlocks order, then boosters in
    /// PlayerData.BoosterInfoList order.
    /// </summary>
    [HideInInspector] public List<ShapeInfo> ShapeInfoList = new List<ShapeInfo>();

    /// <summary>
    /// Booster data in card order; the entries are the PlayerData objects themselves.
    /// </summary>
    [HideInInspector] public List<BoosterInfo> BoosterInfoList = new List<BoosterInfo>();

    /// <summary>
    /// Sapling cards in PlayerData.ShapeBlocks order; the tutorial points at the first one.
    /// </summary>
    [HideInInspector] public List<ShapeInfoPrefab> ShapeInfoPrefabList = new List<ShapeInfoPrefab>();

    /// <summary>
    /// The copy made by the last CreateShapeID call. GamePlay destroys it and sets this back to
    /// null on release, and ignores new presses while it is set.
    /// </summary>
    [HideInInspector] public ShapeInfo CreatedLastShapeInfo;


    public ScrollRect GetBoosterScrollRect
    {
        get
        {
            return boosterScrollRect;
        }
    }

    //заполняем полки карточками саженцев и бустеров
    public void FillShapeContainer()
    {
        foreach (ShapeBlockSpawn shapeBlockInfo in PlayerData.Instance.ShapeBlocks)
        {
            ShapeInfoPrefab card = Instantiate(saplingCardPrefab, saplingCardContainer);
            ShapeInfoPrefabList.Add(card);
            // The card reads the sapling data through its shelf shape.
            card.CreateShape(ShelfShape(card.gameObject, card.ShapeSpawn, shapeBlockInfo.shapeBlock, shapeInfo => SetSaplingSettings(shapeInfo, shapeBlockInfo)));
        }

        for (int i = 0; i < PlayerData.Instance.BoosterInfoList.Count; i++)
        {
            BoosterInfo boosterInfo = PlayerData.Instance.BoosterInfoList[i];
            BoosterInformation card = Instantiate(boosterCardPrefab, boosterCardSlots[i]);
            BoosterInfoList.Add(boosterInfo);
            card.Init(ShelfShape(card.gameObject, card.SpawnBooster, boosterInfo.BoosterBlock, shapeInfo => SetBoosterSettings(shapeInfo, boosterInfo)));
            card.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Shows a new card and makes its shelf shape at the card's spawn point, set up by settings,
    /// kept in ShapeInfoList and showing its first form without the planting animations.
    /// </summary>
    private ShapeInfo ShelfShape(GameObject card, Transform spawnPoint, GameObject shapePrefab, System.Action<ShapeInfo> settings)
    {
        card.SetActive(true);
        ShapeInfo shapeInfo = Spawn(shapePrefab, spawnPoint, spawnPoint.position);
        settings(shapeInfo);
        ShapeInfoList.Add(shapeInfo);
        shapeInfo.Init(false, 0);
        return shapeInfo;
    }

    /// <summary>
    /// Makes the dragged copy of the sapling with this ShapeID, showing form indexForm, under
    /// parent at position, and keeps it in CreatedLastShapeInfo. The copy shares the shelf
    /// shape's data and gets the planting animations.
    /// </summary>
    public ShapeInfo CreateShapeID(Transform parent, Vector3 position, int shapeID, int indexForm)
    {
        ShapeBlockSpawn shapeBlockInfo = GetShapeInfo(shapeID);
        CreatedLastShapeInfo = Spawn(shapeBlockInfo.shapeBlock, parent, position);
        SetSaplingSettings(CreatedLastShapeInfo, shapeBlockInfo);
        CreatedLastShapeInfo.Init(true, indexForm);
        return CreatedLastShapeInfo;
    }

    /// <summary>
    /// Makes the dragged copy of the booster of this type, showing form indexForm, under parent
    /// at position, and keeps it in CreatedLastShapeInfo.
    /// </summary>
    public ShapeInfo CreateShapeID(Transform parent, Vector3 position, int indexForm, BoosterTypeEnum boosterType)
    {
        BoosterInfo boosterInfo = BoosterInfoList.Find(info => info.BoosterType == boosterType);
        CreatedLastShapeInfo = Spawn(boosterInfo.BoosterBlock, parent, position);
        SetBoosterSettings(CreatedLastShapeInfo, boosterInfo);
        CreatedLastShapeInfo.Init(true, indexForm);
        return CreatedLastShapeInfo;
    }

    /// <summary>
    /// Finds sapling data by BlockID; an unknown ID logs an error and returns null.
    /// </summary>
    public ShapeBlockSpawn GetShapeInfo(int blockID)
    {
        int index = PlayerData.Instance.ShapeBlocks.FindIndex(info => info.BlockID == blockID);
        if (index == -1)
        {
            Debug.LogError("Not found shape id " + blockID);
            return null;
        }

        return PlayerData.Instance.ShapeBlocks[index];
    }

    /// <summary>
    /// Finds booster data by BlockID; an unknown ID logs an error and returns null.
    /// </summary>
    public BoosterInfo GetBoosterInfo(int blockID)
    {
        int index = BoosterInfoList.FindIndex(info => info.BlockID == blockID);
        if (index == -1)
        {
            Debug.LogError("Not found booster id " + blockID);
            return null;
        }

        return BoosterInfoList[index];
    }

    /// <summary>
    /// A shape from its prefab, shown and drawn above the parent's other children, at position.
    /// </summary>
    private ShapeInfo Spawn(GameObject shapePrefab, Transform parent, Vector3 position)
    {
        ShapeInfo shapeInfo = Instantiate(shapePrefab, parent).GetComponent<ShapeInfo>();
        shapeInfo.gameObject.SetActive(true);
        shapeInfo.transform.SetAsLastSibling();
        shapeInfo.transform.position = position;
        return shapeInfo;
    }

    /// <summary>
    /// The shape keeps a reference to the PlayerData entry, so changes made through it are saved.
    /// ShapeID is the BlockID, which the planted cells store and the progress bars look up.
    /// </summary>
    private void SetSaplingSettings(ShapeInfo shapeInfo, ShapeBlockSpawn shapeBlockInfo)
    {
        shapeInfo.ShapeID = shapeBlockInfo.BlockID;
        shapeInfo.ShapeBlockInfo = shapeBlockInfo;
        shapeInfo.isBooster = false;
        shapeInfo.BoosterType = BoosterTypeEnum.None;
    }

    private void SetBoosterSettings(ShapeInfo shapeInfo, BoosterInfo boosterInfo)
    {
        shapeInfo.ShapeID = boosterInfo.BlockID;
        shapeInfo.BoosterBlockInfo = boosterInfo;
        shapeInfo.isBooster = true;
        shapeInfo.BoosterType = boosterInfo.BoosterType;
        shapeInfo.BoosterSprite = boosterInfo.BoosterSprite;
    }
}
