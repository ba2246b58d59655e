/*
 * Keeps a list of garbage descriptions as a Unity asset and returns one entry, either at random or
 * by type. Both lookups return null when the list is empty, and the type lookup also returns null
 * when no entry has that type.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "GarbageConfig", menuName = "Data/GarbageConfig")]
public class GarbageConfig : ScriptableObject {
    public List<GarbageInformation> GarbageInfoList;

    public GarbageInformation GetRandomGarbage() {
        if(GarbageInfoList.Count < 1)
            return null;

        // The integer overload of Random.Range excludes the upper bound, so with 3 entries the
        // index is 0, 1 or 2.
        int randomType = Random.Range(0, GarbageInfoList.Count);

        return GarbageInfoList[randomType];
    }

    public GarbageInformation GetGarbage(GarbageTypeEnum type) {
        if (GarbageInfoList.Count < 1)
            return null;

        // FindIndex returns the first match, so when two entries share a type only the earlier one
        // is ever returned.
        var index = GarbageInfoList.FindIndex((info) => info.GargabeType == type);

        if (index != -1) {
            return GarbageInfoList[index];
        }

        return null;
    }
}

[System.Serializable]
public class GarbageInformation {
    public GarbageTypeEnum GargabeType;
    public Sprite GarbageSprite;
    /// <summary>
    /// Health values are kept as decimal strings and parsed into UnityBigInteger by the code that
    /// reads them.
    /// </summary>
    public string DefaultHealth;
    public string CurrentHealth;
    public int SpawnCount;
    public ParticleSystem StonesParticle;
    public ParticleSystem GrassParticle;
    public GarbageDirtTypeEnum[] GarbageDirtTypes;
}
