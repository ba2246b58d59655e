// The game's assets, built in code as the project ships them: the configs loaded by name
// (ShapeBlockList, HoeConfig, GarbageConfig, SaveGameBoardConfig), the FieldConfig, and the
// prefabs they point at. Built once, in a fixed order, before the first scene loads, so that
// instance ids (which the save file refers to) are the same on every start.
using UnityEngine;

namespace Player
{
    public static partial class GameAssets
    {
        public static GameBoard BoardPrefab;
        public static ShapeInfoPrefab SaplingCardPrefab;
        public static BoosterInformation BoosterCardPrefab;
        public static ShapeBlockList ShapeBlockList;
        public static HoeConfig HoeConfig;
        public static GarbageConfig GarbageConfig;
        public static SaveGameBoardConfig SaveGameBoardConfig;
        public static FieldConfig FieldConfig;
        static bool built;

        public static void Build()
        {
            if (built) return;
            built = true;
            BuildAll();
        }

        static partial void BuildAll();

        /// <summary>Registers an asset under its Resources name and for the editor's menu.</summary>
        static T Asset<T>(T asset, string name) where T : Object
        {
            asset.name = name;
            Resources.Register(name, asset);
            Scenes.Assets.Add(asset);
            return asset;
        }
    }
}
