// Stand-in for DOTween's sequences and the shortcuts the app puts in them: a sequence plays the
// tweens appended to it one after another (a joined tween starts with the one before it) on its own
// timeline; Kill stops a tween, Kill(true) first sets its end values. DOScale, DOLookAt and
// DOFieldOfView are linear tweens of the scale, the rotation and the field of view.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum AxisConstraint
    {
        None = 0,
        X = 2,
        Y = 4,
        Z = 8,
        W = 16
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        float lastStart;

        internal Sequence()
        {
        }

        public Sequence Append(Tween tween)
        {
            return Insert(duration, tween);
        }

        public Sequence Join(Tween tween)
        {
            return Insert(lastStart, tween);
        }

        Sequence Insert(float at, Tween tween)
        {
            DOTween.Detach(tween);
            items.Add(new KeyValuePair<float, Tween>(at, tween));
            lastStart = at;
            duration = Mathf.Max(duration, at + tween.duration);
            return this;
        }

        protected override void Apply(float fraction)
        {
            var time = fraction * duration;
            foreach (var item in items)
            {
                var tween = item.Value;
                if (tween.IsComplete || tween.killed || time < item.Key) continue;
                if (time >= item.Key + tween.duration)
                {
                    tween.Complete();
                }
                else
                {
                    tween.ApplyAt((time - item.Key) / tween.duration);
                }
            }
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T tween) where T : Tween
        {
            return tween;
        }

        public static void Kill(this Tween tween, bool complete = false)
        {
            if (tween.killed || tween.IsComplete) return;
            if (complete) tween.Complete();
            tween.killed = true;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.localScale;
            return DOTween.Start(new Tweener(f => target.localScale = start + (endValue - start) * f), duration);
        }

        /// <summary>Turns the transform to face the point towards.</summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
        {
            var start = target.rotation;
            var end = Quaternion.LookRotation(towards - target.position, up ?? Vector3.up);
            return DOTween.Start(new Tweener(f => target.rotation = Quaternion.Slerp(start, end, f)), duration);
        }

        /// <summary>Shakes the scale about its start value and ends on it (the shake itself is plain).</summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            var start = target.localScale;
            return DOTween.Start(new Tweener(f => target.localScale = start), duration);
        }

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            var start = target.fieldOfView;
            return DOTween.Start(new Tweener(f => target.fieldOfView = start + (endValue - start) * f), duration);
        }
    }
}
