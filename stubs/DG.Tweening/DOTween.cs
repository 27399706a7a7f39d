// Stand-in for DOTween (DG.Tweening): tweens and sequences run over the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { OutQuad }

    public abstract class Tween
    {
        internal object id;
        internal bool unscaled;
        internal int loops = 1;
        internal Action onComplete;
        int doneLoops;

        // Runs dt seconds of one loop; returns the time left over once the loop has ended, else -1.
        internal abstract float Run(float dt);
        internal abstract void Rewind();
        internal abstract bool TargetGone { get; }

        // Runs dt seconds with the loops; returns the time left over once all have ended, else -1.
        internal float Step(float dt)
        {
            float left = Run(dt);
            while (left >= 0)
            {
                if (loops >= 0 && ++doneLoops >= loops)
                {
                    if (onComplete != null)
                        onComplete();
                    return left;
                }
                Rewind();
                left = Run(left);
            }
            return -1;
        }

        internal void Restart()
        {
            doneLoops = 0;
            Rewind();
        }
    }

    public class Tweener : Tween
    {
        readonly Transform target;
        readonly Func<Vector3> get;
        readonly Action<Vector3> set;
        readonly Func<Vector3, Vector3> endFrom;
        readonly float duration;
        bool started;
        Vector3 start, end;
        float elapsed;

        internal Tweener(Transform target, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> endFrom, float duration)
        {
            this.target = target;
            this.get = get;
            this.set = set;
            this.endFrom = endFrom;
            this.duration = duration;
            DOTween.Add(this);
        }

        internal override bool TargetGone { get { return !target; } }

        internal override float Run(float dt)
        {
            // The start value is taken when the tween first runs, as DOTween does.
            if (!started)
            {
                started = true;
                start = get();
                end = endFrom(start);
            }
            elapsed += dt;
            float t = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1;
            t = t * (2 - t); // OutQuad, the one ease there is
            set(start + (end - start) * t);
            return elapsed >= duration ? elapsed - duration : -1;
        }

        internal override void Rewind()
        {
            elapsed = 0;
        }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();
        int index;

        internal Sequence()
        {
            DOTween.Add(this);
        }

        public Sequence Append(Tween t)
        {
            // A tween put into a sequence is run by the sequence only.
            DOTween.Remove(t);
            items.Add(t);
            return this;
        }

        internal override bool TargetGone { get { return items.Exists(t => t.TargetGone); } }

        internal override float Run(float dt)
        {
            for (; index < items.Count; index++)
            {
                dt = items[index].Step(dt);
                if (dt < 0)
                    return -1;
            }
            return dt;
        }

        internal override void Rewind()
        {
            index = 0;
            foreach (var t in items)
                t.Restart();
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Engine.Updating += Update;
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>
        /// Matches on the id only, while DOTween's Kill also matches a tween's target. Tweens
        /// appended to a sequence are not in this list, so they are not reached here.
        /// </summary>
        public static void Kill(object id)
        {
            tweens.RemoveAll(t => Equals(t.id, id));
        }

        internal static void Add(Tween t)
        {
            tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!tweens.Contains(t))
                    continue;
                // A tween whose target was destroyed is killed, as DOTween's safe mode does.
                if (t.TargetGone || t.Step(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime) >= 0)
                    tweens.Remove(t);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T OnComplete<T>(this T t, Action action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(Vector3.one * endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, () => target.localScale, v => target.localScale = v, s => endValue, duration);
        }

        /// <summary>
        /// This stub writes the whole local position each frame, so x and z go back to their values
        /// from the tween's first frame. DOTween's DOLocalMoveY changes only y.
        /// </summary>
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => target.localPosition, v => target.localPosition = v,
                s => new Vector3(s.x, endValue, s.z), duration);
        }
    }
}
