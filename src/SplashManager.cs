/*
 * Plays a sequence of splash images from a logo folder outside the data folder, then switches to
 * the ScreenCheck scene. Start parses config.csv into a queue, LoadSplashes turns each image file
 * into a sprite, and ShowNextSplash dequeues and shows the sprites one by one. A click stops the
 * running coroutine and restarts loading for whatever remains in the queue. Awake also prepares
 * the player profile, sets the window title once localization is ready, and enables cheats if a
 * marker file exists in streaming assets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DG.Tweening;
using Profile;
using Belmera.Common;
using Belmera.Common.Localization;
using Belmera.Common.Profiles;
using Belmera.Common.SceneManagement;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class SplashManager : MonoBehaviour
{
    private class SplashImage
    {
        public string ImageName;

        public float Duration;

        public Sprite Image;

        public bool Stretch;
    }

    public const string MAIN_SCENE = "ScreenCheck";

    [SerializeField]
    private Image _logo;

    private Queue<SplashImage> _splashes;
    private Coroutine _splashCoroutine;
    /// <summary>
    /// Cleared while a click's fade-out runs, so further clicks are ignored until loading restarts.
    /// </summary>
    private bool _canSkip;
    private string logoPath;

    private void Awake()
    {
        _canSkip = true;
        EmergencyCrewPlayerProfile.Initialize();
        // Re-selects the active profile by its own player name.
        ProfileManager.Instance.SetActiveProfile<EmergencyCrewPlayerProfile>(ProfileManager.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().PlayerName);
        StartCoroutine(WaitLocalizationLoad());
        if (File.Exists(Path.Combine(Application.streamingAssetsPath, "EmergencyTeamWantsToCheat")))
        {
            Cheats.Enabled = true;
        }
    }

    private IEnumerator WaitLocalizationLoad()
    {
        // Polls every frame until the localization manager exists and has loaded, then waits one
        // more frame before reading the localized title.
        while (LocalizationManager.Instance == null || !LocalizationManager.IsInited)
        {
            yield return null;
        }
        yield return null;
        Debug.LogError(LocalizationManager.Instance.GetString("application_name"));
        ScreensizeManager.SetWindowTitle(LocalizationManager.Instance.GetString("application_name"));
    }

    private void Start()
    {
        _splashes = new Queue<SplashImage>();
        var streamingAssetsInfo = new DirectoryInfo(Application.streamingAssetsPath);
        // Two levels above StreamingAssets, which in a Windows player is the folder holding the
        // executable.
        logoPath = Path.Combine(streamingAssetsInfo.Parent.Parent.ToString(), "logo");
        var lines = File.ReadAllLines(Path.Combine(logoPath, "config.csv"));
        foreach (var lineConfig in lines)
        {
            // Blank lines and lines starting with # are skipped.
            if (string.IsNullOrWhiteSpace(lineConfig) || lineConfig[0] == '#')
            {
                continue;
            }

            // Each line reads name;seconds;stretch, for example intro.png;2.5;true. The duration
            // uses invariant culture, so 2.5 parses on any locale; a short or malformed line
            // throws and stops Start.
            var splashSettings = lineConfig.Split(';');

            SplashImage splash = new SplashImage()
            {
                ImageName = splashSettings[0],
                Duration = float.Parse(splashSettings[1], CultureInfo.InvariantCulture),
                Stretch = bool.Parse(splashSettings[2])
            };
            _splashes.Enqueue(splash);
        }
        _splashCoroutine = StartCoroutine(LoadSplashes(_splashes));
    }

    private IEnumerator LoadSplashes(IEnumerable<SplashImage> splashes)
    {
        foreach (var splash in splashes)
        {
            using var localFile = new WWW("file://" + Path.Combine(logoPath, splash.ImageName));
            yield return localFile;
            var texture = localFile.texture;
            // A pivot of zero puts the sprite's origin at its bottom-left corner.
            splash.Image = Sprite.Create(texture,new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }

        // Showing starts only after every remaining image has loaded.
        _splashCoroutine = StartCoroutine(ShowNextSplash());
    }

    public void ClickSplash()
    {
        if (!_canSkip)
        {
            return;
        }

        _canSkip = false;
        // Stops whichever coroutine is running, loading or showing. A click during loading
        // restarts the loading, and since nothing was dequeued yet, the first splash still shows.
        StopCoroutine(_splashCoroutine);
        StartCoroutine(ShowNextSplashClick());
    }

    IEnumerator ShowNextSplashClick()
    {
        _logo.DOFade(0, 0.2f);
        yield return new WaitForSeconds(0.2f);
        // The current splash was already dequeued, so reloading moves on to the next one; the
        // remaining images are loaded again.
        _splashCoroutine = StartCoroutine(LoadSplashes(_splashes));
        _canSkip = true;
    }

    private IEnumerator ShowNextSplash()
    {
        while (_splashes.Count > 0)
        {
            SplashImage splash = _splashes.Dequeue();

            _logo.sprite = splash.Image;
            if (splash.Stretch)
            {
                // Stretch sizes the logo to this object's rect; otherwise the image keeps its
                // pixel size.
                _logo.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (transform as RectTransform).rect.width);
                _logo.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (transform as RectTransform).rect.height);
            }
            else
            {
                _logo.SetNativeSize();
            }

            // Resets the alpha that the previous fade-out left at zero.
            _logo.color = Color.white;

            _logo.DOFade(1, 0.5f);
            // Each splash lasts its duration plus 1 s, because the 0.5 s fade-out runs inside the
            // final 1 s wait; a 2.5 s entry takes 3.5 s.
            yield return new WaitForSeconds(splash.Duration);

            _logo.DOFade(0, 0.5f);

            yield return new WaitForSeconds(1f);
        }
        SceneSwitcher.Instance.SwitchScene(MAIN_SCENE);
    }
}
