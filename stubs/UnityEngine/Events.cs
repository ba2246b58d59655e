// Stand-in for the game engine's UnityEngine.Events (UnityEvent and UnityAction: listener lists
// invoked in the order they were added), UnityEngine.SceneManagement (scenes by build index,
// LoadScene, sceneLoaded) and the UnityEngine.Networking namespace.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
    }
}

namespace UnityEngine.SceneManagement
{
    using UnityEngine.Events;
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; }
        public string name { get; }
        public Scene(int buildIndex, string name) { this.buildIndex = buildIndex; this.name = name; }
        /// <summary>
        /// Equal here when build index and name match, so a reloaded scene equals the earlier one;
        /// the engine compares a handle that is new for each load.
        /// </summary>
        public static bool operator ==(Scene a, Scene b) => a.buildIndex == b.buildIndex && a.name == b.name;
        public static bool operator !=(Scene a, Scene b) => !(a == b);
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => buildIndex;
    }

    /// <summary>Scenes by build index; the console player registers how each one is built.</summary>
    public static class SceneManager
    {
        static readonly Dictionary<int, (string name, System.Action build)> scenes = new Dictionary<int, (string, System.Action)>();
        static Scene active;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void Register(int buildIndex, string name, System.Action build) => scenes[buildIndex] = (name, build);

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            foreach (var s in scenes) if (s.Value.name == sceneName) { LoadScene(s.Key); return; }
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
        }

        /// <summary>
        /// Loads at once: the new scene is built and sceneLoaded fires before this returns, while
        /// the engine completes the load in the next frame.
        /// </summary>
        public static void LoadScene(int buildIndex)
        {
            if (!scenes.TryGetValue(buildIndex, out var s))
            {
                Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded");
                return;
            }
            Engine.UnloadScene();
            active = new Scene(buildIndex, s.name);
            Engine.LoadingScene = active;
            Engine.BeginLoad();
            s.build();
            Engine.EndLoad();
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine.Networking
{
    // The ads scripts import this namespace; the downloads themselves go through UnityEngine.WWW.
    internal static class NetworkingNamespace { }
}
