// Stands in for DOTween (DG.Tweening): tweens that move a value over the frames of their duration and
// call back at the end, updated once a frame by the Engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<T>();
    public delegate void DOSetter<T>(T pNewValue);

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad }

    public class Tween
    {
        public TweenCallback onComplete;
        internal Ease ease = Ease.OutQuad;
        internal float duration, elapsed;
        internal bool started, killed;
        internal UnityEngine.Object target;
        internal Action begin;
        internal Action<float> apply;
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Make(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

        internal static Tweener Make<T>(UnityEngine.Object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T from = default;
            var tween = new Tweener { target = target, duration = duration };
            tween.begin = () => from = getter();
            tween.apply = t => setter(lerp(from, endValue, t));
            tweens.Add(tween);
            return tween;
        }

        static float Eased(Ease ease, float t) => ease switch
        {
            Ease.Linear => t,
            Ease.InSine => 1 - MathF.Cos(t * MathF.PI / 2),
            Ease.OutSine => MathF.Sin(t * MathF.PI / 2),
            Ease.InOutSine => (1 - MathF.Cos(t * MathF.PI)) / 2,
            Ease.InQuad => t * t,
            Ease.InOutQuad => t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t),
            _ => t * (2 - t),
        };

        /// <summary>Advances the tweens that existed before this call; the start value is read at a tween's
        /// first update. Tweens whose target was destroyed are dropped; a callback's exception is logged.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (var tween in tweens.ToList())
            {
                if (tween.killed) continue;
                if (tween.target is not null && tween.target == null) { tweens.Remove(tween); continue; }
                if (!tween.started) { tween.started = true; tween.begin(); }
                tween.elapsed += deltaTime;
                float t = tween.duration <= 0 ? 1 : Mathf.Clamp01(tween.elapsed / tween.duration);
                tween.apply(Eased(tween.ease, t));
                if (t < 1) continue;
                tweens.Remove(tween);
                if (tween.onComplete != null) Engine.Guard(() => tween.onComplete());
            }
        }

        internal static void Clear() => tweens.Clear();
        internal static void Kill(Tween tween)
        {
            tween.killed = true;
            tweens.Remove(tween);
        }
    }

    /// <summary>
    /// Kill ignores its complete argument, so Kill(true) neither jumps to the end value nor calls
    /// onComplete, unlike DOTween, where it completes the tween first.
    /// </summary>
    public static class TweenExtensions
    {
        /// <summary>Stops the tween where it is, without its callback.</summary>
        public static void Kill(this Tween t, bool complete = false) => DOTween.Kill(t);
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.Make(target, () => target.alpha, x => target.alpha = x, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            DOTween.Make(target, () => target.anchoredPosition, x => target.anchoredPosition = Snap(x, snapping), endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Make(target, () => target.localScale, x => target.localScale = x, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Make(target, () => target.localPosition, x => target.localPosition = Snap(x, snapping), endValue, duration, (a, b, t) => a + (b - a) * t);
    }
}
