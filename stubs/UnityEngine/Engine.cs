// Stand-in for the game engine's player loop (UnityEngine): keeps the scene's objects, calls the
// scripts' messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, OnApplicationFocus),
// steps coroutines and Invoke timers, destroys objects at the end of the frame and clones
// hierarchies for Instantiate. The console player drives it with Engine.Frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly List<(MonoBehaviour mb, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        static int loading;
        /// <summary>Called once a frame after the scripts' Update, with the scaled and unscaled delta (tweens).</summary>
        public static event Action<float, float> AfterUpdate;
        internal static SceneManagement.Scene LoadingScene;
        internal static readonly SceneManagement.Scene DontDestroyScene = new SceneManagement.Scene(-1, "DontDestroyOnLoad");

        /// <summary>While loading, Awake and OnEnable wait until EndLoad, as when the engine reads a scene
        /// or a prefab: the serialized fields are all set before the scripts wake.</summary>
        public static void BeginLoad() => loading++;
        public static void EndLoad()
        {
            if (--loading > 0) return;
            var list = pendingAwake.ToList();
            pendingAwake.Clear();
            foreach (var mb in list) if (!mb.destroyed && mb.go.activeInHierarchy) Wake(mb);
        }

        /// <summary>Marks a hierarchy as a prefab asset: kept out of the scene and its lifecycle.</summary>
        public static void MakeAsset(GameObject go) { go.isAsset = true; Unroot(go); }

        internal static void Register(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void Unroot(GameObject go) => roots.Remove(go);
        internal static void MoveRootLast(GameObject go) { if (roots.Remove(go)) roots.Add(go); }
        internal static IEnumerable<GameObject> Roots() => roots.Where(r => !r.destroyed).ToList();

        /// <summary>Every live scene object, roots first then depth first in sibling order (draw order).</summary>
        public static IEnumerable<GameObject> AllObjects()
        {
            var list = new List<GameObject>();
            foreach (var r in Roots()) Walk(r.transform, list);
            return list;
        }
        static void Walk(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (var c in t.children.ToList()) Walk(c, list);
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (typeof(GameObject) == type) return AllObjects().Where(g => g.activeInHierarchy);
            return AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                .Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>();
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.go.activeInHierarchy)
            {
                if (loading > 0) pendingAwake.Add(mb);
                else Wake(mb);
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                CallMessage(mb, "Awake");
            }
            if (mb.enabledFlag && !mb.destroyed && mb.go.activeInHierarchy) CallMessage(mb, "OnEnable");
        }

        internal static void ActivateTree(GameObject go)
        {
            if (loading > 0)
            {
                foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(false)) if (!pendingAwake.Contains(mb)) pendingAwake.Add(mb);
                return;
            }
            foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(false)) if (!mb.destroyed && mb.go.activeInHierarchy) Wake(mb);
        }

        internal static void DeactivateTree(GameObject go)
        {
            foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(false))
            {
                mb.StopAllCoroutines();
                if (mb.awoken && mb.enabledFlag) CallMessage(mb, "OnDisable");
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methodCache[(type, name)] = m;
        }

        /// <summary>Calls a script message by name, as the engine does; exceptions are logged, not thrown.</summary>
        public static void CallMessage(object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return;
            try
            {
                var result = m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
                // Any message that returns an enumerator is started as a coroutine here, including
                // Update and LateUpdate, unlike Unity, which does this for Start but reports an
                // error when Update or LateUpdate is written as a coroutine.
                if (result is System.Collections.IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        static IEnumerable<MonoBehaviour> ActiveBehaviours()
            => AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().ToList())
                .Where(mb => !mb.destroyed && mb.enabledFlag && mb.awoken).ToList();

        /// <summary>Runs one frame of deltaTime seconds (unscaled).</summary>
        public static void Frame(float deltaTime)
        {
            WWW.PaceFrame(deltaTime);
            Time.Advance(deltaTime);
            Guard(UI.EventSystemCore.Process);
            foreach (var mb in ActiveBehaviours())
                if (!mb.started && !mb.destroyed && mb.isActiveAndEnabled) { mb.started = true; CallMessage(mb, "Start"); }
            foreach (var mb in ActiveBehaviours())
                if (mb.started && mb.isActiveAndEnabled) CallMessage(mb, "Update");
            // Only enabled scripts on active objects are listed, so a disabled script's coroutines
            // pause here until it is enabled again, unlike Unity, where disabling a script leaves
            // its coroutines running and only deactivating or destroying the object stops them.
            foreach (var mb in ActiveBehaviours())
                foreach (var co in mb.coroutines.ToList())
                    if (co.stepFrame != Time.frameCount && mb.isActiveAndEnabled) co.Step();
            foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(inv);
                if (!inv.mb.destroyed && inv.mb.go != null) CallMessage(inv.mb, inv.method);
            }
            Guard(() => AfterUpdate?.Invoke(Time.deltaTime, Time.unscaledDeltaTime));
            foreach (var mb in ActiveBehaviours())
                if (mb.started && mb.isActiveAndEnabled) CallMessage(mb, "LateUpdate");
            Guard(Canvas.ForceUpdateCanvases);
            foreach (var d in destroyQueue.Where(d => d.at <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            Input.EndFrame();
        }

        /// <summary>Runs engine-called script code; an exception is logged and the frame goes on, as in the engine.</summary>
        public static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Sends OnApplicationFocus to every active script.</summary>
        public static void Focus(bool focus)
        {
            foreach (var mb in ActiveBehaviours()) CallMessage(mb, "OnApplicationFocus", focus);
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float t) => invokes.Add((mb, method, Time.time + t));
        internal static void CancelInvokes(MonoBehaviour mb) => invokes.RemoveAll(i => i.mb == (object)mb);

        internal static void QueueDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) DeactivateTree(go);
                DestroyTree(go.transform);
                go.transform.parentTr?.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
                // refuses to destroy a Transform component, logs an error and leaves the object in
                // place.
                if (c is Transform) { DestroyNow(c.go); return; }
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    CancelInvokes(mb);
                    if (mb.awoken && mb.enabledFlag && mb.go.activeInHierarchy) CallMessage(mb, "OnDisable");
                    if (mb.awoken) CallMessage(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(Transform t)
        {
            foreach (var child in t.children.ToList()) DestroyTree(child);
            foreach (var c in t.go.components.ToList())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    CancelInvokes(mb);
                    if (mb.awoken) CallMessage(mb, "OnDestroy");
                }
                c.destroyed = true;
            }
            t.go.destroyed = true;
        }

        /// <summary>Unloads the current scene's objects (not DontDestroyOnLoad ones) and loads another.</summary>
        internal static void UnloadScene()
        {
            foreach (var r in Roots().Where(r => r.scene != DontDestroyScene).ToList()) DestroyNow(r);
        }

        internal static Object Clone(Object original, Transform parent)
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                Serialization.CopyFields(so, copy, new Dictionary<object, object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            BeginLoad();
            var clone = CloneTree(srcGo.transform, parent, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component src && !(src is Transform)) Serialization.CopyFields(src, pair.Value, map);
                else if (pair.Key is RectTransform srt) CopyRect(srt, (RectTransform)pair.Value);
            EndLoad();
            return original is GameObject ? clone : (Object)map[original];
        }

        static void CopyRect(RectTransform a, RectTransform b)
        {
            b.anchorMin = a.anchorMin; b.anchorMax = a.anchorMax; b.pivot = a.pivot; b.sizeDelta = a.sizeDelta; b.anchoredPosition3D = a.anchoredPosition3D;
        }

        static GameObject CloneTree(Transform src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.activeSelfFlag = src.gameObject.activeSelfFlag;
            go.tag = src.gameObject.tag;
            go.layer = src.gameObject.layer;
            map[src.gameObject] = go;
            map[src] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = src.localPosition;
            go.transform.localRotation = src.localRotation;
            go.transform.localScale = src.localScale;
            foreach (var c in src.gameObject.components.Skip(1))
            {
                var cc = go.AddComponentInternal(c.GetType());
                if (c is Behaviour b) ((Behaviour)cc).enabledFlag = b.enabledFlag;
                map[c] = cc;
                if (cc is MonoBehaviour && go.activeInHierarchy) pendingAwake.Add((MonoBehaviour)cc);
            }
            foreach (var child in src.children.ToList()) CloneTree(child, go.transform, map);
            return go;
        }
    }
}
