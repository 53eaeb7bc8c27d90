/*
 * Holds a single-instance lock file, sizes the game window for the active profile's fullscreen
 * setting, and positions and titles the native window through Win32 calls. Init takes the lock,
 * initializes the profile, then runs the screen check with next set so the Main scene loads
 * afterwards; CheckScreenSize reruns the check without a scene switch. The aspect ratio fields are
 * public and static. The window is found by its title, stored in windowName, so SetWindowTitle
 * must record every rename.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using Profile;
using Belmera.Common.Profiles;
using Belmera.Common.SceneManagement;
using Belmera.Utils.Singleton;
using UnityEngine;

public class ScreensizeManager : ApplicationSingleton<ScreensizeManager>
{
    /// <summary>
    /// Aspect ratio of the monitor, except in windowed mode, where it is set to the clamped target.
    /// </summary>
    public static float FactAspectRatio = 4f / 3f;
    public static float TargetAspectRatio = 4f / 3f;
    private static int windowWidth;
    private static int windowHeight;
    private static string windowName;

    public void CheckScreenSize()
    {
        StartCoroutine(DoCheckScreenSize());
    }

    private static Stream _stream;

    [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
    private static extern bool SetWindowPos(IntPtr hwnd, int hWndInsertAfter, int x, int Y, int cx, int cy, int wFlags);

    public static void SetPosition(int x, int y, int resX = 0, int resY = 0)
    {
        var hWnd = FindWindow(null, windowName);
        // Zero as insert-after places the window on top. Flag 1 (no resize) is passed when either
        // size is zero, so only the position changes.
        SetWindowPos(hWnd, 0, x, y, resX, resY, resX * resY == 0 ? 1 : 0);
    }

    [DllImport("user32.dll", EntryPoint = "FindWindow")]
    public static extern IntPtr FindWindow(System.String className, System.String windowName);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    public static extern bool SetWindowText(IntPtr hwnd, string lpString);

    public static void SetWindowTitle(string title)
    {
        // Assumes the window still carries the product name. After the rename, windowName holds
        // the new title so later lookups find the window.
        windowName = Application.productName;
        SetWindowText(FindWindow(null, windowName), title);
        windowName = title;
    }

    private IEnumerator DoCheckScreenSize(bool next = false)
    {
        WaitForSecondsRealtime wait = new WaitForSecondsRealtime(0.1f);
        if (ProfileManager.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().Fullscreen)
        {
            Screen.fullScreen = true;
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
            FactAspectRatio = (float) Screen.currentResolution.width / Screen.currentResolution.height;
            // Clamps the ratio to between 4:3 and 16:9. A 2560x1080 monitor gives 2.37, clamped to
            // 1.78, so the resolution becomes 1920x1080.
            TargetAspectRatio = Mathf.Clamp(FactAspectRatio, 4f / 3f, 16f / 9f);
            Screen.SetResolution((int)(Screen.currentResolution.height * TargetAspectRatio), Screen.currentResolution.height, FullScreenMode.FullScreenWindow);
        }
        else
        {
            Screen.fullScreen = false;
            Screen.fullScreenMode = FullScreenMode.Windowed;
            // Example on a 1920x1080 monitor: the height is min(768, 880) = 768 and the width is
            // 768 × 1.78 = 1365.
            windowHeight = Mathf.Min(768, Screen.currentResolution.height - 200);
            FactAspectRatio = (float)Screen.currentResolution.width / Screen.currentResolution.height;
            TargetAspectRatio = Mathf.Clamp(FactAspectRatio, 4f / 3f, 16f / 9f);
            FactAspectRatio = TargetAspectRatio;
            windowWidth = (int)(windowHeight * TargetAspectRatio);
            Screen.SetResolution(windowWidth, windowHeight, FullScreenMode.Windowed);
        }

        // Centering happens after a 0.1 s real-time wait. On 1920x1080, the 1365x768 window is
        // moved to 277, 156.
        yield return wait;
        if (!ProfileManager.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().Fullscreen)
        {
            SetPosition((Screen.currentResolution.width - windowWidth) / 2, (Screen.currentResolution.height - windowHeight) / 2, 0, 0);
        }

        if (next)
        {
            SceneSwitcher.Instance.SwitchScene("Main");
        }
    }

    protected override void Init()
    {
        // The file is opened with no sharing and kept open in _stream for the application's life.
        // A second running copy therefore fails to open it and quits.
        var filename = Path.Combine(ProfileManager.ProfilesPath, "unique.tmp");
        try {
            _stream = File.Open(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite,
                FileShare.None);
            if (!_stream.CanWrite)
            {
                Application.Quit();
            }
        }
        catch (Exception)
        {
            Application.Quit();
        }
        EmergencyCrewPlayerProfile.Initialize();
        
        windowName ??= Application.productName;
        StartCoroutine(DoCheckScreenSize(true));
    }

    protected override void OnDestroy()
    {
        // Closing the stream releases the lock file.
        _stream?.Close();
    }
}
