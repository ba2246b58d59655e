/*
 * Asset holding field descriptions that are looked up by type or by id. An unmatched key returns
 * the first entry, and an empty list makes either lookup throw.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "FieldConfig", menuName = "Data/FieldConfig")]
public class FieldConfig : ScriptableObject
{
    public List<FieldInformation> FieldInfoList = new List<FieldInformation>();

    public FieldInformation GetFieldInfo(FieldTypeEnum type)
    {
        var index = FieldInfoList.FindIndex(info => info.FieldType == type);
        return index != -1 ? FieldInfoList[index] : FieldInfoList[0];
    }

    public FieldInformation GetFieldInfo(int id)
    {
        var index = FieldInfoList.FindIndex(info => info.FieldId == id);
        return index != -1 ? FieldInfoList[index] : FieldInfoList[0];
    }
}
