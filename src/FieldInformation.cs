/*
 * Serializable record pairing a field type and id with its sprites and garbage config.
 */
using UnityEngine;

[System.Serializable]
public class FieldInformation
{
    public FieldTypeEnum FieldType;
    public int FieldId;
    public Sprite FiedSprite;
    public Sprite TileSprite;
    public Sprite CellSprite;
    public GarbageConfig GarbageConfig;
}
