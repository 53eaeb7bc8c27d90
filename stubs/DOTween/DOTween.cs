// Stand-in for the DOTween package (DG.Tweening): tweens, sequences and their settings, advanced by the Engine loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    /// <summary>
    /// Only ErrorsOnly exists here, while DOTween's LogBehaviour also has Default and Verbose.
    /// </summary>
    public enum LogBehaviour
    {
        ErrorsOnly
    }

    /// <summary>
    /// Incremental loops are not available here, unlike DOTween's LoopType.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public delegate void TweenCallback();

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        /// <summary>
        /// Ignores all its arguments and does nothing here, while DOTween.Init applies these
        /// settings.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
        }

        /// <summary>
        /// Interpolates linearly in this stub, while DOTween eases with its default OutQuad unless
        /// SetEase is called.
        /// </summary>
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Tweener.Create(null, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);

        public static Sequence Sequence() => Add(new Sequence());

        // Infinite loops are left running, as DOTween does.
        public static void CompleteAll(bool withCallbacks = false)
        {
            foreach (Tween tween in _tweens.ToArray())
            {
                if (tween.Loops < 0 || !_tweens.Remove(tween) || tween.TargetDestroyed)
                {
                    continue;
                }
                Run(tween, () => tween.Goto(tween.Duration(), withCallbacks));
            }
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            _tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween) => _tweens.Remove(tween);

        // Tweens created during this tick start in the next one.
        internal static void Tick(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween tween in _tweens.ToArray())
            {
                if (!_tweens.Contains(tween))
                {
                    continue;
                }
                if (tween.TargetDestroyed)
                {
                    _tweens.Remove(tween);
                    continue;
                }
                // Always advances by scaled time, and unscaledDeltaTime is never used, while
                // DOTween can update tweens independently of timeScale.
                tween.Elapsed += deltaTime;
                Run(tween, () => tween.Goto(tween.Elapsed, true));
                if (tween.Done)
                {
                    _tweens.Remove(tween);
                }
            }
        }

        internal static void Clear() => _tweens.Clear();

        // As DOTween's safe mode: a failing tween is logged and dropped.
        private static void Run(Tween tween, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                _tweens.Remove(tween);
                Debug.LogException(e);
            }
        }
    }

    public abstract class Tween
    {
        internal int Loops = 1;
        internal LoopType LoopType;
        internal bool Relative;
        internal bool Started;
        internal bool Done;
        internal float Elapsed;
        private int _loop;

        internal abstract float LoopDuration { get; }

        internal abstract bool TargetDestroyed { get; }

        public float Duration(bool includeLoops = true) =>
            !includeLoops ? LoopDuration : Loops < 0 ? float.PositiveInfinity : LoopDuration * Loops;

        internal virtual void Begin()
        {
        }

        // Sets the tween to `position` (0..LoopDuration) of one loop; callbacks fire when passed forwards.
        internal abstract void Apply(float position, bool callbacks, bool forward);

        internal virtual void NewLoop()
        {
        }

        // Moves the tween to `time` since its start, over all its loops.
        internal void Goto(float time, bool callbacks)
        {
            if (!Started)
            {
                Started = true;
                Begin();
            }
            float d = LoopDuration;
            Done = Loops >= 0 && time >= d * Loops;
            int loop = Done ? Math.Max(Loops, 1) - 1 : d > 0 ? (int)(time / d) : 0;
            for (; _loop < loop; _loop++)
            {
                bool wasForward = IsForward(_loop);
                Apply(wasForward ? d : 0, callbacks, wasForward);
                NewLoop();
            }
            _loop = loop;
            float position = Done ? d : time - loop * d;
            bool forward = IsForward(loop);
            Apply(forward ? position : d - position, callbacks, forward);
        }

        private bool IsForward(int loop) => LoopType != LoopType.Yoyo || loop % 2 == 0;

        internal static bool Destroyed(Object target) => !ReferenceEquals(target, null) && target == null;
    }

    public class Tweener : Tween
    {
        private readonly Object _target;
        private readonly float _duration;
        private readonly Action _begin;
        private readonly Action<float> _apply;

        private Tweener(Object target, float duration, Action begin, Action<float> apply)
        {
            _target = target;
            _duration = duration;
            _begin = begin;
            _apply = apply;
        }

        internal override float LoopDuration => _duration;

        internal override bool TargetDestroyed => Destroyed(_target);

        // The start value is read when the tween starts playing; a relative end value is added to it.
        internal static Tweener Create<T>(Object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            T from = default;
            T to = endValue;
            Tweener tweener = null;
            tweener = new Tweener(target, duration,
                () =>
                {
                    from = getter();
                    to = tweener.Relative ? add(from, endValue) : endValue;
                },
                f => setter(f >= 1f ? to : f <= 0f ? from : lerp(from, to, f)));
            return DOTween.Add(tweener);
        }

        internal override void Begin() => _begin();

        internal override void Apply(float position, bool callbacks, bool forward) =>
            _apply(_duration > 0 ? position / _duration : 1f);
    }

    public class Sequence : Tween
    {
        private readonly List<(float At, Tween Tween, TweenCallback Callback)> _items = new List<(float, Tween, TweenCallback)>();
        private float _duration;
        private float _lastAt;
        private float _position = -1f;

        internal Sequence()
        {
        }

        internal override float LoopDuration => _duration;

        internal override bool TargetDestroyed => _items.Exists(i => i.Tween != null && i.Tween.TargetDestroyed);

        public Sequence Append(Tween t) => Insert(_duration, t);

        public Sequence Join(Tween t) => Insert(_lastAt, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Remove(t);
            _items.Add((atPosition, t, null));
            _lastAt = atPosition;
            _duration = Math.Max(_duration, atPosition + t.Duration());
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            _items.Add((_duration, null, callback));
            _lastAt = _duration;
            return this;
        }

        // A nested tween starts (reads its start value) when the sequence reaches it.
        internal override void Apply(float position, bool callbacks, bool forward)
        {
            foreach ((float at, Tween tween, TweenCallback callback) in _items)
            {
                if (tween != null)
                {
                    if (position >= at || tween.Started)
                    {
                        tween.Goto(Math.Clamp(position - at, 0f, tween.Duration()), callbacks);
                    }
                }
                else if (callbacks && forward && _position < at && at <= position)
                {
                    callback();
                }
            }
            _position = position;
        }

        internal override void NewLoop() => _position = -1f;
    }

    public static class TweenSettingsExtensions
    {
        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.Relative = true;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.Loops = loops;
            t.LoopType = loopType;
            return t;
        }
    }

    public static class TweenExtensions
    {
        // Tweens play on their own from the next tick; Play only returns the tween.
        public static T Play<T>(this T t) where T : Tween => t;
    }
}
