// Stand-in for the DOTween plug-in (DG.Tweening): tweens move values over the engine stand-in's time and call OnStart/OnUpdate/OnComplete in order; sequences run their parts in turn.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only the sine, quad, cubic and back eases exist in this stub; DOTween's Ease also has expo,
    /// circ, elastic, bounce, flash and others.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InBack,
        OutBack,
        InOutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        /// <summary>
        /// Incremental plays like Restart in this stub, since nothing shifts the values; in DOTween
        /// each incremental loop carries on from where the last one ended.
        /// </summary>
        Incremental
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        WorldAxisAdd,
        LocalAxisAdd
    }

    public static class DOTween
    {
        private static readonly List<Tween> _active = new List<Tween>();

        static DOTween()
        {
            EngineHost.BeforeFrame += Update;
        }

        internal static void Add(Tween t)
        {
            _active.Add(t);
        }

        /// <summary>A tween placed in a sequence is run by the sequence, not on its own.</summary>
        internal static void Adopt(Tween t)
        {
            _active.Remove(t);
        }

        private static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in _active.ToArray())
            {
                if (t.Advance(dt))
                {
                    _active.Remove(t);
                }
            }
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration,
                (a, b, f) => new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f));
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration,
                (a, b, f) => new Vector2(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f));
        }

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration,
                (a, b, f) => new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f));
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Kills the tweens set on that target; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in _active.ToArray())
            {
                if (Equals(t.target, targetOrId) || Equals(t.id, targetOrId))
                {
                    t.Kill(complete);
                    _active.Remove(t);
                    count++;
                }
            }
            return count;
        }

        public static int KillAll(bool complete = false)
        {
            int count = _active.Count;
            foreach (Tween t in _active.ToArray())
            {
                t.Kill(complete);
            }
            _active.Clear();
            return count;
        }
    }

    public abstract class Tween
    {
        public object target;
        public object id;
        internal float Delay;
        internal float Duration;
        internal int Loops = 1;
        internal LoopType LoopKind = LoopType.Restart;
        internal Ease EaseKind = Ease.OutQuad;
        internal TweenCallback StartCallback;
        internal TweenCallback UpdateCallback;
        internal TweenCallback CompleteCallback;
        internal TweenCallback KillCallback;
        internal bool InSequence;
        private float _time;
        private bool _started;
        private bool _completed;
        private bool _killed;
        private bool _paused;

        protected Tween(float duration)
        {
            Duration = Math.Max(0f, duration);
            DOTween.Add(this);
        }

        public bool IsPlaying()
        {
            return !_killed && !_completed && !_paused;
        }

        /// <summary>The whole length (all loops) after the delay; infinite loops count as one.</summary>
        internal virtual float FullDuration
        {
            get { return Duration * Math.Max(1, Loops); }
        }

        internal void SetPaused(bool paused)
        {
            _paused = paused;
        }

        internal bool Advance(float dt)
        {
            if (_killed || _completed)
            {
                return true;
            }
            if (_paused)
            {
                return false;
            }
            return SetTime(_time + dt);
        }

        /// <summary>Moves the tween to that time (counted from its creation, delay included); true when it is over.</summary>
        internal bool SetTime(float time)
        {
            if (_killed || _completed)
            {
                return true;
            }
            if (target is UnityEngine.Object o && !o)
            {
                _killed = true;
                return true;
            }
            _time = time;
            if (_time < Delay)
            {
                return false;
            }
            if (!_started)
            {
                _started = true;
                Startup();
                Call(StartCallback);
            }
            float t = _time - Delay;
            bool done = Loops >= 0 && t >= Duration * Math.Max(1, Loops);
            float local;
            bool backwards = false;
            if (Duration <= 0f)
            {
                local = 1f;
                done = Loops >= 0;
            }
            else if (done)
            {
                local = Duration;
                backwards = LoopKind == LoopType.Yoyo && Math.Max(1, Loops) % 2 == 0;
            }
            else
            {
                int loop = (int)(t / Duration);
                local = t - loop * Duration;
                backwards = LoopKind == LoopType.Yoyo && loop % 2 == 1;
                if (LoopKind == LoopType.Restart && loop > 0 && local == 0f)
                {
                    local = 0f;
                }
            }
            float fraction = Duration <= 0f ? 1f : local / Duration;
            if (backwards)
            {
                fraction = 1f - fraction;
            }
            Apply(fraction, t);
            Call(UpdateCallback);
            if (done)
            {
                _completed = true;
                Call(CompleteCallback);
                _killed = true;
                Call(KillCallback);
            }
            return done;
        }

        /// <summary>Sets the value at that fraction of one loop (before easing); elapsed is the time since the start.</summary>
        internal abstract void Apply(float fraction, float elapsed);

        internal virtual void Startup()
        {
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                EngineHost.ReportException(e, "DOTween callback");
            }
        }

        public void Kill(bool complete = false)
        {
            if (_killed)
            {
                return;
            }
            if (complete && !_completed)
            {
                SetTime(float.MaxValue / 4f);
                return;
            }
            _killed = true;
            Call(KillCallback);
        }

        internal static float Evaluate(Ease ease, float x)
        {
            const float back = 1.70158f;
            switch (ease)
            {
                case Ease.Linear:
                    return x;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(x * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(x * Math.PI / 2);
                case Ease.InOutSine:
                    return -((float)Math.Cos(Math.PI * x) - 1f) / 2f;
                case Ease.InQuad:
                    return x * x;
                case Ease.Unset:
                case Ease.OutQuad:
                    return 1f - (1f - x) * (1f - x);
                case Ease.InOutQuad:
                    return x < 0.5f ? 2f * x * x : 1f - (-2f * x + 2f) * (-2f * x + 2f) / 2f;
                case Ease.InCubic:
                    return x * x * x;
                case Ease.OutCubic:
                    return 1f - (1f - x) * (1f - x) * (1f - x);
                case Ease.InOutCubic:
                    return x < 0.5f ? 4f * x * x * x : 1f - (float)Math.Pow(-2f * x + 2f, 3) / 2f;
                case Ease.InBack:
                    return (back + 1f) * x * x * x - back * x * x;
                case Ease.OutBack:
                    return 1f + (back + 1f) * (float)Math.Pow(x - 1f, 3) + back * (float)Math.Pow(x - 1f, 2);
                case Ease.InOutBack:
                    const float b2 = back * 1.525f;
                    return x < 0.5f
                        ? (float)(Math.Pow(2 * x, 2) * ((b2 + 1) * 2 * x - b2)) / 2f
                        : (float)(Math.Pow(2 * x - 2, 2) * ((b2 + 1) * (x * 2 - 2) + b2) + 2) / 2f;
                default:
                    return x;
            }
        }
    }

    public abstract class Tweener : Tween
    {
        protected Tweener(float duration) : base(duration)
        {
        }
    }

    /// <summary>Tweens run one after another (Append), together (Join), at set times (Insert), with callbacks and intervals.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> _parts = new List<(float, Tween)>();
        private readonly List<(float at, TweenCallback callback)> _callbacks = new List<(float, TweenCallback)>();
        private readonly HashSet<int> _called = new HashSet<int>();
        private float _lastAppendAt;

        internal Sequence() : base(0f)
        {
            EaseKind = Ease.Linear;
        }

        internal void Insert(float at, Tween t)
        {
            DOTween.Adopt(t);
            t.InSequence = true;
            _parts.Add((at, t));
            Duration = Math.Max(Duration, at + t.Delay + t.FullDuration);
        }

        internal void Append(Tween t)
        {
            _lastAppendAt = Duration;
            Insert(Duration, t);
        }

        internal void Join(Tween t)
        {
            Insert(_lastAppendAt, t);
        }

        internal void AppendInterval(float interval)
        {
            _lastAppendAt = Duration;
            Duration += interval;
        }

        internal void InsertCallback(float at, TweenCallback callback)
        {
            _callbacks.Add((at, callback));
            Duration = Math.Max(Duration, at);
        }

        internal void AppendCallback(TweenCallback callback)
        {
            InsertCallback(Duration, callback);
        }

        /// <summary>
        /// This stub ignores the fraction, so a sequence's own ease never applies, unlike DOTween,
        /// which eases the sequence timeline. Time is capped at Duration and each callback fires
        /// only once, so a looping sequence does not replay its parts or callbacks after the first
        /// pass.
        /// </summary>
        internal override void Apply(float fraction, float elapsed)
        {
            float time = Math.Min(elapsed, Duration);
            List<(float at, object part)> due = new List<(float, object)>();
            foreach ((float at, Tween tween) in _parts)
            {
                if (time >= at)
                {
                    due.Add((at, tween));
                }
            }
            for (int i = 0; i < _callbacks.Count; i++)
            {
                if (time >= _callbacks[i].at && !_called.Contains(i))
                {
                    _called.Add(i);
                    due.Add((_callbacks[i].at, _callbacks[i].callback));
                }
            }
            due.Sort((a, b) => a.at.CompareTo(b.at));
            foreach ((float at, object part) in due)
            {
                if (part is Tween tween)
                {
                    tween.SetTime(time - at);
                }
                else
                {
                    Call((TweenCallback)part);
                }
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// endValue is cast to T1 through object, so only tweens whose two value types match work in
    /// this stub. DOTween also has tweeners with differing types, such as a Quaternion value driven
    /// by a Vector3 end value.
    /// </summary>
    public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly DOGetter<T1> _getter;
        private readonly DOSetter<T1> _setter;
        private readonly Func<T1, T1, float, T1> _lerp;
        public T1 startValue;
        public T2 endValue;
        internal Action AfterStartup;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T1, float, T1> lerp) : base(duration)
        {
            _getter = getter;
            _setter = setter;
            _lerp = lerp;
            this.endValue = endValue;
        }

        internal override void Startup()
        {
            startValue = _getter();
            AfterStartup?.Invoke();
        }

        internal override void Apply(float fraction, float elapsed)
        {
            _setter(_lerp(startValue, (T1)(object)endValue, Evaluate(EaseKind, fraction)));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// The options structs are empty in this stub, while DOTween's carry settings such as axis
    /// constraint and snapping.
    /// </summary>
    public struct VectorOptions
    {
    }

    public struct ColorOptions
    {
    }

    public struct FloatOptions
    {
    }
}
