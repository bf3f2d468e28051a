// Stand-in for the Unity engine (UnityEngine.Input): keys and the mouse button as set by the host (EngineHost.PressKey, Click).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only some of Unity's key codes are declared here. The ones given keep Unity's numeric
    /// values, so casting between KeyCode and int gives the same numbers as in Unity.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _nextDown = new HashSet<KeyCode>();

        /// <summary>The key goes down and up during the next frame.</summary>
        internal static void Press(KeyCode key)
        {
            _nextDown.Add(key);
        }

        internal static void SetMouseButton(bool held)
        {
            if (held)
            {
                _held.Add(KeyCode.Mouse0);
            }
            else
            {
                _held.Remove(KeyCode.Mouse0);
            }
        }

        internal static void BeginFrame()
        {
            foreach (KeyCode key in _nextDown)
            {
                _down.Add(key);
                _up.Add(key);
                _held.Add(key);
            }
            _nextDown.Clear();
        }

        internal static void EndFrame()
        {
            foreach (KeyCode key in _down)
            {
                _held.Remove(key);
            }
            _down.Clear();
            _up.Clear();
        }

        internal static void Reset()
        {
            _held.Clear();
            _down.Clear();
            _up.Clear();
            _nextDown.Clear();
        }

        public static bool GetKey(KeyCode key)
        {
            return _held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return _up.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return _held.Contains(KeyCode.Mouse0 + button);
        }
    }
}
