// Stand-in for Unity's UnityEngine.Input, KeyCode and GUILayout.Button: state set by Engine.PressKey / PressGuiButton;
// and for UnityEngine.Cursor, which keeps the picture it was given.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        E = 101
    }

    public static class Input
    {
        private static HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _up = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => _down.Contains(key);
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

    public enum CursorMode
    {
        Auto
    }

    public static class Cursor
    {
        // The picture set last; null is the system cursor.
        public static Texture2D Texture { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => Texture = texture;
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
