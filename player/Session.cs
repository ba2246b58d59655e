// The player's session: sets up the engine stand-in, loads the scene and carries out the typed
// commands (wait, down/move/up, tap, drag, click, select, scroll, key, menu, focus, screen, quit).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public class Session
    {
        public const float FrameTime = 1f / 30f;
        readonly Options options;
        readonly TextWriter output;
        public bool Quitted { get; private set; }

        public Session(Options options, TextWriter output)
        {
            this.options = options;
            this.output = output;
        }

        public void Start()
        {
            Screen.width = options.Width;
            Screen.height = options.Height;
            if (!string.IsNullOrEmpty(options.Data)) Application.persistentDataPath = Path.GetFullPath(options.Data);
            Directory.CreateDirectory(Application.persistentDataPath);
            Scenes.Register(options);
            SceneManager.LoadScene(options.Scene);
            Engine.Frame(FrameTime);
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(FrameTime); }

        /// <summary>Runs one typed command; unknown or malformed commands are reported, not thrown.</summary>
        public void Execute(string line)
        {
            var a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0 || a[0].StartsWith("#")) return;
            try
            {
                switch (a[0])
                {
                    case "wait": Frames(Math.Max(1, (int)Math.Round(F(a[1]) / FrameTime))); break;
                    case "down": Input.PointerDown(new Vector2(F(a[1]), F(a[2]))); Frames(1); break;
                    case "move": Input.PointerMove(new Vector2(F(a[1]), F(a[2]))); Frames(1); break;
                    case "up": Input.PointerUp(); Frames(1); break;
                    case "tap":
                        Input.PointerDown(new Vector2(F(a[1]), F(a[2]))); Frames(1);
                        Input.PointerUp(); Frames(1);
                        break;
                    case "drag": Drag(F(a[1]), F(a[2]), F(a[3]), F(a[4])); break;
                    case "click":
                        var button = Engine.AllObjects().Where(g => g.name == a[1] && g.activeInHierarchy).Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null);
                        if (button == null) output.WriteLine("no active button " + a[1]);
                        else if (EventSystemCore.RaycastTop(((RectTransform)button.transform).WorldRect.center)?.GetComponentInParent<Button>() != button) output.WriteLine("button " + a[1] + " is covered");
                        else if (!button.IsInteractable()) output.WriteLine("button " + a[1] + " is not interactable");
                        else Engine.Guard(() => button.Press());
                        Frames(1);
                        break;
                    case "select":
                        var dropdown = Find(a[1])?.GetComponent<Dropdown>();
                        if (dropdown == null) output.WriteLine("no active dropdown " + a[1]);
                        else Engine.Guard(() => dropdown.value = int.Parse(a[2]));
                        Frames(1);
                        break;
                    case "scroll":
                        var scroll = Find(a[1])?.GetComponentInChildren<ScrollRect>();
                        if (scroll == null) output.WriteLine("no active scroll view " + a[1]);
                        else { scroll.verticalNormalizedPosition = F(a[2]); scroll.velocity = Vector2.zero; }
                        Frames(1);
                        break;
                    case "key":
                        Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true));
                        Frames(1);
                        break;
                    case "menu": Menu(a[1], string.Join(" ", a.Skip(2))); Frames(1); break;
                    case "focus": Engine.Focus(a[1] == "on"); Frames(1); break;
                    case "screen": ScreenText.Print(output, a.Length > 1 ? a[1] : null); break;
                    case "quit":
                        Engine.Focus(false);
                        PlayerPrefs.Save();   // the engine writes the prefs when the application quits
                        Quitted = true;
                        break;
                    default: output.WriteLine("unknown command " + a[0]); break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                output.WriteLine("bad command: " + line.Trim());
            }
            output.Flush();
        }

        static GameObject Find(string name) => Engine.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>Press, hold for a moment, move in steps and release, as a finger would.</summary>
        void Drag(float x1, float y1, float x2, float y2)
        {
            Input.PointerDown(new Vector2(x1, y1));
            Frames(8);
            const int steps = 10;
            for (int i = 1; i <= steps; i++)
            {
                Input.PointerMove(new Vector2(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps));
                Frames(1);
            }
            Frames(2);
            Input.PointerUp();
            Frames(2);
        }

        /// <summary>Runs a [ContextMenu] item of a scene object or of an asset, as the editor's inspector offers.</summary>
        void Menu(string objectName, string item)
        {
            var targets = Engine.AllObjects().SelectMany(g => g.GetComponents<MonoBehaviour>())
                .Where(c => c.name == objectName || c.GetType().Name == objectName).Cast<object>()
                .Concat(Scenes.Assets.Where(x => x.name == objectName || x.GetType().Name == objectName));
            foreach (var target in targets)
            {
                var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.GetCustomAttributes<ContextMenu>().Any(c => c.menuItem == item));
                if (method == null) continue;
                try { method.Invoke(target, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                return;
            }
            output.WriteLine("no menu item " + item + " on " + objectName);
        }
    }
}
