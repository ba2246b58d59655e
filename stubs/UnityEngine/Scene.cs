// Stand-in for the game engine's (UnityEngine) scene-side components: Input (fed by the console
// player), Camera (orthographic), Canvas, Physics2D point hits on BoxCollider2D, Animator
// (records triggers and bools), ParticleSystem (counts emits), audio (sounds printed), and the WWW download.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch { public Vector2 position; public TouchPhase phase; }

    public static class Input
    {
        static bool held, down, up;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; private set; }
        public static bool touchSupported => false;
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>Pointer feed from the console player (screen pixels, origin bottom-left).</summary>
        public static void PointerDown(Vector2 p) { mousePosition = p; held = true; down = true; }
        public static void PointerMove(Vector2 p) => mousePosition = p;
        public static void PointerUp() { held = false; up = true; }
        public static void PressKey(KeyCode key) => keysDown.Add(key);
        internal static bool PointerWentDown => down;
        internal static bool PointerWentUp => up;
        internal static void EndFrame() { down = false; up = false; keysDown.Clear(); }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;

        float UnitsPerPixel => orthographicSize * 2f / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel + c.x, (p.y - Screen.height / 2f) * UnitsPerPixel + c.y, p.z + c.z);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    /// <summary>A UI root; its RectTransform holds the screen (sized by its CanvasScaler, if any).</summary>
    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public int sortingOrder;
        public bool overrideSorting;
        /// <summary>The canvases' update: the layout groups lay out (the engine also runs it before each frame is drawn).</summary>
        public static void ForceUpdateCanvases() => UI.VerticalLayoutGroup.LayOutAll();
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        internal virtual Rect WorldBounds => new Rect(transform.position.x, transform.position.y, 0, 0);
    }

    public class BoxCollider2D : Collider2D
    {
        /// <summary>Zero size takes the RectTransform's rect, as an auto-sized UI collider.</summary>
        public Vector2 size;
        internal override Rect WorldBounds
        {
            get
            {
                if (size.x == 0 && size.y == 0 && transform is RectTransform rt) return rt.WorldRect;
                var s = transform.lossyScale;
                var c = transform.TransformPoint(offset);
                return new Rect(c.x - size.x * Mathf.Abs(s.x) / 2, c.y - size.y * Mathf.Abs(s.y) / 2, size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y));
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>Point test: the topmost (last drawn) enabled collider whose box holds the origin.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            var hit = Engine.AllObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled && c.WorldBounds.Contains(origin)).LastOrDefault();
            return new RaycastHit2D { collider = hit };
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>Triggers set, in order, and the last value of each bool (the player prints them).</summary>
        public readonly List<string> Triggers = new List<string>();
        public readonly Dictionary<string, bool> Bools = new Dictionary<string, bool>();
        public void SetTrigger(string name) => Triggers.Add(name);
        public void SetBool(string name, bool value) => Bools[name] = value;
    }

    public class ParticleSystem : Component
    {
        /// <summary>Particles emitted so far (no renderer here).</summary>
        public int EmittedCount;
        public void Emit(int count) => EmittedCount += count;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public class MeshRenderer : Renderer { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public void Play() => Heard(clip);
        public void PlayOneShot(AudioClip c) => Heard(c);
        /// <summary>No speaker here: each sound played is printed with its clip's name.</summary>
        static void Heard(AudioClip c) { if (c != null) Console.WriteLine("[sound] " + c.name); }
    }

    public static class AudioListener
    {
        public static float volume = 1;
        public static bool pause;
    }

    /// <summary>A real HTTP GET through HttpClient, started at once and polled like the engine's.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        System.Threading.Tasks.Task task;
        byte[] data;
        long received, total = -1;
        public string url { get; }
        public string error { get; private set; }

        static readonly List<System.Threading.Tasks.Task> pending = new List<System.Threading.Tasks.Task>();

        /// <summary>Frames run faster than real time here; while downloads are on their way a frame
        /// takes up to its real length, so a download answers within the frames that wait for it.</summary>
        internal static void PaceFrame(float seconds)
        {
            pending.RemoveAll(t => t.IsCompleted);
            if (pending.Count > 0) System.Threading.Tasks.Task.WaitAll(pending.ToArray(), TimeSpan.FromSeconds(seconds));
        }

        public WWW(string url)
        {
            this.url = url;
            pending.Add(task = System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    using var resp = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                    total = resp.Content.Headers.ContentLength ?? -1;
                    using var stream = await resp.Content.ReadAsStreamAsync();
                    var ms = new System.IO.MemoryStream();
                    var buf = new byte[8192];
                    int n;
                    while ((n = await stream.ReadAsync(buf, 0, buf.Length)) > 0) { ms.Write(buf, 0, n); received += n; }
                    data = ms.ToArray();
                    if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
                catch (Exception e) { error = e.InnerException?.Message ?? e.Message; data = new byte[0]; }
            }));
        }

        public bool isDone => task.IsCompleted;
        public float progress => isDone ? 1f : total > 0 ? (float)received / total : 0f;
        public byte[] bytes => isDone ? data : new byte[0];
        public string text => isDone && data != null ? System.Text.Encoding.UTF8.GetString(data) : "";
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2) { name = url };
                if (isDone) t.LoadImage(data);
                return t;
            }
        }
        public void Dispose() { }
    }
}
