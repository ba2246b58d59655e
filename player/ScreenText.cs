// The player's text rendering of the screen: every active text, button (with its interactable
// state and sprite), image with a sprite or a fill, and animator state, each with its screen point
// (pixels, origin bottom-left), in drawing order.
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class ScreenText
    {
        static string P(Transform t)
        {
            var c = t is RectTransform rt ? (Vector3)rt.WorldRect.center : t.position;
            return string.Format(CultureInfo.InvariantCulture, "@{0:0},{1:0}", c.x, c.y);
        }

        public static void Print(TextWriter output, string rootName)
        {
            var objects = Engine.AllObjects().Where(g => g.activeInHierarchy);
            if (rootName != null)
            {
                var root = objects.FirstOrDefault(g => g.name == rootName);
                if (root == null) { output.WriteLine("no active object " + rootName); return; }
                objects = objects.Where(g => g.transform.IsChildOf(root.transform));
            }
            foreach (var g in objects)
            {
                var button = g.GetComponent<Button>();
                if (button != null && button.enabled)
                    output.WriteLine($"button {g.name} {(button.interactable ? "on" : "off")} {P(g.transform)}{(button.image?.sprite != null ? " sprite=" + button.image.sprite.name : "")}");
                var text = g.GetComponent<Text>();
                if (text != null && text.enabled && text.text.Length > 0)
                    output.WriteLine($"text {g.name} \"{text.text.Replace("\n", "\\n")}\" {P(g.transform)}");
                var image = g.GetComponent<Image>();
                if (image != null && image.enabled && button == null && (image.sprite != null || image.type == Image.Type.Filled))
                {
                    string fill = image.type == Image.Type.Filled ? " fill=" + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "";
                    string alpha = image.color.a < 1 ? " alpha=" + image.color.a.ToString("0.00", CultureInfo.InvariantCulture) : "";
                    output.WriteLine($"image {g.name} sprite={image.sprite?.name ?? "none"}{fill}{alpha} {P(g.transform)}");
                }
                var animator = g.GetComponent<Animator>();
                if (animator != null && (animator.Triggers.Count > 0 || animator.Bools.Count > 0))
                    output.WriteLine($"animator {g.name} {animator.Triggers.LastOrDefault()} {string.Join(" ", animator.Bools.Select(b => b.Key + "=" + b.Value))}".TrimEnd());
            }
        }
    }
}
