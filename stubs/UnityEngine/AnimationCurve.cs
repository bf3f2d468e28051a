// Stand-in for UnityEngine.AnimationCurve and Keyframe: a curve of keys, evaluated by straight lines between them.
using System;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] _keys = new Keyframe[0];

        /// <summary>A curve without keys (a scene's curve comes from the inspector data file: { "keys": [ { "time", "value" } ] }).</summary>
        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])_keys.Clone(); }
            set
            {
                _keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length => _keys.Length;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        /// <summary>The value at a time: 0 without keys, held flat before the first and after the last key.</summary>
        public float Evaluate(float time)
        {
            if (_keys.Length == 0)
            {
                return 0f;
            }
            if (time <= _keys[0].time)
            {
                return _keys[0].value;
            }
            for (int i = 1; i < _keys.Length; i++)
            {
                Keyframe next = _keys[i];
                if (time <= next.time)
                {
                    Keyframe prev = _keys[i - 1];
                    float span = next.time - prev.time;
                    float t = span > 0f ? (time - prev.time) / span : 1f;
                    return prev.value + (next.value - prev.value) * t;
                }
            }
            return _keys[_keys.Length - 1].value;
        }
    }
}
