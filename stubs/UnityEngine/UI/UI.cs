// Stand-in for the game engine's UI package (UnityEngine.UI): Graphic, Image, Text, Button,
// Dropdown, ScrollRect with Scrollbars, CanvasScaler, VerticalLayoutGroup with ContentSizeFitter
// and LayoutUtility, and the event system core that sends a press to the topmost raycast target
// under the pointer, clicks buttons and drags scroll views.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
        [SerializeField] float fill = 1f;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    /// <summary>What the engine's text generator reports after laying out a Text.</summary>
    public class TextGenerator { public int fontSizeUsedForBestFit; }

    public class Text : Graphic
    {
        [SerializeField] string content = "";
        public int fontSize = 14;
        public TextAnchor alignment;
        public virtual string text { get => content; set => content = value ?? ""; }

        /// <summary>Width of the laid-out text: about 0.55 of the font size a character.</summary>
        public float preferredWidth => (content.Length == 0 ? 0 : content.Split('\n').Max(l => l.Length)) * fontSize * 0.55f;
        public float preferredHeight => content.Split('\n').Length * fontSize * 1.15f;

        /// <summary>No best fit is switched on here, so the size used is the font size.</summary>
        public TextGenerator cachedTextGenerator => new TextGenerator { fontSizeUsedForBestFit = fontSize };
    }

    public static class LayoutUtility
    {
        /// <summary>
        /// Here only a Text, or an Image with a sprite, gives a preferred size, and Image needs no
        /// further checks; Unity also weighs LayoutElement and layout group components on the
        /// object.
        /// </summary>
        public static float GetPreferredWidth(RectTransform rect)
            => rect.GetComponent<Text>() is Text t ? t.preferredWidth : rect.GetComponent<Image>() is Image i && i.sprite != null ? i.sprite.rect.width : 0;
        public static float GetPreferredHeight(RectTransform rect)
            => rect.GetComponent<Text>() is Text t ? t.preferredHeight : rect.GetComponent<Image>() is Image i && i.sprite != null ? i.sprite.rect.height : 0;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public Image image => targetGraphic as Image ?? GetComponent<Image>();
        /// <summary>
        /// Unity's IsInteractable looks at the interactable flag and at any CanvasGroup, but not at
        /// whether the object is active and enabled; this stub adds the active-and-enabled check
        /// and ignores CanvasGroups.
        /// </summary>
        public bool IsInteractable() => interactable && isActiveAndEnabled;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>What a click does: onClick runs when the button is active and interactable.</summary>
        public bool Press()
        {
            if (!IsInteractable()) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public Text captionText;
        public Text itemText;
        public DropdownEvent onValueChanged = new DropdownEvent();
        [SerializeField] int current;

        public int value
        {
            get => current;
            set
            {
                // With no options, this stub sets the value to 0 and raises onValueChanged if it
                // was not already 0; Unity returns without changing anything when there are no
                // options.
                int v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (v == current) return;
                current = v;
                RefreshShownValue();
                onValueChanged.Invoke(current);
            }
        }
        public void AddOptions(List<string> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void RefreshShownValue() { if (captionText != null) captionText.text = options.Count > current ? options[current].text : ""; }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }
        [SerializeField] float current;
        public float size = 0.2f;
        public ScrollEvent onValueChanged = new ScrollEvent();
        internal ScrollRect owner;
        internal bool vertical;

        public float value
        {
            get => owner != null ? (vertical ? owner.verticalNormalizedPosition : owner.horizontalNormalizedPosition) : current;
            set
            {
                value = Mathf.Clamp01(value);
                if (owner != null) { if (vertical) owner.verticalNormalizedPosition = value; else owner.horizontalNormalizedPosition = value; }
                else SetSilently(value);
            }
        }
        internal void SetSilently(float v) { if (current == v) return; current = v; onValueChanged.Invoke(v); }
    }

    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true, vertical = true, inertia = true;
        public float decelerationRate = 0.135f;
        public Scrollbar horizontalScrollbar, verticalScrollbar;
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        Rect View => (viewport != null ? viewport : (RectTransform)transform).WorldRect;

        float Get(bool vert)
        {
            if (content == null) return 0;
            var v = View; var c = content.WorldRect;
            float hidden = vert ? c.height - v.height : c.width - v.width;
            if (hidden <= 0.001f) return 0;
            return Mathf.Clamp01(vert ? (v.yMin - c.yMin) / hidden : (v.xMin - c.xMin) / hidden);
        }

        void Set(bool vert, float value)
        {
            if (content == null) return;
            var v = View; var c = content.WorldRect;
            float hidden = vert ? c.height - v.height : c.width - v.width;
            if (hidden <= 0.001f) return;
            value = Mathf.Clamp01(value);
            var p = content.position;
            if (vert) p.y += (v.yMin - hidden * value) - c.yMin;
            else p.x += (v.xMin - hidden * value) - c.xMin;
            content.position = p;
            Changed();
        }

        void Changed()
        {
            Link();
            horizontalScrollbar?.SetSilently(horizontalNormalizedPosition);
            verticalScrollbar?.SetSilently(verticalNormalizedPosition);
            onValueChanged.Invoke(normalizedPosition);
        }

        void Link()
        {
            if (horizontalScrollbar != null) { horizontalScrollbar.owner = this; horizontalScrollbar.vertical = false; }
            if (verticalScrollbar != null) { verticalScrollbar.owner = this; verticalScrollbar.vertical = true; }
        }

        void Awake() => Link();

        public float horizontalNormalizedPosition { get => Get(false); set => Set(false, value); }
        public float verticalNormalizedPosition { get => Get(true); set => Set(true, value); }
        public Vector2 normalizedPosition => new Vector2(Get(false), Get(true));

        /// <summary>Moves the content by a pointer delta along the allowed axes, clamped to the ends.</summary>
        internal void DragBy(Vector2 delta, float dt)
        {
            if (content == null) return;
            var h = Get(false); var vv = Get(true);
            var p = content.position;
            if (horizontal) p.x += delta.x;
            if (vertical) p.y += delta.y;
            content.position = p;
            if (horizontal) Set(false, Get(false)); else Set(false, h);
            if (vertical) Set(true, Get(true)); else Set(true, vv);
            velocity = dt > 0 ? new Vector2(horizontal ? delta.x / dt : 0, vertical ? delta.y / dt : 0) : Vector2.zero;
            Changed();
        }

        internal bool dragging;

        /// <summary>
        /// In this stub content never moves past its ends, as with Unity's Clamped movement type;
        /// Unity's default is Elastic, where drags and inertia can overshoot and then spring back.
        /// </summary>
        void LateUpdate()
        {
            if (dragging || content == null) return;
            if (!inertia) { velocity = Vector2.zero; return; }
            if (velocity.magnitude < 1f) { velocity = Vector2.zero; return; }
            float dt = Time.unscaledDeltaTime;
            velocity *= (float)Math.Pow(decelerationRate, dt);
            var before = normalizedPosition;
            var p = content.position;
            p.x += velocity.x * dt; p.y += velocity.y * dt;
            content.position = p;
            Set(false, Get(false)); Set(true, Get(true));
            if (normalizedPosition == before) velocity = Vector2.zero;
        }
    }

    /// <summary>
    /// Sizes its screen-space canvas to the screen when enabled and each frame. ScaleWithScreenSize
    /// scales the canvas so that the reference resolution, matched by width (0), height (1) or in
    /// between (in log scale), fills the screen; the canvas is then the screen in canvas units.
    /// </summary>
    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
        public ScaleMode uiScaleMode;
        /// <summary>
        /// The default reference resolution in this stub is 1080 by 1920, where Unity's is 800 by
        /// 600.
        /// </summary>
        public Vector2 referenceResolution = new Vector2(1080, 1920);
        public float matchWidthOrHeight;

        void OnEnable() => Update();
        void Update()
        {
            float w = Screen.width, h = Screen.height, scale = 1f;
            if (uiScaleMode == ScaleMode.ScaleWithScreenSize)
                scale = (float)Math.Pow(2, Mathf.Lerp((float)Math.Log(w / referenceResolution.x, 2), (float)Math.Log(h / referenceResolution.y, 2), matchWidthOrHeight));
            var rt = (RectTransform)transform;
            rt.localScale = new Vector3(scale, scale, 1f);
            rt.sizeDelta = new Vector2(w / scale, h / scale);
            rt.position = new Vector3(w / 2f, h / 2f, 0f);
        }
    }

    /// <summary>
    /// Stacks its active children from the top down with padding around them and spacing between,
    /// across as childAlignment puts them (left, centre or right), at each canvas update; with a
    /// ContentSizeFitter fitting the vertical preferred size, it also sets its own height to fit.
    /// The children keep their own sizes.
    /// </summary>
    public class VerticalLayoutGroup : MonoBehaviour
    {
        public RectOffset padding = new RectOffset(0, 0, 0, 0);
        public float spacing;
        public TextAnchor childAlignment;

        internal static void LayOutAll() { foreach (var g in FindObjectsOfType<VerticalLayoutGroup>()) if (g.enabled) g.LayOut(); }

        void LayOut()
        {
            var rt = (RectTransform)transform;
            var items = new List<RectTransform>();
            foreach (Transform t in rt) if (t.gameObject.activeSelf && t is RectTransform c) items.Add(c);
            var fitter = GetComponent<ContentSizeFitter>();
            if (fitter != null && fitter.verticalFit == ContentSizeFitter.FitMode.PreferredSize)
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, padding.top + padding.bottom + items.Sum(c => c.rect.height) + spacing * Math.Max(0, items.Count - 1));
            float width = rt.rect.width - padding.left - padding.right, across = (int)childAlignment % 3 / 2f, y = padding.top;
            foreach (var c in items)
            {
                var size = c.rect.size;
                c.anchorMin = c.anchorMax = new Vector2(0f, 1f);
                c.sizeDelta = size;
                c.anchoredPosition = new Vector2(padding.left + (width - size.x) * across + size.x * c.pivot.x, -y - size.y * (1f - c.pivot.y));
                y += size.y + spacing;
            }
        }
    }

    public class ContentSizeFitter : MonoBehaviour
    {
        public enum FitMode { Unconstrained, PreferredSize }
        public FitMode verticalFit;
    }

    /// <summary>
    /// Empty here, so RaycastTop reaches graphics whether or not their canvas has a raycaster,
    /// unlike Unity, where only canvases with a GraphicRaycaster take pointer presses.
    /// </summary>
    public class GraphicRaycaster : MonoBehaviour { }

    /// <summary>Clips its children to its rect: outside it they take no presses.</summary>
    public class RectMask2D : MonoBehaviour { }

    /// <summary>The event system's input module: press, click and drag from the pointer feed.</summary>
    public static class EventSystemCore
    {
        static GameObject pressed;
        static Button pressedButton;
        static ScrollRect dragged;
        static Vector2 lastPos, pressPos;
        static bool dragStarted;

        /// <summary>The topmost (last drawn) active raycast-target graphic under a screen point.</summary>
        public static Graphic RaycastTop(Vector2 p)
            => Engine.AllObjects().Where(g => g.activeInHierarchy)
                .Select(g => g.GetComponent<Graphic>())
                .Where(gr => gr != null && gr.enabled && gr.raycastTarget && gr.transform is RectTransform rt && rt.WorldRect.Contains(p)
                    && gr.GetComponentsInParent<RectMask2D>().All(m => !m.enabled || ((RectTransform)m.transform).WorldRect.Contains(p)))
                .LastOrDefault();

        internal static void Process()
        {
            Vector2 pos = Input.mousePosition;
            if (Input.PointerWentDown)
            {
                var top = RaycastTop(pos);
                pressed = top?.gameObject;
                pressPos = lastPos = pos;
                dragStarted = false;
                pressedButton = top?.GetComponentInParent<Button>();
                dragged = top?.GetComponentsInParent<ScrollRect>().FirstOrDefault(s => s.enabled);
                if (top != null)
                {
                    var data = new PointerEventData { position = pos, pointerCurrentRaycast = new RaycastResult { gameObject = top.gameObject } };
                    for (var t = top.transform; t != null; t = t.parent)
                    {
                        var handler = t.gameObject.GetComponents<IPointerDownHandler>().FirstOrDefault(h => !(h is Behaviour b) || b.isActiveAndEnabled);
                        if (handler != null) { handler.OnPointerDown(data); break; }
                    }
                }
            }
            else if (Input.GetMouseButton(0) && pressed != null)
            {
                if (!dragStarted && Vector2.Distance(pos, pressPos) > 10f) { dragStarted = true; pressedButton = null; }
                if (dragStarted && dragged != null && dragged.enabled && dragged.isActiveAndEnabled)
                {
                    dragged.dragging = true;
                    dragged.DragBy(pos - lastPos, Time.unscaledDeltaTime);
                }
                lastPos = pos;
            }
            if (Input.PointerWentUp)
            {
                if (pressedButton != null && RaycastTop(pos)?.GetComponentInParent<Button>() == pressedButton) pressedButton.Press();
                if (dragged != null) dragged.dragging = false;
                pressed = null; pressedButton = null; dragged = null;
            }
        }
    }
}
