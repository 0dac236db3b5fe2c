// Stand-in for the DG.Tweening tween library: a small working replacement with the members the game's
// scripts call, written from those calls. Tweens tick on the engine's clock, through a hidden object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease { Linear }

    public enum LoopType { Restart, Yoyo }

    public class Tween
    {
        internal object target;
        internal float duration;
        internal Action<float> update;
        float elapsed;
        int loops = 1, loopsDone;
        LoopType loopType;
        AnimationCurve curve;
        TweenCallback onComplete;
        internal bool killed;

        internal Tween(object target, float duration, Action<float> update)
        {
            this.target = target;
            this.duration = duration;
            this.update = update;
            TweenRunner.Tweens.Add(this);
        }

        public Tween SetEase(Ease ease)
        {
            curve = null;
            return this;
        }

        public Tween SetEase(AnimationCurve curve)
        {
            this.curve = curve;
            return this;
        }

        /// <summary>-1 loops for ever.</summary>
        public Tween SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public void Kill() => killed = true;

        internal void Tick(float deltaTime)
        {
            elapsed += deltaTime;
            float position = duration > 0 ? Math.Min(elapsed / duration, 1) : 1;
            if (loopType == LoopType.Yoyo && loopsDone % 2 == 1) position = 1 - position;
            update?.Invoke(curve != null ? curve.Evaluate(position) : position);
            if (elapsed < duration) return;
            loopsDone++;
            if (loops == -1 || loopsDone < loops)
            {
                elapsed -= duration;
                return;
            }
            killed = true;
            onComplete?.Invoke();
        }
    }

    /// <summary>The hidden object whose Update ticks every live tween once a frame.</summary>
    internal class TweenRunner : MonoBehaviour
    {
        static TweenRunner runner;
        readonly List<Tween> tweens = new List<Tween>();

        internal static List<Tween> Tweens
        {
            get
            {
                if (runner == null) runner = new GameObject("[tweens]").AddComponent<TweenRunner>();
                return runner.tweens;
            }
        }

        internal static IEnumerable<Tween> Live => runner == null ? Enumerable.Empty<Tween>() : runner.tweens.Where(t => !t.killed);

        private void Update()
        {
            foreach (var tween in tweens.ToList())
                if (!tween.killed) tween.Tick(Time.deltaTime);
            tweens.RemoveAll(t => t.killed);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback) => new Tween(null, delay, null).OnComplete(callback);

        /// <summary>Calls back with the interpolated value every frame.</summary>
        public static Tween Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate) =>
            new Tween(null, duration, t => onVirtualUpdate(from + (to - from) * t));
    }

    public static class ShortcutExtensions
    {
        public static Tween DOFade(this Image target, float endValue, float duration)
        {
            float from = target.color.a;
            return new Tween(target, duration, t =>
            {
                var c = target.color;
                target.color = new Color(c.r, c.g, c.b, from + (endValue - from) * t);
            });
        }

        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            float from = target.localScale.x;
            return new Tween(target, duration, t =>
            {
                float scale = from + (endValue - from) * t;
                target.localScale = new Vector3(scale, scale, scale);
            });
        }

        /// <summary>Kills every tween on this target.</summary>
        public static void DOKill(this Component target)
        {
            foreach (var tween in TweenRunner.Live.Where(t => t.target == (object)target)) tween.Kill();
        }
    }
}
