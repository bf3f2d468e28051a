// Stand-in for UnityEngine.Random: the engine's shared random source (System.Random underneath).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random();

        /// <summary>Restarts the sequence from a seed (same seed, same numbers).</summary>
        public static void InitState(int seed)
        {
            _random = new System.Random(seed);
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => (float)(_random.NextDouble() * (1.0 + 1e-7));

        /// <summary>An int in [min, max): max is excluded; min when they are equal.</summary>
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            if (min < max)
            {
                return _random.Next(min, max);
            }
            return max + 1 + _random.Next(0, min - max);
        }

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max)
        {
            float t = Mathf.Clamp01(value);
            return min + (max - min) * t;
        }
    }
}
