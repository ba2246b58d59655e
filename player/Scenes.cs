// The player's scenes by build index: 0 the game, 1 the ads test screen, 2 the numbers test.
// Each is built in code as the engine would load it: all serialized fields are set before the
// scripts wake (Engine.BeginLoad/EndLoad around the build).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The project's assets (configs and prefabs), for the editor's menu items.</summary>
        public static readonly List<Object> Assets = new List<Object>();
        static Options options;

        public static void Register(Options o)
        {
            options = o;
            GameAssets.Build();
            SceneManager.Register(0, "Game", BuildGame);
            SceneManager.Register(1, "AdsTest", BuildAdsTest);
            SceneManager.Register(2, "NumbersTest", BuildNumbersTest);
        }

        static void BuildNumbersTest()
        {
            var go = new GameObject("Test");
            go.AddComponent<Test>().bigInt = new Numerics.UnityBigInteger("1000");
        }

        static partial void BuildGameScene();
        static partial void BuildAdsObjects();
        static partial void BuildAdsTestScene();

        static void BuildGame()
        {
            BuildGameScene();
            BuildAdsObjects();
            if (options.NoAds) Object.FindObjectOfType<AdsController>().NoAds();   // as the game does once ads are off: no banner
        }
        static void BuildAdsTest() => BuildAdsTestScene();
    }
}
