// Stand-in for Unity's UnityEngine.Input, KeyCode and GUILayout.Button: state set by Engine.PressKey / PressGuiButton.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Input
    {
        private static HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _up = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => _down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);

        internal static void Press(KeyCode key) => _pressed.Add(key);

        // A pressed key is down (and held) for one frame, then up in the next.
        internal static void NextFrame()
        {
            _up = _down;
            _down = _pressed;
            _pressed = new HashSet<KeyCode>();
        }

        internal static void Reset()
        {
            _pressed.Clear();
            _down.Clear();
            _up.Clear();
        }
    }

    public static class GUILayout
    {
        private static readonly HashSet<string> _pressed = new HashSet<string>();
        private static readonly HashSet<string> _pressedThisFrame = new HashSet<string>();

        // True once, in the OnGUI after Engine.PressGuiButton(text).
        public static bool Button(string text) => _pressedThisFrame.Remove(text);

        internal static void Press(string text) => _pressed.Add(text);

        internal static void BeginFrame()
        {
            _pressedThisFrame.UnionWith(_pressed);
            _pressed.Clear();
        }

        internal static void EndFrame() => _pressedThisFrame.Clear();

        internal static void Reset()
        {
            _pressed.Clear();
            _pressedThisFrame.Clear();
        }
    }
}
