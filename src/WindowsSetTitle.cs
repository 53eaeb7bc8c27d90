using System.Runtime.InteropServices;
using UnityEngine;
using Application = UnityEngine.Application;

public class WindowsSetTitle
{
#if PLATFORM_STANDALONE_WIN
#region win32
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    public static extern bool SetWindowTextW(System.IntPtr hwnd, string lpString);

    [DllImport("user32.dll")]
    public static extern System.IntPtr FindWindow(string className, string windowName);

    public static void SetWindowTitle(string title)
    {
        SetWindowTextW(FindWindow(null, Application.productName), title);
    }

#endregion win32
    #else
    public static void SetWindowTitle(string title)
    {
      
    }
#endif
}
