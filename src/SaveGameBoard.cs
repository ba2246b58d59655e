/*
 * Serializable data classes describing saved game boards: each board records its id, its field
 * type, the shapes placed on it with their ripening timers and occupied cells, and the state of
 * every cell, including garbage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
[CreateAssetMenu(fileName = "SaveGameBoardConfig", menuName = "Data/SaveGameBoardConfig")]
public class SaveGameBoardConfig : ScriptableObject
{
    /// <summary>
    /// PlayerData.LoadDefault replaces this list with an empty one and then uses that same list as
    /// its own.
    /// </summary>
    public List<SaveGameBoardInformation> SaveGameBoardInfo = new List<SaveGameBoardInformation>();
}

[Serializable]
public class SaveGameBoardInformation
{
    public int GameBoardId;
    public FieldTypeEnum FieldType;
    public List<SaveShapeInfo> GameShapeInfoList = new List<SaveShapeInfo>();
    public List<BlockAllMatrix> BlockAllMatrixList = new List<BlockAllMatrix>();
}

[Serializable]
public class SaveShapeInfo
{
    public int ShapeId;
    public int ShapeFormIndex; //своя форма фигуры
    public float CurrentRipeningTime;
    public float SpeedRipeningTime;
    /// <summary>
    /// Row and column pairs of the board cells this shape covers.
    /// </summary>
    public List<BlockMatrix> BlockMatrixList;
    public bool IsBoosterSaveInfo;
}
[Serializable]
public class BlockMatrix
{
    public int RowId;
    public int ColumnId;
}


[Serializable]
public class BlockAllMatrix
{
    public int RowId;
    public int ColumnId;
    public bool IsFilled;
    public int BlockId;
    public Sprite BlockSprite;
    public float BlockSpriteAlpha;
    public ShapeTypeEnum CurrentShapeType;
    public Vector2Int PosInPrefab;

    [Header("Настройки мусора")] public bool IsGarbage;
    public GarbageTypeEnum GarbageType;
    /// <summary>
    /// Garbage health is kept as text, like PlayerData's big-number values.
    /// </summary>
    public string GarbageCurrentHealth;
    public string GarbageDefaultHealth;
}
