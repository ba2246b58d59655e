// Stand-in for the DG.Tweening tween package: DOScale on a Transform and DOFade on an Image or
// Text, run over the engine's frame time, with SetDelay and OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tween
    {
        static readonly List<Tween> running = new List<Tween>();
        static bool hooked;
        readonly Action<float> apply;
        readonly float duration;
        readonly Func<bool> targetAlive;
        float delay, elapsed;
        Action onComplete;
        bool started;
        readonly Action capture;

        internal Tween(float duration, Action capture, Action<float> apply, Func<bool> targetAlive)
        {
            this.duration = duration;
            this.capture = capture;
            this.apply = apply;
            this.targetAlive = targetAlive;
            if (!hooked) { hooked = true; Engine.AfterUpdate += (dt, unscaled) => Step(dt); }
            running.Add(this);
        }

        public Tween SetDelay(float seconds) { delay = seconds; return this; }
        public Tween OnComplete(Action action) { onComplete = action; return this; }

        static void Step(float dt)
        {
            foreach (var t in running.ToArray())
            {
                if (!t.targetAlive()) { running.Remove(t); continue; }
                if (t.delay > 0) { t.delay -= dt; if (t.delay > 0) continue; dt = -t.delay; t.delay = 0; }
                if (!t.started) { t.started = true; t.capture(); }
                t.elapsed += dt;
                float k = t.duration <= 0 ? 1 : Mathf.Clamp01(t.elapsed / t.duration);
                // Progress is applied linearly here, while DOTween eases with OutQuad by default,
                // so the in-between scale and alpha values differ from the library's and only the
                // end values match.
                t.apply(k);
                if (k >= 1) { running.Remove(t); t.onComplete?.Invoke(); }
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(float duration, Action capture, Action<float> apply, Func<bool> alive) : base(duration, capture, apply, alive) { }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localScale;
            return new Tweener(duration, () => from = target.localScale, k => target.localScale = Vector3.Lerp(from, endValue, k), () => target != null);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float from = target.color.a;
            return new Tweener(duration, () => from = target.color.a, k => { var c = target.color; c.a = Mathf.Lerp(from, endValue, k); target.color = c; }, () => target != null);
        }
    }
}
