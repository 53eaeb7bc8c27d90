/*
 * Tests of the boot sequence. Each one starts the game with Game.Start, sometimes with extra files
 * given as (path, content) pairs, then advances simulated time with Run, Do or Until and checks
 * the scene, the window and the UI. The splash test reads its logos from a CSV and checks each
 * logo's seconds, its stretch flag and skipping by a click. The two screen-check tests leave the
 * profiles folder's unique.tmp free or hold it: with it free the game sizes its window and reaches
 * Main and then a level, and with it held the game stops running.
 */
using System.Globalization;
using System.IO;
using Belmera.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class BootTests
    {
        [Fact]
        public void SplashShowsEachLogoAndAClickSkipsToTheNext()
        {
            // Seconds are written with a point whatever the machine's language.
            var culture = CultureInfo.CurrentCulture;
            // A German culture writes decimals with a comma, so "5.0" in the CSV would be misread
            // if parsing followed the machine's culture; the old culture is put back at the end of
            // the test.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // After the header comment come two rows: the first logo is unstretched for 5 s and
            // the second is stretched for 5 s; the test expects the empty file at the second path
            // to turn cheats on.
            Game.Start(("logo/config.csv", "# file;seconds;stretch\nlogo.png;5;false\nlogo.png;5.0;true\n"),
                ("Program_Data/StreamingAssets/EmergencyTeamWantsToCheat", ""));
            Game.Run(1);
            var logo = Game.Find<Image>("Logo");
            // One second in, the first, unstretched logo is at full alpha with a width of 1, not
            // the screen's.
            Assert.Equal(1, logo.rectTransform.sizeDelta.x);
            Assert.Equal(1, logo.color.a, 2);
            Assert.Equal("Rescue Crew", NativeWindow.Title);
            Assert.True(Cheats.Enabled);

            // Skip moves on to the second logo, stretched to the 1024 by 768 screen, while the
            // splash still runs in the Start scene.
            Game.Do("click Skip", "wait 1");
            Assert.Equal(new Vector2(1024, 768), logo.rectTransform.sizeDelta);
            Assert.Equal("Start", Game.Scene);
            // The logo skipped to keeps its 5 s.
            Game.Run(3.5f);
            // Skip came at about 1 s and was followed by the 1 s wait, so after 3.5 s more the
            // second logo has run about 4.5 of its 5 s and is still opaque; another 3.5 s passes
            // its end and the game moves to Main.
            Assert.Equal(1, logo.color.a, 2);
            Game.Run(3.5f);
            Assert.Equal("Main", Game.Scene);
            CultureInfo.CurrentCulture = culture;
        }

        [Fact]
        public void ScreenCheckLocksTheProfilesFolderAppliesTheWindowAndOpensTheMenu()
        {
            Game.Start();
            Game.Profile.Fullscreen = false;
            // Until advances time until the condition holds and reports whether it did; the
            // preloader shows during the screen check and is gone a second after Main.
            Assert.True(Game.Until(() => Game.Scene == "ScreenCheck"));
            Assert.True(Game.Shown("Preloader"));
            Assert.True(Game.Until(() => Game.Scene == "Main"));
            Game.Run(1);
            Assert.False(Game.Shown("Preloader"));
            // The game keeps unique.tmp open without sharing, so opening it again for writing
            // fails.
            Assert.Throws<IOException>(() => File.OpenWrite(Path.Combine(Game.ProfilesPath, "unique.tmp")));
            Assert.False(UnityEngine.Screen.fullScreen);
            // With fullscreen off in the profile, the window is 1365 by 768 and placed at (277,
            // 156).
            Assert.Equal((1365, 768), (UnityEngine.Screen.width, UnityEngine.Screen.height));
            Assert.Equal((277, 156), (NativeWindow.Rect.X, NativeWindow.Rect.Y));

            bool loaded = false;
            // The handler is added before Open so that the load's completion cannot be missed.
            SceneLoader.LoadCompleteHandler += () => loaded = true;
            Game.Open("Level 1");
            Game.Run(0.5f);
            Assert.True(loaded);
            Assert.NotNull(Game.Find("RendererCameraPool"));
        }

        // A second copy of the game finds the lock taken and quits.
        [Fact]
        public void ScreenCheckQuitsWhenTheLockIsTaken()
        {
            Game.Start();
            Directory.CreateDirectory(Game.ProfilesPath);
            // The file is opened with FileShare.None and stays held through the whole 5 s the game
            // runs.
            using (File.Open(Path.Combine(Game.ProfilesPath, "unique.tmp"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
            {
                Application.isEditor = true;
                Game.Run(5);
            }
            Assert.False(Engine.Running);
        }
    }
}
