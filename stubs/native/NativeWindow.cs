// Stand-in for the game's window as the Windows window manager keeps it (read and opened through native/user32.c).
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class NativeWindow
    {
        [DllImport("user32.dll")]
        private static extern void user32_open(string title, int width, int height);

        [DllImport("user32.dll")]
        private static extern IntPtr user32_title();

        [DllImport("user32.dll")]
        private static extern void user32_rect(out int x, out int y, out int width, out int height);

        // Opens the one window at (0, 0) with that title (a player's window is titled with the product name).
        public static void Open(string title, int width, int height) => user32_open(title, width, height);

        public static string Title => Marshal.PtrToStringUTF8(user32_title());

        public static (int X, int Y, int Width, int Height) Rect
        {
            get
            {
                user32_rect(out int x, out int y, out int width, out int height);
                return (x, y, width, height);
            }
        }
    }
}
