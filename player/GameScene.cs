// Scene 0, the game, built in code as the engine would load it from the scene file: the camera,
// one screen-space canvas holding all of the UI, the managers, the fields scroll view with the
// first field already in it, the toolbar with its shelves and the hoe panel, the HUD with the
// timed offers, the screens of the screen manager, the tutorial hand, the cockroach and the
// leftover menu popups. Every serialized field is set here, before the scripts wake (the scene
// manager wraps the build in Engine.BeginLoad/EndLoad). World units are screen pixels.
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.MenuGui.MainGuiMenu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        // Placement in canvas units from the canvas' bottom-left corner: the helpers of Ui place
        // by the parent's centre, these by the point of the new object's centre. The scene is laid
        // out on the canvas at its reference resolution (1080x1920, where a canvas unit is a screen
        // pixel), as it was saved; the canvas scaler then sizes the canvas to the screen and the
        // anchors (Pin, Anchor) adapt the layout to it.
        static RectTransform canvasRt;
        /// <summary>
        /// Canvas width and height in canvas units, read once the canvas has been sized to the
        /// reference resolution. Rel and every layout number below depend on them, so no *At helper
        /// may run before they are set.
        /// </summary>
        static float W, H;

        /// <summary>
        /// Converts a point measured from the canvas' bottom-left corner into an offset from the
        /// parent's centre. c is the parent's centre in canvas space, and removing W/2,H/2 moves
        /// the point's origin to the canvas centre. For example, the HUD's centre is at y 1780, so
        /// c.y is 820; hudRow1 (1860) then gives 1860 - 960 - 820 = 80, or 80 above the HUD's
        /// centre. The parent must be a RectTransform, or the cast throws.
        /// </summary>
        static Vector2 Rel(Transform parent, float sx, float sy)
        {
            // Measured from the parent's current rect, so the parent must already be placed and
            // sized when its children are laid out.
            var c = canvasRt.InverseTransformPoint(((RectTransform)parent).WorldRect.center);
            // With the canvas itself as parent, c is zero, so the canvas point (540, 960) maps to
            // (0, 0).
            return new Vector2(sx - W / 2f - c.x, sy - H / 2f - c.y);
        }

        /// <summary>Moves the anchors to a part of the parent (x0,y0 to x1,y1, each 0..1), keeping the object's rect where it is.</summary>
        static T Anchor<T>(T c, float x0, float y0, float x1, float y1) where T : Component
        {
            // Both casts throw unless the object and its parent are UI nodes.
            var rt = (RectTransform)c.transform;
            var pr = ((RectTransform)rt.parent).rect;
            // Position and size are saved before the anchors move, because changing anchors
            // changes what anchoredPosition and sizeDelta mean.
            var p = rt.localPosition;
            var size = rt.rect.size;
            rt.anchorMin = new Vector2(x0, y0);
            rt.anchorMax = new Vector2(x1, y1);
            // With stretched anchors the rect size is the parent's anchored span plus sizeDelta,
            // so the span is taken off. For the toolbar, anchors x 0..1 on a 1080-wide canvas give
            // sizeDelta.x = 1080 - 1080 = 0, and anchors y 0..0 keep sizeDelta.y at its full 680.
            rt.sizeDelta = size - new Vector2(pr.width * (x1 - x0), pr.height * (y1 - y0));
            // Putting the local position back undoes any shift from the new anchors, so the object
            // stays where the layout put it.
            rt.localPosition = p;
            return c;
        }

        /// <summary>Moves the anchors to a point of the parent (0..1), keeping the object where it is.</summary>
        static T Pin<T>(T c, float ax, float ay) where T : Component => Anchor(c, ax, ay, ax, ay);

        /// <summary>
        /// The *At helpers take canvas coordinates and pass the parent-relative offset from Rel to
        /// the matching Ui helper, with the same size.
        /// </summary>
        static GameObject NodeAt(string name, Transform parent, float sx, float sy, float w, float h)
        {
            var p = Rel(parent, sx, sy);
            return Ui.Node(name, parent, p.x, p.y, w, h);
        }

        /// <summary>
        /// With no sprite name no sprite is looked up. Images do not catch presses unless raycast
        /// is asked for, so decoration does not block the controls under it.
        /// </summary>
        static Image ImageAt(string name, Transform parent, float sx, float sy, float w, float h, string sprite = null, bool raycast = false)
        {
            var p = Rel(parent, sx, sy);
            return Ui.Image(name, parent, p.x, p.y, w, h, sprite == null ? null : Art.Sprite(sprite), raycast);
        }

        static Image BarAt(string name, Transform parent, float sx, float sy, float w, float h)
        {
            var p = Rel(parent, sx, sy);
            return Ui.Bar(name, parent, p.x, p.y, w, h);
        }

        /// <summary>
        /// Every text made here is centred and uses size 40 unless a size is given.
        /// </summary>
        static Text TextAt(string name, Transform parent, float sx, float sy, float w, float h, string text = "", string term = null, int size = 40)
        {
            var p = Rel(parent, sx, sy);
            var t = Ui.Text(name, parent, p.x, p.y, w, h, text, term);
            t.fontSize = size;
            t.alignment = TextAnchor.MiddleCenter;
            return t;
        }

        /// <summary>
        /// onClick may be null; several buttons get their listener later, such as the pause button,
        /// or none here.
        /// </summary>
        static Button ButtonAt(string name, Transform parent, float sx, float sy, float w, float h, UnityEngine.Events.UnityAction onClick = null, string term = null, string text = null)
        {
            var p = Rel(parent, sx, sy);
            var b = Ui.Button(name, parent, p.x, p.y, w, h, onClick, term);
            // A term is left to Ui.Button. A plain label filling the button is added only for
            // literal text given without a term, such as the language buttons and "Menu".
            if (term == null && text != null) Ui.Text(name + "Label", b.transform, 0, 0, w, h, text).alignment = TextAnchor.MiddleCenter;
            return b;
        }

        /// <summary>A full-screen layer under the canvas (drawing order follows creation order).</summary>
        static Transform Layer(string name, Transform canvas) => Ui.Fill(name, canvas).transform;

        /// <summary>A holder that keeps an animator and shows or hides its target as the animation clips would.</summary>
        static Animator Clip(GameObject holder, GameObject target)
        {
            // The animator sits on the holder, not on the target, so the holder stays active and
            // keeps receiving triggers while the target is hidden.
            var animator = holder.AddComponent<Animator>();
            var showHide = holder.AddComponent<AnimatorShowHide>();
            showHide.Animator = animator;
            showHide.Target = target;
            return animator;
        }

        /// <summary>
        /// Each placement below is in canvas units on the 1080x1920 layout. Anchors set with Pin
        /// and Anchor adapt it when the canvas is resized.
        /// </summary>
        static partial void BuildGameScene()
        {
            // Screen pixels are used only for the camera; the UI below works in canvas units.
            float SW = Screen.width, SH = Screen.height;

            // ---------------------------------------------------------------- managers
            // Added first, in this order, so that their Awake runs before the UI scripts wake.
            var observerGo = new GameObject("ObserverPattern");
            observerGo.AddComponent<ObserverPattern>();

            var playerDataGo = new GameObject("PlayerData");
            var playerData = playerDataGo.AddComponent<PlayerData>();
            // PlayerData gets its configs from GameAssets, so GameAssets.Build must have run
            // before this scene is built.
            playerData.GetFieldConfig = GameAssets.FieldConfig;
            playerData.shapeBlockListConfig = GameAssets.ShapeBlockList;
            // Private fields are set by name through Ui.Set, so each string must match the
            // script's field name exactly; the same holds for every Ui.Set below.
            Ui.Set(playerData, "isClearStart", options.ClearStart);
            playerData.IsDeveloperMode = options.DeveloperMode;
            playerData.IsNoAds = options.NoAds;

            var cameraGo = new GameObject("Main Camera");
            cameraGo.tag = "MainCamera";
            // Centred on the screen with an orthographic half-height of SH/2, the camera shows
            // exactly SH world units vertically, so one world unit is one screen pixel.
            cameraGo.transform.position = new Vector3(SW / 2f, SH / 2f, -10f);
            var camera = cameraGo.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = SH / 2f;
            cameraGo.AddComponent<iPhoneNotchSupport>();

            var eventSystemGo = new GameObject("EventSystem");
            eventSystemGo.AddComponent<EventSystem>();

            var inputManagerGo = new GameObject("InputManager");
            inputManagerGo.AddComponent<InputManager>();

            var audioGo = new GameObject("AudioManager");
            var audioSource = audioGo.AddComponent<AudioSource>();
            var audioManager = audioGo.AddComponent<AudioManager>();
            Ui.Set(audioManager, "audioSource", audioSource);
            // A named clip is assigned as the click sound; no sample data is set here.
            Ui.Set(audioManager, "buttonClickClip", new AudioClip { name = "ButtonClick" });

            var gameControllerGo = new GameObject("GameController");
            var gameController = gameControllerGo.AddComponent<GameController>();

            var stackManagerGo = new GameObject("StackManager");
            var stackManager = stackManagerGo.AddComponent<StackManager>();

            var guiControllerGo = new GameObject("GUIController");
            var guiController = guiControllerGo.AddComponent<GUIController>();

            var mathGo = new GameObject("GamePlayMathematics");
            mathGo.AddComponent<GamePlayMathematics>();

            // ---------------------------------------------------------------- canvas
            var canvasGo = new GameObject("Canvas", typeof(RectTransform));
            canvasRt = (RectTransform)canvasGo.transform;
            var canvas = canvasGo.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            var scaler = canvasGo.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1080, 1920);
            // Matching fully on height keeps the canvas 1920 units tall on any screen and lets its
            // width vary with the aspect ratio.
            scaler.matchWidthOrHeight = 1f;
            canvasGo.AddComponent<GraphicRaycaster>();
            canvasGo.AddComponent<CanvasScaleSetter>();
            // The canvas is sized to the reference resolution before W and H are read, so the
            // layout numbers are the same on every device.
            canvasRt.sizeDelta = scaler.referenceResolution;
            // Centring the canvas at half the reference size puts its bottom-left corner at the
            // world origin.
            canvasRt.position = scaler.referenceResolution / 2f;
            var ct = canvasGo.transform;
            W = canvasRt.rect.width;
            H = canvasRt.rect.height;

            // The field, 900 square between the toolbar (bottom 680) and the HUD (top 280), pinned
            // to the canvas centre: a taller canvas centres it in the space it leaves.
            const float fs = 900f, fieldBottom = 720f;
            // 720 + 900/2 = 1170, the field's centre, 210 above the canvas centre (960).
            float fieldCenterY = fieldBottom + fs / 2f;
            // With H = 1920 the two HUD rows are at y 1860 and 1740, inside the HUD band
            // 1640..1920.
            float hudRow1 = H - 60f, hudRow2 = H - 180f;

            gameController.MainCamera = camera;
            // GameController gets the camera and canvas here, as scene references.
            gameController.UICanvas = canvas;

            // The background is laid out at full canvas size and then stretched with zero offsets,
            // so it fills the canvas at any later size.
            var background = ImageAt("Background", ct, W / 2f, H / 2f, W, H, "background");
            background.rectTransform.anchorMin = Vector2.zero;
            background.rectTransform.anchorMax = Vector2.one;
            background.rectTransform.sizeDelta = Vector2.zero;
            background.rectTransform.anchoredPosition = Vector2.zero;

            // ---------------------------------------------------------------- game area
            // GamePlay takes the presses on the fields and on the shelves, so it sits above both.
            var gameArea = Layer("GameArea", ct);
            // GamePlay sits on the GameArea layer, so it is on the same object that parents the
            // fields and the toolbar.
            var gamePlay = gameArea.gameObject.AddComponent<GamePlay>();

            // Fields scroll view: one field per page, field 0 at the bottom (position 0).
            var fieldView = NodeAt("FieldView", gameArea, W / 2f, fieldCenterY, fs, fs);
            // The view's image catches presses (raycastTarget on), so drags on the field reach the
            // ScrollRect.
            var fieldViewImage = fieldView.AddComponent<Image>();
            fieldViewImage.sprite = Art.Sprite("field_view");
            fieldViewImage.raycastTarget = true;
            var fieldScroll = fieldView.AddComponent<ScrollRect>();
            // Only vertical scrolling; fields are paged up and down.
            fieldScroll.horizontal = false;
            fieldScroll.vertical = true;
            fieldScroll.inertia = true;

            // The content starts as one field square; the size fitter below resizes it as fields
            // are added.
            var fieldContentGo = Ui.Node("FieldContent", fieldView.transform, 0, 0, fs, fs);
            var fieldContent = (RectTransform)fieldContentGo.transform;
            // Anchored and pivoted at the bottom centre with zero offset, the content's bottom
            // edge sits on the view's bottom, and extra height goes upward.
            fieldContent.anchorMin = fieldContent.anchorMax = new Vector2(0.5f, 0f);
            fieldContent.pivot = new Vector2(0.5f, 0f);
            fieldContent.anchoredPosition = Vector2.zero;
            // The fields stacked one page each, the last sibling (field 0) at the bottom; the
            // content fits them, growing upward from the bottom of the view.
            fieldContentGo.AddComponent<VerticalLayoutGroup>().childAlignment = TextAnchor.UpperCenter;
            fieldContentGo.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            // The mask clips fields above and below the current page to the view's square.
            fieldView.AddComponent<RectMask2D>();
            fieldScroll.content = fieldContent;
            fieldScroll.viewport = (RectTransform)fieldView.transform;

            Pin(fieldView.transform, 0.5f, 0.5f);
            // x = 540 + 450 + 30 = 1020, so the 20-wide scrollbar runs beside the field's right
            // edge for its full height.
            var fieldScrollbarGo = NodeAt("FieldScrollbar", gameArea, W / 2f + fs / 2f + 30f, fieldCenterY, 20f, fs);
            Pin(fieldScrollbarGo.transform, 0.5f, 0.5f);
            var fieldScrollbar = fieldScrollbarGo.AddComponent<Scrollbar>();
            // 0.5 is only the handle's starting size.
            fieldScrollbar.size = 0.5f;
            fieldScroll.verticalScrollbar = fieldScrollbar;

            // Snapping is on and object scaling is off, so each drag settles on a whole field
            // page.
            var sliderMenu = fieldView.AddComponent<SliderMenuOld>();
            Ui.Set(sliderMenu, "_isVerticalScrollBar", true);
            Ui.Set(sliderMenu, "_isHorizontalScrollBar", false);
            Ui.Set(sliderMenu, "_isSliderMagnet", true);
            Ui.Set(sliderMenu, "_isScaleObjects", false);
            // The vertical snap eases by this factor times the frame time.
            Ui.Set(sliderMenu, "_margnetTransition", 5f);
            // Passed by name as _velocityFreeScroll.
            Ui.Set(sliderMenu, "_velocityFreeScroll", 80f);

            var generator = fieldView.AddComponent<GameBoardGenerator>();
            // One board is created under the content at build time; the generator gets the prefab
            // and parent to add more beside it.
            GameBoard board0 = Object.Instantiate(GameAssets.BoardPrefab, fieldContent);
            board0.name = "GameBoard0";
            ((RectTransform)board0.transform).sizeDelta = new Vector2(fs, fs);
            Ui.Set(generator, "gameBoardPrefab", GameAssets.BoardPrefab);
            Ui.Set(generator, "gameBoardParent", fieldContent);
            // The generator's list starts with the board made here, so field 0 already exists when
            // the generator wakes.
            Ui.Set(generator, "gameBoardList", new List<GameBoard> { board0 });
            Ui.Set(generator, "scrollRect", (RectTransform)fieldView.transform);
            Ui.Set(generator, "sliderMenu", sliderMenu);
            // GarbageConfig is handed over as well, so GameAssets must be built first.
            generator.GarbageConfig = GameAssets.GarbageConfig;

            // ---------------------------------------------------------------- toolbar
            float tabY = 630f, panelCenterY = 290f, panelH = 580f;
            var toolbarGo = NodeAt("Toolbar", gameArea, W / 2f, 340f, W, 680f);
            // Stretched along the canvas' bottom edge: the width follows the canvas and the height
            // stays 680.
            Anchor(toolbarGo.transform, 0f, 0f, 1f, 0f);
            var toolbar = toolbarGo.AddComponent<Toolbar>();
            var tt = toolbarGo.transform;
            toolbar.TextColorActive = Color.white;
            toolbar.TextColorDisable = new Color(0.6f, 0.6f, 0.6f, 1f);

            // The three tabs are W/3 - 20 = 340 wide, centred at 180, 540 and 900. Each is
            // anchored to its third of the toolbar, so it stays in that third on a wider canvas.
            toolbar.SaplingsButton = Anchor(ButtonAt("TabSaplingsButton", tt, W / 6f, tabY, W / 3f - 20f, 90f, null, "TabSaplings"), 0f, 0.5f, 1f / 3f, 0.5f);
            toolbar.HoeButton = Anchor(ButtonAt("TabHoeButton", tt, W / 2f, tabY, W / 3f - 20f, 90f, null, "TabHoe"), 1f / 3f, 0.5f, 2f / 3f, 0.5f);
            toolbar.BoostersButton = Anchor(ButtonAt("TabBoostersButton", tt, W * 5f / 6f, tabY, W / 3f - 20f, 90f, null, "TabBoosters"), 2f / 3f, 0.5f, 1f, 0.5f);

            // The three panels share one place; the chosen one is moved last, so it draws on top.
            // Hoe panel
            var hoePanelImage = Anchor(ImageAt("HoePanel", tt, W / 2f, panelCenterY, W, panelH, "panel", true), 0f, 0.5f, 1f, 0.5f);
            var hoePanelGo = hoePanelImage.gameObject;
            var hoePanel = hoePanelGo.AddComponent<HoePanel>();
            toolbar.HoePanel = hoePanelGo;
            var hp = hoePanelGo.transform;
            TextAt("HoeTitle", hp, W / 2f, 545f, 600f, 60f, "", "HoeTitle");
            // Three rows (damage, critical chance, critical multiplier), each with a value, a
            // level, an upgrade button and a cost. Index i is the same row in every array.
            Text[] hoeValue = new Text[3], hoeLevel = new Text[3], hoeCost = new Text[3];
            Button[] hoeButton = new Button[3];
            string[] hoeRow = { "BaseDamage", "CriticalChance", "CriticalMultiplier" };
            for (int i = 0; i < 3; i++)
            {
                // The row centres are at 430, 280 and 130, 150 apart.
                float y = 430f - i * 150f;
                // The value sits 25 above the row centre and the level 35 below. Pin x 0 keeps
                // both at their distance from the panel's left side.
                hoeValue[i] = Pin(TextAt(hoeRow[i] + "Text", hp, 330f, y + 25f, 600f, 60f), 0f, 0.5f);
                hoeLevel[i] = Pin(TextAt(hoeRow[i] + "LevelText", hp, 330f, y - 35f, 600f, 50f, "", null, 32), 0f, 0.5f);
                // The button's centre is at W - 200 = 880, pinned to the right side, so it keeps
                // its distance from the right edge.
                hoeButton[i] = Pin(ButtonAt(hoeRow[i] + "UpgradeButton", hp, W - 200f, y, 320f, 110f), 1f, 0.5f);
                // Label and cost are children of the button, at its upper and lower halves (±25).
                // They are still given in canvas coordinates, because Rel measures from the
                // button's own centre.
                TextAt(hoeRow[i] + "UpgradeLabel", hoeButton[i].transform, W - 200f, y + 25f, 300f, 50f, "", "Upgrade", 32);
                hoeCost[i] = TextAt(hoeRow[i] + "CostText", hoeButton[i].transform, W - 200f, y - 25f, 300f, 50f, "", null, 32);
            }
            // The HoePanel's fields get their objects by row index: 0 damage, 1 critical chance, 2
            // critical multiplier.
            Ui.Set(hoePanel, "CurrentBaseDamageText", hoeValue[0]);
            Ui.Set(hoePanel, "BaseDamageLevelUpButton", hoeButton[0]);
            Ui.Set(hoePanel, "CostBaseDamageUpgradeText", hoeCost[0]);
            Ui.Set(hoePanel, "BaseDamageLevelText", hoeLevel[0]);
            Ui.Set(hoePanel, "chanceCriticalHitText", hoeValue[1]);
            Ui.Set(hoePanel, "costChanceCriticalUpgradeText", hoeCost[1]);
            Ui.Set(hoePanel, "chanceCriticalLevelText", hoeLevel[1]);
            Ui.Set(hoePanel, "chanceCriticalLevelUpButton", hoeButton[1]);
            Ui.Set(hoePanel, "multiCriticalHitText", hoeValue[2]);
            Ui.Set(hoePanel, "costUpgradeMultiCriticalHitText", hoeCost[2]);
            Ui.Set(hoePanel, "multiCriticalHitLevelText", hoeLevel[2]);
            Ui.Set(hoePanel, "multiCriticalLevelUpButton", hoeButton[2]);
            // These are localization keys for the HoePanel's texts, not literal text.
            Ui.Set(hoePanel, "lvlLocalization", "MotigaLvlText");
            Ui.Set(hoePanel, "damageLocalization", "damageText");
            Ui.Set(hoePanel, "multiCriticalLocalization", "multiCriticalText");
            Ui.Set(hoePanel, "chanceCriticalLocalization", "chanceCriticalText");

            // Boosters panel: the booster shelf, its cards in slots stacked by BoostersVerticalGroup.
            // A tab's panel and its shelf: a vertical scroll view clipped to itself.
            ScrollRect Shelf(string panelName, string shelfName)
            {
                // The panel is made like the hoe panel. The shelf inside is inset to W - 40 by
                // panelH - 20, centred on the panel.
                var panel = Anchor(ImageAt(panelName, tt, W / 2f, panelCenterY, W, panelH, "panel", true), 0f, 0.5f, 1f, 0.5f);
                var shelfImage = Anchor(ImageAt(shelfName, panel.transform, W / 2f, panelCenterY, W - 40f, panelH - 20f, "shelf", true), 0f, 0.5f, 1f, 0.5f);
                var shelf = shelfImage.gameObject.AddComponent<ScrollRect>();
                shelf.horizontal = false;
                shelf.vertical = true;
                // The shelf clips to itself: it is its own viewport and carries the RectMask2D.
                // Its content is left for the caller to set.
                shelf.viewport = (RectTransform)shelfImage.transform;
                shelfImage.gameObject.AddComponent<RectMask2D>();
                return shelf;
            }
            var boosterShelf = Shelf("BoostersPanel", "BoosterShelf");
            var boosterShelfImage = boosterShelf.viewport;
            // The ScrollRect's viewport is the shelf image, and its parent is the panel made in
            // Shelf.
            var boostersPanelGo = boosterShelfImage.parent.gameObject;
            boostersPanelGo.AddComponent<BoostersPanel>();
            toolbar.BoostersPanel = boostersPanelGo;
            int boosterCount = GameAssets.ShapeBlockList.BoosterBlocks.Count;
            // The slot size comes from the card prefab's rect, so every slot matches a card.
            Vector2 boosterCardSize = ((RectTransform)GameAssets.BoosterCardPrefab.transform).rect.size;
            const float boosterSpace = 15f;
            // Each card has a gap above it, and one more gap closes the stack. With 4 boosters of
            // height 200: 4 × 215 + 15 = 875.
            float groupH = boosterCount * (boosterCardSize.y + boosterSpace) + boosterSpace;
            // Given width 0 and then stretched across the shelf's top edge, the content takes the
            // shelf's full width while keeping the height groupH.
            var boosterContentGo = Ui.Node("BoosterShelfContent", boosterShelfImage.transform, 0, 0, 0, groupH);
            var boosterContent = (RectTransform)boosterContentGo.transform;
            boosterContent.anchorMin = new Vector2(0f, 1f);
            boosterContent.anchorMax = new Vector2(1f, 1f);
            // A top pivot with zero offset hangs the content from the shelf's top, so any extra
            // height extends downward.
            boosterContent.pivot = new Vector2(0.5f, 1f);
            boosterContent.anchoredPosition = Vector2.zero;
            boosterShelf.content = boosterContent;
            var group = boosterContentGo.AddComponent<BoostersVerticalGroup>();
            var slots = new List<Transform>();
            var slotRects = new List<RectTransform>();
            float offset = 0;
            // One slot per booster block in the ShapeBlockList; with no boosters there are no
            // slots and the content is only one gap tall.
            for (int i = 0; i < boosterCount; i++)
            {
                var slot = Ui.Node("BoosterSlot" + i, boosterContent, 0, 0, boosterCardSize.x, boosterCardSize.y);
                var srt = (RectTransform)slot.transform;
                // A top pivot makes the slot's local y its top edge.
                srt.pivot = new Vector2(0.5f, 1f);
                offset += boosterSpace;
                // Where the group eases it to: the slot's top edge below the previous one.
                srt.localPosition = new Vector3(0f, boosterContent.rect.yMax - offset, 0f);
                // offset grows by a gap before each card and by the card's height after it. With
                // height 200 the slot tops fall at yMax - 15, yMax - 230, yMax - 445.
                offset += boosterCardSize.y;
                slots.Add(slot.transform);
                slotRects.Add(srt);
            }
            Ui.Set(group, "currentRect", boosterContent);
            // The group gets the slot lists built above; the spawner gets a copy of the same slots
            // below.
            Ui.Set(group, "transformList", slots);
            Ui.Set(group, "rectTransforms", slotRects);
            Ui.Set(group, "space", boosterSpace);
            Ui.Set(group, "speed", 2f);

            // Saplings panel (last, so it is on top at the start, as Toolbar's default state).
            var saplingShelf = Shelf("SaplingsPanel", "SaplingShelf");
            var saplingShelfImage = saplingShelf.viewport;
            // The saplings panel is created last, so it is the last sibling and draws above the
            // other two panels.
            toolbar.SaplingsPanel = saplingShelfImage.parent.gameObject;
            // The cards are stacked from the top down by the content's layout group.
            var saplingContentGo = Ui.Node("SaplingShelfContent", saplingShelfImage.transform, 0, 0, 0, panelH - 20f);
            var saplingContent = (RectTransform)saplingContentGo.transform;
            saplingContent.anchorMin = new Vector2(0f, 1f);
            saplingContent.anchorMax = new Vector2(1f, 1f);
            saplingContent.pivot = new Vector2(0.5f, 1f);
            saplingContent.anchoredPosition = Vector2.zero;
            saplingShelf.content = saplingContent;
            var cardStack = saplingContentGo.AddComponent<VerticalLayoutGroup>();
            // 10 units of padding around the stack and 10 between cards, centred horizontally.
            cardStack.padding = new RectOffset(10, 10, 10, 10);
            cardStack.spacing = 10f;
            cardStack.childAlignment = TextAnchor.UpperCenter;
            saplingContentGo.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            var spawnerGo = new GameObject("BlockShapeSpawner");
            // Parented without keeping world position, so the spawner takes its place under the
            // game area.
            spawnerGo.transform.SetParent(gameArea, false);
            var spawner = spawnerGo.AddComponent<BlockShapeSpawner>();
            Ui.Set(spawner, "saplingCardPrefab", GameAssets.SaplingCardPrefab);
            Ui.Set(spawner, "boosterCardPrefab", GameAssets.BoosterCardPrefab);
            spawner.Scroll = saplingShelf;
            Ui.Set(spawner, "boosterScrollRect", boosterShelf);
            Ui.Set(spawner, "saplingCardContainer", saplingContent);
            // ToList gives the spawner its own list object, separate from the one handed to the
            // boosters group.
            Ui.Set(spawner, "boosterCardSlots", slots.ToList());

            // Tap effect on crops.
            var tapEffectGo = new GameObject("TapEffect");
            tapEffectGo.transform.SetParent(gameArea, false);
            // A particle system is created here and handed to GamePlay as its tap effect below.
            var tapEffect = tapEffectGo.AddComponent<ParticleSystem>();

            Ui.Set(gamePlay, "gameBoardGenerator", generator);
            // Field names are used as the scripts spell them.
            gamePlay.TapEffectParitcle = tapEffect;
            gamePlay.DefaultTime = 0.1f;
            // DefaultTime and CurrentTime start equal.
            gamePlay.CurrentTime = 0.1f;
            gamePlay.BoostSpeedSkeletonAnimationScale = 5;
            // HoeDamage is a string here.
            gamePlay.HoeDamage = "1";
            gamePlay.BombSprite = Art.Sprite("bomb");

            // ---------------------------------------------------------------- HUD
            var hudImage = Anchor(ImageAt("Hud", ct, W / 2f, H - 140f, W, 280f, "hud"), 0f, 1f, 1f, 1f);
            var hud = hudImage.transform;
            // GamePlayUI sits on the HUD object; most of the HUD's controls are handed to it by
            // name below.
            var gamePlayUI = hudImage.gameObject.AddComponent<GamePlayUI>();

            // The HUD's items keep their distance to its left side, or to its right (Pin x 1).
            var settingsButton = Pin(ButtonAt("SettingsButton", hud, 70f, hudRow1, 100f, 100f, null, "SettingsTitle"), 0f, 0.5f);
            var pauseButton = Pin(ButtonAt("PauseButton", hud, 70f, hudRow2, 100f, 100f, null, "Pause"), 0f, 0.5f);

            // Money: icon and the short-form money label, sized to the space the icon leaves.
            var moneyPanel = Pin(NodeAt("MoneyPanel", hud, 320f, hudRow1, 320f, 90f).transform, 0f, 0.5f).gameObject;
            ImageAt("MoneyIcon", moneyPanel.transform, 200f, hudRow1, 80f, 80f, "coin");
            var moneyText = TextAt("MoneyText", moneyPanel.transform, 360f, hudRow1, 240f, 80f, "0", null, 48);
            // The listener is given the text it sits on.
            moneyText.gameObject.AddComponent<MoneyListener>().MoneyText = moneyText;
            var freeSpace = moneyText.gameObject.AddComponent<GetFreeSpaceInPanel>();
            freeSpace.sizeToParent = true;
            // The text size handed to GetFreeSpaceInPanel is the same 48 as the text's font size
            // above.
            freeSpace.textSize = 48;

            // Level: progress bar with "Level N" and the level-up button.
            Pin(ImageAt("LevelBarBack", hud, 690f, hudRow1, 360f, 60f, "bar_back"), 0f, 0.5f);
            var levelBar = Pin(BarAt("LevelBarFill", hud, 690f, hudRow1, 360f, 60f), 0f, 0.5f);
            var levelText = Pin(TextAt("LevelText", hud, 690f, hudRow1, 360f, 60f, "", null, 36), 0f, 0.5f);
            // ProgressLevel sits on the HUD and gets the bar and text by name, with "Level" as its
            // localization key.
            var progressLevel = hudImage.gameObject.AddComponent<ProgressLevel>();
            Ui.Set(progressLevel, "progressBar", levelBar);
            Ui.Set(progressLevel, "progressValueText", levelText);
            Ui.Set(progressLevel, "keyLevelLocalize", "Level");

            // The button's centre is at W - 110 = 970 and it is 180 wide, so it covers 880..1060.
            // Pinned to the right, it keeps that distance from the right edge.
            var levelUpButton = Pin(ButtonAt("GlobalLevelUpButton", hud, W - 110f, hudRow1, 180f, 100f, null, "LevelUp"), 1f, 0.5f);
            // The pulse animator is on the button itself.
            var levelUpPulsar = levelUpButton.gameObject.AddComponent<Animator>();
            // The glint image covers the button exactly and starts hidden.
            var levelUpBlik = ImageAt("GlobalLevelUpBlik", levelUpButton.transform, W - 110f, hudRow1, 180f, 100f, "blik");
            levelUpBlik.gameObject.SetActive(false);

            // The FPS text spans x 130..250, right of the pause button (20..120).
            var fpsText = Pin(TextAt("FpsText", hud, 190f, hudRow2, 120f, 50f, "", null, 26), 0f, 0.5f);
            hudImage.gameObject.AddComponent<FPS>().fpsText = fpsText;

            // Timed offers: each offer button appears after its wait and is hidden by its clip;
            // each timer panel shows while its boost runs. field names the offer in GamePlayUI's fields.
            void Offer(string name, string timerName, float x, string field)
            {
                // Holder and button share one rect. The holder keeps the show/hide animator, so it
                // stays active while the button is hidden.
                var holder = Pin(NodeAt(name, hud, x, hudRow2, 130f, 120f).transform, 0f, 0.5f).gameObject;
                var button = ButtonAt(name + "Button", holder.transform, x, hudRow2, 130f, 120f);
                // The icon's sprite name is the offer name in lower case: "OfferWatering" looks up
                // "offerwatering".
                var icon = ImageAt(name + "Icon", button.transform, x, hudRow2 + 15f, 70f, 70f, name.ToLowerInvariant());
                TextAt(name + "Label", button.transform, x, hudRow2 - 40f, 130f, 36f, "", name, 22);
                // Field names are built from the field argument: "Poliv" gives
                // boosterPolivProgressBar, animatorBoosterPoliv, animatorBoosterIconPoliv and
                // boosterPolivButton, then polivTimerText, animatorPolivTimer and backPolivTimer.
                // The bar, 12 tall and 62 below the centre, lines up with the bottom of the
                // 120-tall button.
                Ui.Set(gamePlayUI, "booster" + field + "ProgressBar", BarAt(name + "Bar", button.transform, x, hudRow2 - 62f, 130f, 12f));
                // The button starts hidden, so it appears only once its clip is triggered with
                // "Show" or "Appear".
                button.gameObject.SetActive(false);
                Ui.Set(gamePlayUI, "animatorBooster" + field, Clip(holder, button.gameObject));
                Ui.Set(gamePlayUI, "animatorBoosterIcon" + field, icon.gameObject.AddComponent<Animator>());
                Ui.Set(gamePlayUI, "booster" + field + "Button", button);

                // The timer sits 90 below row 2 (y 1650), under its offer button.
                var timerHolder = Pin(NodeAt(timerName, hud, x, hudRow2 - 90f, 130f, 50f).transform, 0f, 0.5f).gameObject;
                var panel = ImageAt(timerName + "Panel", timerHolder.transform, x, hudRow2 - 90f, 130f, 50f, "timer");
                Ui.Set(gamePlayUI, field.ToLowerInvariant() + "TimerText", TextAt(timerName + "Text", panel.transform, x, hudRow2 - 90f, 130f, 50f, "", null, 30));
                // The timer panel also starts hidden until its animator gets a show trigger.
                panel.gameObject.SetActive(false);
                Ui.Set(gamePlayUI, "animator" + field + "Timer", Clip(timerHolder, panel.gameObject));
                Ui.Set(gamePlayUI, "back" + field + "Timer", panel.gameObject);
            }
            // The centres are 140 apart with 130-wide buttons, leaving 10 between them. The first
            // covers 265..395, right of the FPS text.
            Offer("OfferRipening", "RipeningTimer", 330f, "Maturation");
            Offer("OfferWatering", "WateringTimer", 470f, "Poliv");
            Offer("OfferHoe", "HoeTimer", 610f, "Motiga");

            // Double income: the x2 button, then its timer, with "add minutes" offered later.
            float x2X = W - 110f;
            var moneyX2Holder = Pin(NodeAt("MoneyX2", hud, x2X, hudRow2, 180f, 100f).transform, 1f, 0.5f).gameObject;
            var moneyX2Panel = NodeAt("MoneyX2Panel", moneyX2Holder.transform, x2X, hudRow2, 180f, 100f);
            var moneyX2Button = ButtonAt("MoneyX2Button", moneyX2Panel.transform, x2X, hudRow2, 180f, 100f, null, "OfferIncomeX2");
            // The clip hides and shows the panel, not the button. Unlike the timed offers, this
            // panel is not deactivated here, so it shows until a "Hide" trigger.
            var moneyX2Animator = Clip(moneyX2Holder, moneyX2Panel);

            // The timer uses the same rect as the x2 button and starts hidden, so the two can take
            // turns in one place.
            var moneyX2TimerHolder = Pin(NodeAt("MoneyX2Timer", hud, x2X, hudRow2, 180f, 100f).transform, 1f, 0.5f).gameObject;
            var moneyX2TimerPanel = ImageAt("MoneyX2TimerPanel", moneyX2TimerHolder.transform, x2X, hudRow2, 180f, 100f, "timer");
            var moneyX2TimerText = TextAt("MoneyX2TimerText", moneyX2TimerPanel.transform, x2X, hudRow2, 180f, 100f, "", null, 34);
            moneyX2TimerPanel.gameObject.SetActive(false);
            var moneyX2TimerAnimator = Clip(moneyX2TimerHolder, moneyX2TimerPanel.gameObject);

            // 190 left of the x2 column: centre 780, spanning 690..870, between the Motiga offer
            // (545..675) and the x2 button (880..1060).
            var addMinutesHolder = Pin(NodeAt("AddMinutes", hud, x2X - 190f, hudRow2, 180f, 100f).transform, 1f, 0.5f).gameObject;
            var addMinutesPanel = NodeAt("AddMinutesPanel", addMinutesHolder.transform, x2X - 190f, hudRow2, 180f, 100f);
            var addMinutesButton = ButtonAt("AddMinutesButton", addMinutesPanel.transform, x2X - 190f, hudRow2, 180f, 100f, null, "OfferAddMinutes");
            addMinutesPanel.SetActive(false);
            var addMinutesAnimator = Clip(addMinutesHolder, addMinutesPanel);

            // Rubbish health bar, shown for a moment after each hoe tap, over the field's top edge.
            float healthY = fieldBottom + fs - 30f;
            // The bar is made on the canvas after the HUD, so it draws over the game area and the
            // HUD.
            var healthBar = NodeAt("HealthBar", ct, W / 2f, healthY, 600f, 40f);
            Pin(healthBar.transform, 0.5f, 0.5f);
            ImageAt("HealthBarBack", healthBar.transform, W / 2f, healthY, 600f, 40f, "bar_back");
            var healthFill = BarAt("HealthBarFill", healthBar.transform, W / 2f, healthY, 600f, 40f);
            var healthText = TextAt("HealthText", healthBar.transform, W / 2f, healthY, 600f, 40f, "", null, 30);
            // HealthProgressBar is added to the bar's holder, which starts hidden.
            healthBar.AddComponent<HealthProgressBar>();
            healthBar.SetActive(false);

            // GamePlayUI gets the HUD controls by field name; each string must match its field.
            Ui.Set(gamePlayUI, "settingsButton", settingsButton);
            Ui.Set(gamePlayUI, "globalLevelUp", levelUpButton);
            Ui.Set(gamePlayUI, "levelUpPulsarAnimator", levelUpPulsar);
            Ui.Set(gamePlayUI, "levelUpBlikImage", levelUpBlik);
            Ui.Set(gamePlayUI, "backHealthProgressBar", healthBar);
            Ui.Set(gamePlayUI, "healthProgressBar", healthFill);
            Ui.Set(gamePlayUI, "healthText", healthText);
            Ui.Set(gamePlayUI, "backMoneyX2", moneyX2Panel);
            Ui.Set(gamePlayUI, "animatorMoneyX2Button", moneyX2Animator);
            Ui.Set(gamePlayUI, "moneyX2Button", moneyX2Button);
            Ui.Set(gamePlayUI, "backMoneyX2Add", addMinutesPanel);
            Ui.Set(gamePlayUI, "animatorMoneyX2AddMin", addMinutesAnimator);
            Ui.Set(gamePlayUI, "addMinutesButton", addMinutesButton);
            Ui.Set(gamePlayUI, "backMoneyX2Timer", moneyX2TimerPanel.gameObject);
            Ui.Set(gamePlayUI, "animatorMoneyX2Timer", moneyX2TimerAnimator);
            Ui.Set(gamePlayUI, "moneyX2TimerText", moneyX2TimerText);

            // The offers' timing, as the game's defaults: appear after 30 s, offered for 15 s, run 60 s.
            Ui.Set(gamePlayUI, "defaultTimeOfAppearance", 30f);
            Ui.Set(gamePlayUI, "defaultTimeToHide", 15f);
            Ui.Set(gamePlayUI, "defaultTimeBoost", 60f);
            // Each offer's current timings start at the defaults, in the same three names used by
            // Offer.
            foreach (var n in new[] { "Maturation", "Poliv", "Motiga" })
            {
                Ui.Set(gamePlayUI, "currentTimeOfAppearance" + n, 30f);
                Ui.Set(gamePlayUI, "currentTimeToHide" + n, 15f);
                Ui.Set(gamePlayUI, "currentTimeBoost" + n, 60f);
            }
            // As with the offers, the current values start equal to their defaults.
            Ui.Set(gamePlayUI, "defaultTimeSecondApperat", 20f);
            Ui.Set(gamePlayUI, "currentTimeSecondApperat", 20f);
            Ui.Set(gamePlayUI, "addTimerSecond", 900f);
            Ui.Set(gamePlayUI, "defaultTimerSecond", 300f);
            Ui.Set(gamePlayUI, "currentTimerSecond", 300f);

            // The hint pointing at the new field, shown from level 15.
            var newFieldHint = NodeAt("NewFieldHint", ct, W / 2f, fieldBottom + fs - 60f, 800f, 90f);
            Pin(newFieldHint.transform, 0.5f, 0.5f);
            ImageAt("NewFieldHintArrow", newFieldHint.transform, W / 2f, fieldBottom + fs - 20f, 80f, 60f, "arrow_up");
            TextAt("NewFieldHintText", newFieldHint.transform, W / 2f, fieldBottom + fs - 75f, 800f, 50f, "", "NewFieldHint", 36);
            newFieldHint.SetActive(false);
            gamePlayUI.TutorialNewGameBoard = newFieldHint;

            // ---------------------------------------------------------------- tutorial
            var tutorialGo = Layer("Tutorial", ct).gameObject;
            var tutorial = tutorialGo.AddComponent<ScreenTutorial>();
            // The hand starts centred and hidden; its animator is given to the tutorial as
            // TutorialStep.
            var hand = ImageAt("TutorialHand", tutorialGo.transform, W / 2f, H / 2f, 120f, 120f, "hand");
            var handAnimator = hand.gameObject.AddComponent<Animator>();
            hand.gameObject.SetActive(false);
            tutorial.TutorialStep = handAnimator;
            // Speeds of 1 and an end time of 2 are passed as they stand.
            tutorial.SpeedMove = 1f;
            tutorial.SpeedTap = 1f;
            tutorial.EndTime = 2f;

            // ---------------------------------------------------------------- cockroach
            // The creature measures the view in its Awake, before its manager's Start parks it.
            var roachLayer = Layer("CockroachLayer", ct);
            // Its first walk goes from where it is parked (left of the view) to this point.
            var roachButton = Pin(ButtonAt("Cockroach", roachLayer, 100f, 300f, 120f, 120f), 0f, 0f);
            // Pinned to the bottom-left corner, the target point keeps its distance from the
            // canvas' left and bottom edges.
            roachButton.image.sprite = Art.Sprite("cockroach");
            var roach = roachButton.gameObject.AddComponent<CockroachScript>();
            // Tapping the cockroach calls its Kill method.
            roachButton.onClick.AddListener(roach.Kill);
            // World units are pixels here and a target counts as reached within 1 unit, so one
            // frame's step must stay under 2 pixels (50 px/s at 30 frames a second).
            Ui.Set(roach, "maxWaitTime", 1f);
            Ui.Set(roach, "speed", 50f);
            Ui.Set(roach, "lifetime", 40f);
            Ui.Set(roach, "defaultWaitTimeInSeconds", 80f);
            // The manager lives in the cockroach layer and gets the creature directly.
            var roachManagerGo = new GameObject("CockRoachManager");
            roachManagerGo.transform.SetParent(roachLayer, false);
            var roachManager = roachManagerGo.AddComponent<CockRoachManager>();
            roachManager.CockRoach = roach;
            // The manager's wait timers start at 80, equal to the creature's
            // defaultWaitTimeInSeconds.
            roachManager.defaultWaitTimer = 80f;
            roachManager.currentWaitTimer = 80f;

            // ---------------------------------------------------------------- screens
            var screensLayer = Layer("Screens", ct);
            var screens = new List<ScreenGUI>();

            // Builds a hidden full-screen screen and returns its panel for the caller to fill.
            Transform ScreenBase(string name, string titleTerm, out GameObject go)
            {
                go = Ui.Fill(name, screensLayer);
                // A black dim at alpha 0.6 stretched over the whole canvas. It catches presses, so
                // nothing behind an open screen can be pressed.
                var dim = Anchor(ImageAt(name + "Dim", go.transform, W / 2f, H / 2f, W, H, "dim", true), 0f, 0f, 1f, 1f);
                dim.color = new Color(0f, 0f, 0f, 0.6f);
                // A 900 square panel centred on the canvas, with the title 360 above its centre.
                var panel = ImageAt(name + "Panel", go.transform, W / 2f, H / 2f, 900f, 900f, "popup", true);
                TextAt(name + "Title", panel.transform, W / 2f, H / 2f + 360f, 800f, 90f, "", titleTerm, 56);
                go.SetActive(false);
                return panel.transform;
            }

            // The three reward screens: an amount, "x3" after a rewarded ad, and "Take" after 3 s.
            T RewardScreen<T>(string name, string prefix, string amount, string titleTerm, string labelTerm, string takeField, string adsField) where T : ScreenGUI
            {
                var panel = ScreenBase(name, titleTerm, out var go);
                // Label at +150, amount at +40, the x3 button at -120 and the take button at -290,
                // all measured from the panel's centre.
                TextAt(amount + "Label", panel, W / 2f, H / 2f + 150f, 800f, 120f, "", labelTerm, 36);
                var reward = TextAt(amount + "Text", panel, W / 2f, H / 2f + 40f, 800f, 90f, "", null, 64);
                var takeX3 = ButtonAt(prefix + "TakeX3Button", panel, W / 2f, H / 2f - 120f, 500f, 120f, null, "TakeX3");
                var take = ButtonAt(prefix + "TakeButton", panel, W / 2f, H / 2f - 290f, 400f, 100f, null, "Take");
                // The take button starts hidden; the x3 button shows from the start.
                take.gameObject.SetActive(false);
                // An empty object under the panel carries the gold particle system given to the
                // screen.
                var gold = new GameObject(prefix + "Gold");
                gold.transform.SetParent(panel, false);
                var screen = go.AddComponent<T>();
                Ui.Set(screen, takeField, take);
                Ui.Set(screen, adsField, takeX3);
                Ui.Set(screen, "incomeText", reward);
                Ui.Set(screen, "goldParticle", gold.AddComponent<ParticleSystem>());
                // Screens enter the list in call order: level-up, offline income, raven, then
                // settings.
                screens.Add(screen);
                return screen;
            }

            RewardScreen<ScreenLevelUp>("LevelUpScreen", "LevelUp", "LevelUpReward", "LevelUpTitle", "Reward", "getIncomeButon", "getIncomeAdsButton");
            RewardScreen<ScreenPassiveIncomeExample>("OfflineIncomeScreen", "Offline", "OfflineIncome", "OfflineIncomeTitle", "OfflineIncomeText", "getIncomeButton", "getIncomeAdsButton");
            var ravenScreen = RewardScreen<ScreenRaven>("RavenScreen", "Raven", "RavenReward", "CockroachTitle", "Reward", "getRewardButton", "getRewardAdsButton");
            // The raven screen is given multipliers 1 and 3 for its two buttons.
            Ui.Set(ravenScreen, "incomeFromMinX1", 1);
            Ui.Set(ravenScreen, "incomeFromMinX3", 3);

            // Settings.
            var settingsPanel = ScreenBase("SettingsScreen", "SettingsTitle", out var settingsGo);
            // The screen component is added before the buttons, so its English and Russian methods
            // exist when they are passed as listeners.
            var settingsScreen = settingsGo.AddComponent<ScreenSettings>();
            TextAt("VibrationLabel", settingsPanel, W / 2f - 150f, H / 2f + 200f, 450f, 80f, "", "Vibration");
            // The vibration button has no label; its sprite is swapped between the two vibration
            // sprites set below.
            var vibrationButton = ButtonAt("VibrationButton", settingsPanel, W / 2f + 250f, H / 2f + 200f, 140f, 140f);
            var policyButton = ButtonAt("PrivacyPolicyButton", settingsPanel, W / 2f, H / 2f + 40f, 600f, 110f, null, "PrivacyPolicy");
            TextAt("LanguageLabel", settingsPanel, W / 2f, H / 2f - 90f, 600f, 70f, "", "Language");
            ButtonAt("EnglishButton", settingsPanel, W / 2f - 180f, H / 2f - 200f, 320f, 110f, settingsScreen.English, null, "English");
            ButtonAt("RussianButton", settingsPanel, W / 2f + 180f, H / 2f - 200f, 320f, 110f, settingsScreen.Russian, null, "Русский");
            var settingsClose = ButtonAt("SettingsCloseButton", settingsPanel, W / 2f, H / 2f - 350f, 400f, 100f, null, "Close");
            Ui.Set(settingsScreen, "closeButton", settingsClose);
            Ui.Set(settingsScreen, "vibrationButton", vibrationButton);
            Ui.Set(settingsScreen, "policyButton", policyButton);
            Ui.Set(settingsScreen, "vibrationActiveSprite", Art.Sprite("vibration_on"));
            Ui.Set(settingsScreen, "vibrationDisableSprite", Art.Sprite("vibration_off"));
            // The policy button's address is set by name, like the other fields.
            Ui.Set(settingsScreen, "policyUrl", "https://example.com/privacy");
            screens.Add(settingsScreen);

            // GUIController gets the four screens in the order they were added.
            guiController.screens = screens;

            // ---------------------------------------------------------------- leftover menu popups
            var menusLayer = Layer("Menus", ct);
            // Same as ScreenBase but 800 square with the title at +320. The title can be literal
            // text, and each popup gets a PopupAnimation.
            Transform Popup(string name, string titleTerm, out GameObject go, string titleText = "")
            {
                go = Ui.Fill(name, menusLayer);
                var dim = Anchor(ImageAt(name + "Dim", go.transform, W / 2f, H / 2f, W, H, "dim", true), 0f, 0f, 1f, 1f);
                dim.color = new Color(0f, 0f, 0f, 0.6f);
                var panel = ImageAt(name + "Panel", go.transform, W / 2f, H / 2f, 800f, 800f, "popup", true);
                TextAt(name + "Title", panel.transform, W / 2f, H / 2f + 320f, 700f, 90f, titleText, titleTerm, 56);
                go.AddComponent<PopupAnimation>();
                go.SetActive(false);
                return panel.transform;
            }

            var pausePanel = Popup("PauseScreen", "Pause", out var pauseGo);
            // The main screen has no title term; it shows the literal "Farm".
            var mainPanel = Popup("MainScreen", null, out var mainGo, "Farm");
            var selectModePanel = Popup("SelectModeScreen", "SelectMode", out var selectModeGo);
            var settingsPopupPanel = Popup("SettingsPopup", "SettingsTitle", out var settingsPopupGo);
            var helpPanel = Popup("HelpPopup", "Help", out var helpGo);

            // Pause: back to the game, or on to the main screen, the settings and the help popups.
            ButtonAt("ResumeButton", pausePanel, W / 2f, H / 2f + 160f, 500f, 100f, () => pauseGo.SetActive(false), "Play");
            // "Menu" is literal text with no term, so ButtonAt adds the label itself.
            ButtonAt("MainMenuButton", pausePanel, W / 2f, H / 2f + 30f, 500f, 100f, () => mainGo.Activate(), null, "Menu");
            ButtonAt("PauseSettingsButton", pausePanel, W / 2f, H / 2f - 100f, 500f, 100f, () => settingsPopupGo.Activate(), "SettingsTitle");
            ButtonAt("PauseHelpButton", pausePanel, W / 2f, H / 2f - 230f, 500f, 100f, () => helpGo.Activate(), "Help");

            // The component comes first so that OnPlayButtonPressed can be passed as the listener;
            // the settings and help popups below follow the same order.
            var mainScreen = mainGo.AddComponent<MainScreen>();
            ButtonAt("PlayButton", mainPanel, W / 2f, H / 2f + 60f, 500f, 120f, mainScreen.OnPlayButtonPressed, "Play");
            ButtonAt("MainScreenCloseButton", mainPanel, W / 2f, H / 2f - 250f, 400f, 100f, () => mainGo.Deactivate(), "Close");

            ButtonAt("SelectModeCloseButton", selectModePanel, W / 2f, H / 2f - 250f, 400f, 100f, () => selectModeGo.Deactivate(), "Close");

            var settingsPopup = settingsPopupGo.AddComponent<Settings>();
            ButtonAt("RateButton", settingsPopupPanel, W / 2f, H / 2f + 60f, 500f, 120f, settingsPopup.OnRateButtonPressed, "Rate");
            ButtonAt("SettingsPopupCloseButton", settingsPopupPanel, W / 2f, H / 2f - 250f, 400f, 100f, settingsPopup.OnCloseButtonPressed, "Close");

            var helpPopup = helpGo.AddComponent<HelpPopup>();
            ButtonAt("HelpCloseButton", helpPanel, W / 2f, H / 2f - 250f, 400f, 100f, helpPopup.OnCloseButtonPressed, "Close");

            // StackManager holds the select-mode and pause popups by the field names pauseSceen
            // and selectModeScreen.
            stackManager.selectModeScreen = selectModeGo;
            stackManager.pauseSceen = pauseGo;

            // The pause button was made without a listener; it is hooked up here, once GamePlayUI
            // exists.
            pauseButton.onClick.AddListener(gamePlayUI.OnPauseButtonPressed);
        }
    }

    /// <summary>
    /// The animation clips of a show/hide animator: "Show" and "Appear" show the target,
    /// "Hide" hides it, as the clips' last frames do in the scene.
    /// </summary>
    public class AnimatorShowHide : MonoBehaviour
    {
        /// <summary>
        /// The animator whose trigger list is watched, set by Clip.
        /// </summary>
        public Animator Animator;
        public GameObject Target;
        /// <summary>
        /// The number of triggers already handled, so each one is acted on once.
        /// </summary>
        int seen;

        /// <summary>
        /// LateUpdate handles triggers fired during this frame's Update in the same frame.
        /// </summary>
        void LateUpdate()
        {
            // Does nothing until both references are set.
            if (Animator == null || Target == null) return;
            var triggers = Animator.Triggers;
            // If the list has shrunk (for example, been cleared), counting restarts from its
            // start.
            if (triggers.Count < seen) seen = 0;
            // New triggers are applied in order, so when several fire in one frame the last one
            // decides visibility. Names other than these three are skipped.
            for (; seen < triggers.Count; seen++)
            {
                string t = triggers[seen];
                if (t == "Hide") Target.SetActive(false);
                else if (t == "Show" || t == "Appear") Target.SetActive(true);
            }
        }
    }
}
