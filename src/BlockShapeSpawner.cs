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
        List<RectTransform> saplingCards = new List<RectTransform>();
        List<RectTransform> boosterCards = new List<RectTransform>();

        foreach (ShapeBlockSpawn shapeBlockInfo in PlayerData.Instance.ShapeBlocks)
        {
            ShapeInfoPrefab card = Instantiate(saplingCardPrefab, SaplingContainer);
            card.gameObject.SetActive(true);

            ShapeInfo shapeInfo = Spawn(shapeBlockInfo.shapeBlock, card.ShapeSpawn, card.ShapeSpawn.position);
            SetSaplingSettings(shapeInfo, shapeBlockInfo);
            ShapeInfoList.Add(shapeInfo);
            ShapeInfoPrefabList.Add(card);

            // The shelf shape shows its first form without the planting animations; the card
            // then reads the sapling data through it.
            shapeInfo.Init(false, 0);
            card.CreateShape(shapeInfo);

            saplingCards.Add(card.transform as RectTransform);
        }

        for (int i = 0; i < PlayerData.Instance.BoosterInfoList.Count; i++)
        {
            BoosterInfo boosterInfo = PlayerData.Instance.BoosterInfoList[i];
            bool hasSlot = i < boosterCardSlots.Count;
            BoosterInformation card = Instantiate(boosterCardPrefab, hasSlot ? boosterCardSlots[i] : BoosterContainer);
            card.gameObject.SetActive(true);

            ShapeInfo shapeInfo = Spawn(boosterInfo.BoosterBlock, card.SpawnBooster, card.SpawnBooster.position);
            SetBoosterSettings(shapeInfo, boosterInfo);
            ShapeInfoList.Add(shapeInfo);
            BoosterInfoList.Add(boosterInfo);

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
