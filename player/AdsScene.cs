// The ads objects of scene 0 and the ads test screen (scene 1), built as the engine would load them.
//
// Layout of the ads objects, chosen to suit what the scripts do:
// - "AdsController" is one root that AdsController keeps across scene loads, so everything the
//   controller points at (its settings, providers, ad canvases and dummy panels) are its children
//   and persist with it. The downloader (GMADownloader) sits on that same root object: the own ads
//   provider hides every active root except its own object and the downloader's while its ad is up,
//   so the root holding the ad canvas must be the downloader's object to stay visible.
// - "AutoBanner" and "FBInitializer" are roots of their own; each keeps itself across loads.
// - A scene loaded while the ads objects persist from an earlier scene builds them again no more
//   (the engine would load duplicates that destroy themselves; this skips that step), and the kept
//   ones are moved after the new scene's roots, as their canvases' sorting order would draw them.
// - Built after the scene's own UI (scene 0 calls BuildAdsObjects after its build), for the same reason.
// - The canvases are laid out at their scalers' reference resolution (1080x1920), as saved; the
//   scalers size them to the screen and the anchors adapt the layout.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static partial void BuildAdsObjects() => BuildAdsObjectsOnce(false);

        /// <summary>Builds the ads objects unless they persist from an earlier scene; returns whether it built them.</summary>
        static bool BuildAdsObjectsOnce(bool enableLogs)
        {
            var kept = Engine.AllObjects().FirstOrDefault(g => g.GetComponent<AdsController>() != null);
            if (kept != null)
            {
                // The stand-in draws and hits roots in their order, not by canvas sortingOrder: the
                // kept ad canvases go after the new scene's roots, as their sorting order puts them.
                kept.transform.root.SetAsLastSibling();
                return false;
            }
            float w = Reference.x, h = Reference.y;

            var root = new GameObject("AdsController");
            var controller = root.AddComponent<AdsController>();
            root.AddComponent<GMADownloader>();
            controller.enableLogs = enableLogs;

            // Settings: defaults as the inspector holds them (the same lists the ads server sends),
            // kept when the download fails.
            var settings = new GameObject("AdsSettings").AddComponent<AdsSettings>();
            settings.transform.SetParent(root.transform, false);
            settings.adsSettingsURL = options.AdsUrl ?? "";
            settings.showAdsOnLoad = true;
            settings.scenesList = new List<string> { "Game", "AdsTest", "NumbersTest" };
            settings.showAds = new List<bool> { false, false, false };
            settings.showTopBanner = new List<bool> { true, true, false };
            controller.adsSettings = settings;

            // Network ads provider on the stand-in SDK (the chance key follows the object name).
            var admob = new GameObject("AdmobAdsProvider").AddComponent<AdmobAdsProvider>();
            admob.transform.SetParent(root.transform, false);
            admob.provider = "AdmobAdsProvider";
            admob.appId = "ca-app-pub-0000000000000000~0000000000";
            admob.chance = 50;
            admob.onEven = true;
            admob.onOdd = true;

            // Own ads provider and its full-screen ad canvas.
            var own = new GameObject("OwnAdsProvider").AddComponent<OwnAdsProvider>();
            own.transform.SetParent(root.transform, false);
            own.provider = "OwnAdsProvider";
            own.verticalImageURL = options.AdsImageUrl ?? "";
            own.horizontalImageURL = options.AdsImageUrl ?? "";
            Ui.Set(own, "gameUrl", "https://example.com/farm-game");
            own.chance = 50;
            own.onEven = true;
            own.onOdd = true;

            var adCanvas = Overlay("OwnAdsCanvas", root.transform, 200);
            adCanvas.gameObject.SetActive(false);
            Anchor(Ui.Image("OwnAdBackground", adCanvas.transform, 0, 0, w, h, Art.Sprite("ad-background"), true), 0, 0, 1, 1);
            own.imgVertical = Anchor(Ui.Image("OwnAdVerticalImage", adCanvas.transform, 0, 0, w, h), 0, 0, 1, 1);
            own.imgHorizontal = Anchor(Ui.Image("OwnAdHorizontalImage", adCanvas.transform, 0, 0, w, h), 0, 0, 1, 1);
            own.imgVertical.gameObject.SetActive(false);
            own.imgHorizontal.gameObject.SetActive(false);
            own.adCanvas = adCanvas;
            Pin(Label(Ui.Button("OwnAdGoToUrlButton", adCanvas.transform, 0, -h / 2 + 200, 600, 160, own.GoToUrl), "Play now"), 0.5f, 0);
            Pin(Label(Ui.Button("OwnAdCloseButton", adCanvas.transform, w / 2 - 90, h / 2 - 90, 120, 120, own.Close), "X"), 1, 1);

            controller.providers = new List<AdsProvider> { admob, own };

            // Dummy ad panels, shown when no provider can serve a request.
            var dummies = Overlay("DummyAdsCanvas", root.transform, 210);
            controller.dummyads = dummies.gameObject;
            controller.banner = Anchor(Dummy("DummyBanner", dummies.transform, 0, -h / 2 + 100, w, 200, controller), 0, 0, 1, 0);
            controller.fullbanner = Anchor(Dummy("DummyFullscreen", dummies.transform, 0, 0, w, h, controller), 0, 0, 1, 1);

            new GameObject("AutoBanner").AddComponent<AutoBanner>();
            new GameObject("FBInitializer").AddComponent<FBInitializer>();
            return true;
        }

        /// <summary>The canvas size the scenes' scalers refer to (their default), in which the ads canvases are laid out.</summary>
        static readonly Vector2 Reference = new Vector2(1080, 1920);

        /// <summary>A screen-filling canvas under a plain (non-UI) parent at the origin, drawn above the scene's UI.</summary>
        static Canvas Overlay(string name, Transform parent, int sortingOrder)
        {
            var go = Ui.Node(name, parent, Reference.x / 2, Reference.y / 2, Reference.x, Reference.y);
            var canvas = go.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.overrideSorting = true;
            canvas.sortingOrder = sortingOrder;
            var scaler = go.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            go.AddComponent<GraphicRaycaster>();
            return canvas;
        }

        /// <summary>A hidden dummy ad panel (blocking the input under it) with its countdown and Close button.</summary>
        static DummyAd Dummy(string name, Transform parent, float x, float y, float w, float h, AdsController controller)
        {
            var panel = Ui.Image(name, parent, x, y, w, h, Art.Sprite("dummy-ad"), true);
            var ad = panel.gameObject.AddComponent<DummyAd>();
            Anchor(Ui.Text(name + "Label", panel.transform, -w / 4, 0, w / 2, 100, "Advertisement"), 0, 0.5f, 0.5f, 0.5f);
            ad.lblTimer = Pin(Ui.Text(name + "Timer", panel.transform, w / 4 - 100, 0, 150, 100), 0.75f, 0.5f);
            ad.lblTimer.gameObject.SetActive(false);
            float side = Mathf.Min(120, h - 20);
            Pin(Label(Ui.Button(name + "CloseButton", panel.transform, w / 2 - side / 2 - 20, h / 2 - side / 2 - 10, side, side, ad.Close), "X"), 1, 1);
            ad.onClose.AddListener(controller.DummyAdClosed);
            panel.gameObject.SetActive(false);
            return ad;
        }

        static Button Label(Button b, string text)
        {
            var rt = (RectTransform)b.transform;
            Ui.Text(b.name + "Label", b.transform, 0, 0, rt.sizeDelta.x, rt.sizeDelta.y, text);
            return b;
        }

        static Dropdown MakeDropdown(string name, Transform parent, float x, float y, UnityEngine.Events.UnityAction onChanged)
        {
            var img = Ui.Image(name, parent, x, y, 800, 110, Art.Sprite("dropdown"), true);
            var dd = img.gameObject.AddComponent<Dropdown>();
            dd.targetGraphic = img;
            dd.captionText = Ui.Text(name + "Label", img.transform, 0, 0, 760, 100);
            // The list template the engine's dropdown opens: hidden, with its item label.
            var template = Ui.Node(name + "Template", img.transform, 0, -300, 800, 400);
            dd.itemText = Ui.Text(name + "ItemLabel", template.transform, 0, 0, 760, 100);
            template.SetActive(false);
            dd.onValueChanged.AddListener(_ => onChanged());
            return dd;
        }

        static partial void BuildAdsTestScene()
        {
            float w = Reference.x, h = Reference.y;

            var cam = new GameObject("AdsTestCamera").AddComponent<Camera>();
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);

            var canvasGo = Ui.Node("AdsTestCanvas", null, w / 2, h / 2, w, h);
            canvasGo.AddComponent<Canvas>();
            canvasGo.AddComponent<CanvasScaler>().uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            canvasGo.AddComponent<GraphicRaycaster>();
            var c = canvasGo.transform;

            var control = new GameObject("AdsTestControl").AddComponent<ControlScript>();
            // The controls keep their distance to the top; the consoles fill the rest.
            Anchor(Ui.Text("AdsTestTitle", c, 0, h / 2 - 100, w - 100, 100, "Ads test"), 0, 1, 1, 1);
            control.adsProvider = Pin(MakeDropdown("ProviderDropdown", c, 0, h / 2 - 250, control.AdsProviderSelected), 0.5f, 1);
            control.adType = Pin(MakeDropdown("AdTypeDropdown", c, 0, h / 2 - 400, control.AdTypeSelected), 0.5f, 1);
            control.lblReady = Pin(Ui.Text("ReadyLabel", c, 0, h / 2 - 530, 600, 100), 0.5f, 1);
            Pin(Label(Ui.Button("ShowAdButton", c, 0, h / 2 - 670, 600, 130, control.ShowAd), "Show ad"), 0.5f, 1);
            Pin(Label(Ui.Button("LoadGameButton", c, -270, h / 2 - 830, 500, 130, () => control.LoadScene(0)), "Game"), 0.5f, 1);
            Pin(Label(Ui.Button("LoadNumbersTestButton", c, 270, h / 2 - 830, 500, 130, () => control.LoadScene(2)), "Numbers test"), 0.5f, 1);

            // The two consoles: Logger finds its Text by the Console tag, GMALogger has its own.
            float consoleTop = h / 2 - 930, consoleH = h - 930 - 40;
            var loggerConsole = Anchor(Ui.Text("LoggerConsole", c, -w / 4, consoleTop - consoleH / 2, w / 2 - 40, consoleH), 0, 0, 0.5f, 1);
            loggerConsole.fontSize = 22;
            loggerConsole.tag = "Console";
            new GameObject("Logger").AddComponent<Logger>().console = loggerConsole;
            var gmaConsole = Anchor(Ui.Text("GMALoggerConsole", c, w / 4, consoleTop - consoleH / 2, w / 2 - 40, consoleH), 0.5f, 0, 1, 1);
            gmaConsole.fontSize = 22;
            new GameObject("GMALogger").AddComponent<GMALogger>().console = gmaConsole;

            // Last, so that the ad canvases come after this screen's UI (see BuildAdsObjectsOnce).
            BuildAdsObjectsOnce(true);
        }
    }
}
