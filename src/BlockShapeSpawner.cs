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
    /// Parents of the cards. When left empty, the content of the matching scroll view is used.
    /// </summary>
    [Header("Контейнеры карточек")]
    [SerializeField]
    private Transform saplingCardContainer;
    [SerializeField]
    private Transform boosterCardContainer;

    /// <summary>
    /// Optional places for the booster cards, one per booster in order, for example the entries
    /// a BoostersVerticalGroup stacks. Boosters without a slot go into the booster container.
    /// </summary>
    [SerializeField]
    private List<Transform> boosterCardSlots = new List<Transform>();

    /// <summary>
    /// Cards put straight into a container are stacked from its top edge downward with this
    /// padding and gap, and the container's height is set to fit them, so its scroll view can
    /// scroll through all of them.
    /// </summary>
    [Header("Раскладка карточек")]
    [SerializeField]
    private float cardPadding = 10f;
    [SerializeField]
    private float cardSpacing = 10f;

    /// <summary>
    /// Shape prefabs used when a sapling's shapeBlock or a booster's BoosterBlock is not set:
    /// saplings are matched by the prefab's ShapeID against BlockID, boosters by BoosterType.
    /// </summary>
    [Header("Префабы фигур (если не заданы в данных)")]
    [SerializeField]
    private List<ShapeInfo> saplingShapePrefabs = new List<ShapeInfo>();
    [SerializeField]
    private List<ShapeInfo> boosterShapePrefabs = new List<ShapeInfo>();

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

    private readonly List<BoosterInformation> boosterCardList = new List<BoosterInformation>();
    private readonly List<ShapeBlockSpawn> saplingInfoList = new List<ShapeBlockSpawn>();

    public ScrollRect GetBoosterScrollRect
    {
        get
        {
            return boosterScrollRect;
        }
    }

    private Transform SaplingContainer
    {
        get
        {
            if (saplingCardContainer != null)
            {
                return saplingCardContainer;
            }

            return Scroll != null ? Scroll.content : transform;
        }
    }

    private Transform BoosterContainer
    {
        get
        {
            if (boosterCardContainer != null)
            {
                return boosterCardContainer;
            }

            return boosterScrollRect != null ? boosterScrollRect.content : transform;
        }
    }

    //заполняем полки карточками саженцев и бустеров
    public void FillShapeContainer()
    {
        ClearShapeContainer();

        List<RectTransform> saplingCards = new List<RectTransform>();
        List<RectTransform> boosterCards = new List<RectTransform>();

        List<ShapeBlockSpawn> shapeBlocks = PlayerData.Instance.ShapeBlocks ?? new List<ShapeBlockSpawn>();
        List<BoosterInfo> boosterInfos = PlayerData.Instance.BoosterInfoList ?? new List<BoosterInfo>();

        for (int i = 0; i < shapeBlocks.Count; i++)
        {
            ShapeBlockSpawn shapeBlockInfo = shapeBlocks[i];
            ShapeInfo shapePrefab = GetSaplingShapePrefab(shapeBlockInfo);
            if (shapePrefab == null)
            {
                Debug.LogError("Sapling shape prefab not found, BlockID " + shapeBlockInfo.BlockID);
                continue;
            }

            ShapeInfoPrefab card = Instantiate(saplingCardPrefab, SaplingContainer);
            card.gameObject.SetActive(true);

            ShapeInfo shapeInfo = Instantiate(shapePrefab, card.ShapeSpawn);
            shapeInfo.gameObject.SetActive(true);
            shapeInfo.transform.localPosition = Vector3.zero;
            SetSaplingSettings(shapeInfo, shapeBlockInfo);

            AddShelfShape(shapeInfo);
            saplingInfoList.Add(shapeBlockInfo);
            ShapeInfoPrefabList.Add(card);

            // The shelf shape shows its first form without the planting animations; the card
            // then reads the sapling data through it.
            shapeInfo.Init(false, 0);
            card.CreateShape(shapeInfo);

            saplingCards.Add(card.transform as RectTransform);
        }

        for (int i = 0; i < boosterInfos.Count; i++)
        {
            BoosterInfo boosterInfo = boosterInfos[i];
            ShapeInfo shapePrefab = GetBoosterShapePrefab(boosterInfo);
            if (shapePrefab == null)
            {
                Debug.LogError("Booster shape prefab not found, type " + boosterInfo.BoosterType);
                continue;
            }

            bool hasSlot = i < boosterCardSlots.Count && boosterCardSlots[i] != null;
            BoosterInformation card = Instantiate(boosterCardPrefab, hasSlot ? boosterCardSlots[i] : BoosterContainer);
            card.gameObject.SetActive(true);

            ShapeInfo shapeInfo = Instantiate(shapePrefab, card.SpawnBooster);
            shapeInfo.gameObject.SetActive(true);
            shapeInfo.transform.localPosition = Vector3.zero;
            SetBoosterSettings(shapeInfo, boosterInfo);

            AddShelfShape(shapeInfo);
            BoosterInfoList.Add(boosterInfo);
            boosterCardList.Add(card);

            shapeInfo.Init(false, 0);
            card.Init(shapeInfo);

            if (hasSlot)
            {
                card.transform.localPosition = Vector3.zero;
            }
            else
            {
                boosterCards.Add(card.transform as RectTransform);
            }
        }

        ArrangeCards(SaplingContainer, saplingCards);
        ArrangeCards(BoosterContainer, boosterCards);
    }

    /// <summary>
    /// Makes the dragged copy of the sapling with this ShapeID, showing form indexForm, under
    /// parent at position, and keeps it in CreatedLastShapeInfo. The copy shares the shelf
    /// shape's data and gets the planting animations.
    /// </summary>
    public ShapeInfo CreateShapeID(Transform parent, Vector3 position, int shapeID, int indexForm)
    {
        ShapeBlockSpawn shapeBlockInfo = FindSaplingInfo(shapeID);
        if (shapeBlockInfo == null)
        {
            Debug.LogError("Not found shape id " + shapeID);
            return null;
        }

        ShapeInfo shapePrefab = GetSaplingShapePrefab(shapeBlockInfo);
        if (shapePrefab == null)
        {
            Debug.LogError("Sapling shape prefab not found, BlockID " + shapeID);
            return null;
        }

        ShapeInfo shapeInfo = Instantiate(shapePrefab, parent);
        shapeInfo.gameObject.SetActive(true);
        // Drawn above the parent's other children while it is dragged.
        shapeInfo.transform.SetAsLastSibling();
        shapeInfo.transform.position = position;
        SetSaplingSettings(shapeInfo, shapeBlockInfo);

        CreatedLastShapeInfo = shapeInfo;
        shapeInfo.Init(true, indexForm);

        return shapeInfo;
    }

    /// <summary>
    /// Makes the dragged copy of the booster of this type, showing form indexForm, under parent
    /// at position, and keeps it in CreatedLastShapeInfo.
    /// </summary>
    public ShapeInfo CreateShapeID(Transform parent, Vector3 position, int indexForm, BoosterTypeEnum boosterType)
    {
        BoosterInfo boosterInfo = BoosterInfoList.Find(info => info.BoosterType == boosterType);
        if (boosterInfo == null)
        {
            Debug.LogError("Not found booster " + boosterType);
            return null;
        }

        ShapeInfo shapePrefab = GetBoosterShapePrefab(boosterInfo);
        if (shapePrefab == null)
        {
            Debug.LogError("Booster shape prefab not found, type " + boosterType);
            return null;
        }

        ShapeInfo shapeInfo = Instantiate(shapePrefab, parent);
        shapeInfo.gameObject.SetActive(true);
        // Drawn above the parent's other children while it is dragged.
        shapeInfo.transform.SetAsLastSibling();
        shapeInfo.transform.position = position;
        SetBoosterSettings(shapeInfo, boosterInfo);

        CreatedLastShapeInfo = shapeInfo;
        shapeInfo.Init(true, indexForm);

        return shapeInfo;
    }

    /// <summary>
    /// Finds sapling data by BlockID; an unknown ID logs an error and returns null.
    /// </summary>
    public ShapeBlockSpawn GetShapeInfo(int blockID)
    {
        ShapeBlockSpawn shapeBlockInfo = FindSaplingInfo(blockID);
        if (shapeBlockInfo == null)
        {
            Debug.LogError("Not found shape id " + blockID);
        }

        return shapeBlockInfo;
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

    private ShapeBlockSpawn FindSaplingInfo(int blockID)
    {
        int index = saplingInfoList.FindIndex(info => info.BlockID == blockID);
        return index != -1 ? saplingInfoList[index] : null;
    }

    /// <summary>
    /// The sapling's own shapeBlock prefab, or else the fallback prefab with the same ShapeID.
    /// </summary>
    private ShapeInfo GetSaplingShapePrefab(ShapeBlockSpawn shapeBlockInfo)
    {
        if (shapeBlockInfo.shapeBlock != null)
        {
            ShapeInfo shapeInfo = shapeBlockInfo.shapeBlock.GetComponent<ShapeInfo>();
            if (shapeInfo != null)
            {
                return shapeInfo;
            }
        }

        return saplingShapePrefabs.Find(prefab => prefab != null && prefab.ShapeID == shapeBlockInfo.BlockID);
    }

    /// <summary>
    /// The booster's own BoosterBlock prefab, or else the fallback prefab of the same type.
    /// </summary>
    private ShapeInfo GetBoosterShapePrefab(BoosterInfo boosterInfo)
    {
        if (boosterInfo.BoosterBlock != null)
        {
            ShapeInfo shapeInfo = boosterInfo.BoosterBlock.GetComponent<ShapeInfo>();
            if (shapeInfo != null)
            {
                return shapeInfo;
            }
        }

        return boosterShapePrefabs.Find(prefab => prefab != null && prefab.BoosterType == boosterInfo.BoosterType);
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
        if (boosterInfo.BoosterSprite != null)
        {
            shapeInfo.BoosterSprite = boosterInfo.BoosterSprite;
        }
    }

    private void AddShelfShape(ShapeInfo shapeInfo)
    {
        // Saved placements and planted cells refer to shapes by ShapeID and read ShapeInfoList at
        // that index, so the data's BlockIDs must run 0, 1, 2, ... in list order.
        if (shapeInfo.ShapeID != ShapeInfoList.Count)
        {
            Debug.LogWarning("Shape " + shapeInfo.ShapeID + " is at index " + ShapeInfoList.Count + " of ShapeInfoList");
        }

        ShapeInfoList.Add(shapeInfo);
    }

    /// <summary>
    /// Removes the cards of an earlier fill, so filling again rebuilds the shelves from the
    /// current data.
    /// </summary>
    private void ClearShapeContainer()
    {
        for (int i = 0; i < ShapeInfoPrefabList.Count; i++)
        {
            if (ShapeInfoPrefabList[i] != null)
            {
                Destroy(ShapeInfoPrefabList[i].gameObject);
            }
        }

        for (int i = 0; i < boosterCardList.Count; i++)
        {
            if (boosterCardList[i] != null)
            {
                Destroy(boosterCardList[i].gameObject);
            }
        }

        ShapeInfoList.Clear();
        BoosterInfoList.Clear();
        ShapeInfoPrefabList.Clear();
        boosterCardList.Clear();
        saplingInfoList.Clear();
    }

    /// <summary>
    /// Pins each card to the container's top edge, one under the other, then sets the container
    /// height to padding + cards + gaps + padding.
    /// </summary>
    private void ArrangeCards(Transform container, List<RectTransform> cards)
    {
        if (cards.Count == 0)
        {
            return;
        }

        float offset = cardPadding;
        for (int i = 0; i < cards.Count; i++)
        {
            RectTransform card = cards[i];
            if (card == null)
            {
                continue;
            }

            float height = card.rect.height;
            card.anchorMin = new Vector2(card.anchorMin.x, 1f);
            card.anchorMax = new Vector2(card.anchorMax.x, 1f);
            card.pivot = new Vector2(card.pivot.x, 1f);
            card.sizeDelta = new Vector2(card.sizeDelta.x, height);
            card.anchoredPosition = new Vector2(card.anchoredPosition.x, -offset);

            offset += height;
            if (i < cards.Count - 1)
            {
                offset += cardSpacing;
            }
        }

        RectTransform content = container as RectTransform;
        if (content != null)
        {
            content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, offset + cardPadding);
        }
    }
}
