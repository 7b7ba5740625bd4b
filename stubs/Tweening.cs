// Stand-in for DOTween (DG.Tweening): the transform tweens the game starts, advanced once a frame
// by Engine.Step, with their ease and onComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { OutQuad, OutQuart, OutBack }

    public delegate void TweenCallback();

    public class Tween
    {
        internal Transform target;
        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;
        internal Action<float> apply;
        public TweenCallback onComplete;
    }

    public class Tweener : Tween
    {
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener To(Transform target, float duration, Action<float> apply)
        {
            var t = new Tweener { target = target, duration = duration, apply = apply };
            tweens.Add(t);
            return t;
        }

        internal static void Clear() { tweens.Clear(); }

        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!tweens.Contains(t)) continue;
                t.elapsed += dt;
                float k = t.duration <= 0 ? 1 : Mathf.Min(1, t.elapsed / t.duration);
                t.apply(Evaluate(t.ease, k));
                if (k >= 1) Finish(t);
            }
        }

        internal static int Complete(Transform target)
        {
            int count = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.target != target || !tweens.Contains(t)) continue;
                t.apply(1);
                Finish(t);
                count++;
            }
            return count;
        }

        static void Finish(Tween t)
        {
            tweens.Remove(t);
            if (t.onComplete != null) t.onComplete();
        }

        static float Evaluate(Ease ease, float k)
        {
            float r = 1 - k;
            switch (ease)
            {
                case Ease.OutQuart: return 1 - r * r * r * r;
                case Ease.OutBack: return 1 + 2.70158f * -r * r * r + 1.70158f * r * r;
                default: return 1 - r * r;
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            // The start value is read at this call, whereas DOTween reads it when the tween first
            // starts, so a move made in between is lost here.
            var from = target.position;
            return DOTween.To(target, duration, k => target.position = from + (endValue - from) * k);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            var from = target.localScale;
            return DOTween.To(target, duration, k => target.localScale = from + (Vector3.one * endValue - from) * k);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float from = target.localPosition.y;
            return DOTween.To(target, duration, k => target.localPosition = new Vector3(target.localPosition.x, from + (endValue - from) * k, target.localPosition.z));
        }

        public static int DOComplete(this Transform target)
        {
            return DOTween.Complete(target);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }
}
