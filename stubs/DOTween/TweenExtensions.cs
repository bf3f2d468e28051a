// Stand-in for the DOTween plug-in (DG.Tweening): the settings, sequence and shortcut extension methods the game calls.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Settings and callbacks are stored on the tween, which is returned for chaining; the sequence
    /// methods pass through to Sequence's own members.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseKind = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.Delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.Loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.Loops = loops;
            t.LoopKind = loopType;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.StartCallback = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.UpdateCallback = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.CompleteCallback = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.KillCallback = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Append(t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Join(t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.Insert(atPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.AppendInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.AppendCallback(callback);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            s.InsertCallback(atPosition, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete)
        {
            t.Kill(complete);
        }

        /// <summary>
        /// Complete here kills the tween after completing it, as Kill(true) does; in DOTween,
        /// Complete leaves alive a tween whose autoKill is off.
        /// </summary>
        public static void Complete(this Tween t)
        {
            t.Kill(true);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.SetPaused(true);
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            t.SetPaused(false);
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored here and in the next two methods; in DOTween, true rounds the
        /// tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.position, x => target.position = x, endValue, duration).SetTarget(target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration).SetTarget(target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration).SetTarget(target);
        }

        /// <summary>Turns the local euler angles the short way round to the end value.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            TweenerCore<Vector3, Vector3, VectorOptions> t = DOTween.To(() => target.localEulerAngles, x => target.localEulerAngles = x, endValue, duration);
            t.SetTarget(target);
            // Other modes tween the euler angles straight to endValue; in DOTween, the axis-add
            // modes treat endValue as an amount added to the current rotation.
            if (mode == RotateMode.Fast)
            {
                t.AfterStartup = () =>
                {
                    Vector3 s = t.startValue;
                    t.endValue = new Vector3(s.x + Delta(s.x, endValue.x), s.y + Delta(s.y, endValue.y), s.z + Delta(s.z, endValue.z));
                };
            }
            return t;
        }

        private static float Delta(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f)
            {
                d -= 360f;
            }
            if (d < -180f)
            {
                d += 360f;
            }
            return d;
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration).SetTarget(target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }
    }
}
