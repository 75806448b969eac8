// Stand-in for DOTween (DG.Tweening): tweens of a float or a colour's alpha that run on the frame
// loop's game time, linearly unless eased (Ease.cs), and call OnComplete when they reach their end value; sequences of
// them (Sequence.cs).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
    public delegate void TweenCallback();

    public abstract class Tween
    {
        float elapsed;
        internal float duration;
        internal TweenCallback onComplete;
        internal Ease ease = Ease.Linear;

        internal bool killed;

        public bool IsComplete { get; private set; }

        protected abstract void Apply(float fraction);

        internal void ApplyAt(float fraction)
        {
            Apply(fraction);
        }

        internal void Complete()
        {
            Apply(1f);
            IsComplete = true;
            if (onComplete != null) onComplete();
        }

        internal void Step(float deltaTime)
        {
            elapsed += deltaTime;
            var fraction = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
            Apply(EaseCurve.Evaluate(ease, fraction));
            if (fraction < 1f) return;
            IsComplete = true;
            if (onComplete != null) onComplete();
        }
    }

    public class Tweener : Tween
    {
        readonly Action<float> apply;

        internal Tweener(Action<float> apply)
        {
            this.apply = apply;
        }

        protected override void Apply(float fraction)
        {
            apply(fraction);
        }
    }

    /// <summary>Which of the engine's updates moves a tween.</summary>
    public enum UpdateType
    {
        Normal,
        Late,
        Fixed,
        Manual
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        /// <summary>Every tween here moves on the frame loop's update, whatever the time scale.</summary>
        public static T SetUpdate<T>(this T tween, UpdateType updateType, bool isIndependentUpdate) where T : Tween
        {
            return tween;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();
        static bool hooked;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var start = getter();
            return Start(new Tweener(f => setter(start + (endValue - start) * f)), duration);
        }

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            var start = getter();
            return Start(new Tweener(f =>
            {
                var c = getter();
                c.a = start.a + (endValue - start.a) * f;
                setter(c);
            }), duration);
        }

        /// <summary>An empty sequence: the tweens appended to it run one after another on its timeline.</summary>
        public static Sequence Sequence()
        {
            return Start(new Sequence(), 0f);
        }

        internal static void Detach(Tween tween)
        {
            running.Remove(tween);
        }

        internal static T Start<T>(T tween, float duration) where T : Tween
        {
            if (!hooked)
            {
                hooked = true;
                EngineLoop.AfterUpdate += Update;
                EngineLoop.ResetHooks += () => running.Clear();
            }
            tween.duration = duration;
            running.Add(tween);
            return tween;
        }

        static void Update()
        {
            foreach (var tween in running.ToArray())
            {
                if (tween.killed) continue;
                // As DOTween's safe mode: a tween that fails (its target destroyed) is killed, with a warning.
                try
                {
                    tween.Step(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween safe mode: a tween was killed: " + e.Message);
                    tween.killed = true;
                }
            }
            running.RemoveAll(t => t.IsComplete || t.killed);
        }
    }
}
