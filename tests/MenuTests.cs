/*
 * Tests for the main menu boot the game from the start, optionally with settings.txt and play.url
 * files handed to Game.Start. Each waits for the Main scene and then acts through Game.Do
 * commands. They cover how settings keys shape the menu, creating and naming profiles, the
 * difficulty and options windows, profiles surviving Quit and Restart, recovery from an unreadable
 * profile file, and the window stack. Some tests change static state (Console.Out,
 * Application.isEditor, Options.TutorialChangeHandler) and set it back afterwards so it does not
 * leak into other tests.
 */
using System;
using System.IO;
using System.Linq;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using GameCursor;
using Main;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class MenuTests
    {
        // Boots to the main menu; with a name, the first player is created there (Normal difficulty).
        private static void ToMenu(string player = null, params (string Path, string Text)[] files)
        {
            // Files are handed to Game.Start so they are in place before boot; Until then polls
            // until the menu scene has loaded.
            Game.Start(files);
            Assert.True(Game.Until(() => Game.Scene == "Main"));
            if (player != null)
            {
                Assert.True(Game.Until(() => Game.Shown("New player window panel")));
                // OK opens the difficulty window, as the naming test shows, so Apply is needed to
                // get back to the bare menu. The waits give window animations time to finish.
                Game.Do("type " + player, "click OK", "wait 0.5", "click Apply", "wait 0.5");
            }
        }

        /// <summary>
        /// activeInHierarchy is false when any parent is inactive, so this reports what is really
        /// visible rather than the object's own flag.
        /// </summary>
        private static bool Shown(GameObject go) => go.activeInHierarchy;

        // The copyright text, the achievements buttons and the link opened on quit (MainMenu.Quit).
        [Fact]
        public void SettingsFileShapesTheMenuAndQuitOpensTheLink()
        {
            // url=1 and trophies=1 give the bottom settings group and the Achievements button, and
            // leave the right-hand settings group hidden.
            ToMenu(null, ("settings.txt", "copyright=(c) The Crew\nurl=1\ntrophies=1"), ("play.url", "[InternetShortcut]\nURL=https://example.org/play"));
            Assert.Equal("(c) The Crew", Game.Text("Copyright"));
            Assert.False(Shown(Game.Find<RightButtonSettings>().Settings));
            Assert.True(Shown(Game.Find<BottomButtonSettings>().Settings));
            Assert.True(Game.Shown("Achievements"));

            // OpenURL shows up as a console line, so Console.Out is captured around the Quit
            // click. The finally block restores it and Application.isEditor even if the click
            // throws.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                Application.isEditor = true;
                Game.Do("click Quit", "wait 0.1");
            }
            finally
            {
                Console.SetOut(console);
                Application.isEditor = false;
            }
            // Quit stops the engine and opens the URL from play.url.
            Assert.False(Engine.Running);
            Assert.Contains("OpenURL: https://example.org/play", output.ToString());
        }

        // Settings keys: an empty copyright hides the text, trophies empty or 0 turn achievements
        // off, url=0 quits at once unless play.url is there.
        [Theory]
        [InlineData("copyright=\ntrophies=0", false, false, false)]
        [InlineData("trophies=", false, false, false)]
        [InlineData("url=0", true, false, true)]
        [InlineData("url=0", false, true, true)]
        public void SettingsKeys(string settings, bool playUrl, bool quits, bool achievements)
        {
            var files = new[] { ("settings.txt", settings), ("play.url", "URL=https://example.org") };
            // Without play.url, Take(1) keeps only settings.txt.
            Game.Start(playUrl ? files : files.Take(1).ToArray());
            // isEditor is true only while booting; in the url=0 rows, that is when a quit would
            // happen.
            Application.isEditor = true;
            Game.Until(() => Game.Scene == "Main");
            Application.isEditor = false;
            // Worked cases: url=0 without play.url quits at once, while url=0 with play.url stays
            // in the menu. An empty trophies value and trophies=0 both turn achievements off.
            Assert.Equal(quits, !Engine.Running);
            // A game that quit has no menu left to inspect.
            if (quits)
            {
                return;
            }
            Assert.False(Game.Shown("Copyright"));
            Assert.Equal(!achievements, Shown(Game.Find<RightButtonSettings>().Settings));
            Assert.Equal(achievements, Shown(Game.Find<BottomButtonSettings>().Settings));
            Assert.Equal(achievements, Game.Shown("Achievements"));
        }

        [Fact]
        public void NewPlayerNamesTheFirstProfileAndOpensDifficulty()
        {
            // With no name given, the new player window opens by itself with "Player" filled in.
            // Cancel is disabled because there is no profile to go back to.
            ToMenu();
            Assert.True(Game.Until(() => Game.Shown("New player window panel")));
            Assert.Equal("Player", Game.Find<TMP_InputField>("Name").text);
            Assert.False(Game.Find<Button>("Cancel").interactable);
            Assert.True(Game.Find<Button>("OK").interactable);

            Game.Do("type Anna", "click OK", "wait 0.5");
            Assert.Equal("Anna", Game.Text("Player"));
            // A new profile starts with a tutorial count of 1, and exactly one profile file is
            // written.
            Assert.Equal(1, Game.Profile.GetPersistentResourceCount("tutorial"));
            Assert.False(Game.Shown("New player window panel"));
            Assert.True(Game.Shown("Difficulty window panel"));
            Assert.Equal(new[] { "profile_416E6E61.xml" }, Directory.GetFiles(Game.ProfilesPath, "profile_*.xml").Select(Path.GetFileName));
        }

        // Name checks: OK only for a non-blank name unlike every profile name in any case; a
        // named player can cancel; a new name makes a second profile.
        [Fact]
        public void NewPlayerNameChecks()
        {
            // For a second player the name starts empty and Cancel is enabled.
            ToMenu("Anna");
            Game.Do("click New player", "wait 0.5");
            var input = Game.Find<TMP_InputField>("Name");
            Assert.Equal("", input.text);
            Assert.True(Game.Find<Button>("Cancel").interactable);
            // The cases are blank spaces, the existing name in a different letter case, a new
            // name, and empty text.
            foreach (var (name, ok) in new[] { ("   ", false), ("aNNA", false), ("Bob", true), ("", false) })
            {
                // The text is set directly rather than typed, and OK still updates, so the check
                // follows changes to the field's text.
                input.text = name;
                Assert.Equal(ok, Game.Find<Button>("OK").interactable);
            }

            Game.Do("type Bob", "click OK", "wait 0.5");
            Assert.Equal("Bob", Game.Text("Player"));
            // Both names are listed and each has its own file.
            Assert.Equal(new[] { "Anna", "Bob" }, SceneSingleton<ProfileManager>.Instance.GetProfileNames().OrderBy(n => n));
            Assert.Equal(2, Directory.GetFiles(Game.ProfilesPath, "profile_*.xml").Length);
        }

        [Fact]
        public void DifficultyShowsAndWritesTheGameMode()
        {
            ToMenu("Anna");
            Game.Do("click Difficulty", "wait 0.5");
            // Normal is on because ToMenu applied the window's default.
            Assert.False(Game.Find<Toggle>("Easy").isOn);
            Assert.True(Game.Find<Toggle>("Normal").isOn);

            // Both toggles are set explicitly before Apply. The Easy value lands in GameMode, and
            // reopening the window shows it.
            Game.Do("set Easy on", "set Normal off", "click Apply", "wait 0.5");
            Assert.Equal((int)ProjectConstant.Difficulty.Easy, Game.Profile.GameMode);
            Assert.False(Game.Shown("Difficulty window panel"));
            Game.Do("click Difficulty", "wait 0.5");
            Assert.True(Game.Find<Toggle>("Easy").isOn);
            Assert.False(Game.Find<Toggle>("Normal").isOn);
        }

        [Fact]
        public void OptionsChangeSaveDiscardAndConfirmTheTutorial()
        {
            ToMenu("Anna");
            bool? tutorialChange = null;
            // The handler records the last value passed to it; null means it was never called.
            Options.TutorialChangeHandler = on => tutorialChange = on;
            string file = Path.Combine(Game.ProfilesPath, "profile_416E6E61.xml");

            Game.Do("click Options", "wait 0.5");
            Assert.Equal(1, Game.Find<Slider>("Sound").value);
            Assert.True(Game.Find<Toggle>("Fullscreen").isOn);
            Assert.True(Game.Find<Toggle>("Tutorial").isOn);
            Assert.True(Game.Find<Toggle>("Game cursor").isOn);
            // Changes apply while the window is open. Sound is already written to the profile
            // file, music is in the profile, fullscreen is off, and with the game cursor off the
            // cursor texture is null.
            Game.Do("set Sound 0.5", "set Music 0.25", "set Fullscreen off", "set Game cursor off", "wait 0.5");
            Assert.Contains(">0.5</_soundVolume>", File.ReadAllText(file));
            Assert.Equal(0.25f, Game.Profile.MusicVolume);
            Assert.False(UnityEngine.Screen.fullScreen);
            Assert.Null(Cursor.Texture);

            // Discard puts every value back to 1 or on, rewrites the file, and never calls the
            // tutorial handler.
            Game.Do("click Discard", "wait 0.5");
            Assert.False(Game.Shown("Options window panel"));
            Assert.Equal(1, Game.Profile.SoundVolume);
            Assert.Equal(1, Game.Profile.MusicVolume);
            Assert.True(UnityEngine.Screen.fullScreen);
            Assert.Equal("cursor", Cursor.Texture.name);
            Assert.Contains(">1</_soundVolume>", File.ReadAllText(file));
            Assert.Null(tutorialChange);

            // Turning the tutorial off applies on Close without asking: the handler gets false and
            // the tutorial count becomes 0.
            Game.Do("click Options", "wait 0.5", "set Tutorial off", "click Close", "wait 0.5");
            Assert.False(tutorialChange);
            Assert.Equal(0, Game.Profile.GetPersistentResourceCount("tutorial"));

            // Turning the tutorial back on asks first.
            Game.Do("click Options", "wait 0.5", "set Tutorial on", "click Close", "wait 0.5");
            // Turning the tutorial back on replaces the options window with a confirmation, and
            // the handler is called with true only after Confirm.
            Assert.True(Game.Shown("Tutorial confirmation window panel"));
            Assert.False(Game.Shown("Options window panel"));
            Game.Do("click Confirm", "wait 0.5");
            Assert.True(tutorialChange);
            Assert.False(Game.Shown("Tutorial confirmation window panel"));
            Assert.False(Game.Shown("Options window panel"));
            // The static handler is cleared so later tests are not recorded.
            Options.TutorialChangeHandler = null;

            // The choice is applied at the next start.
            Game.Restart();
            // Discard left the game cursor on, so after the restart the cursor texture is set
            // again.
            Game.Run(0.1f);
            Assert.Equal("cursor", Cursor.Texture.name);
        }

        // What the profile keeps comes back on the next start, changes made without a switch too;
        // it lives in the per-user folder.
        [Fact]
        public void ProfilesComeBackAfterARestart()
        {
            ToMenu("Anna");
            // The profiles folder lies under Game.Folder.
            Assert.StartsWith(Game.Folder, Game.ProfilesPath);
            var profile = Game.Profile;
            profile.GetLevelResult("Level 1").Complete = true;
            profile.GetLevelResult("Level 1").StarsCount = 2;
            profile.SavePersistentResourceCount("MetaRescuer", 1);
            profile.CompleteAchievement("FIREFIGHTER");
            profile.PutOutFiresCount = 7;
            // Music is changed through Options, then a second player is created, set to Easy and
            // applied, which makes that player the active one before quitting.
            Game.Do("click Options", "wait 0.5", "set Music 0.25", "click Close", "wait 0.5", "click New player", "wait 0.5", "type Bob", "click OK", "wait 0.5", "click Easy", "click Apply");

            Game.Quit();
            // After the restart the second player is active with Easy, and the new player window
            // does not open because profiles already exist.
            Game.Restart();
            Assert.True(Game.Until(() => Game.Scene == "Main"));
            Game.Run(2);
            Assert.Equal("Bob", Game.Text("Player"));
            Assert.Equal((int)ProjectConstant.Difficulty.Easy, Game.Profile.GameMode);
            Assert.False(Game.Shown("New player window panel"));
            // The first player's name is still taken, so OK stays disabled.
            Game.Do("click New player", "wait 0.5", "type Anna");
            Assert.False(Game.Find<Button>("OK").interactable);
            // Switching back by name reads the first profile from disk. It holds the level,
            // resource, achievement and counter values set directly on the object, plus the music
            // set through Options.
            SceneSingleton<ProfileManager>.Instance.SetActiveProfile<Profile.EmergencyCrewPlayerProfile>("Anna");
            profile = Game.Profile;
            Assert.Equal(2, profile.GetLevelResult("Level 1").StarsCount);
            Assert.True(profile.GetLevelResult("Level 1").Complete);
            Assert.Equal(1, profile.GetPersistentResourceCount("MetaRescuer"));
            Assert.True(profile.IsAchievementComplete("FIREFIGHTER"));
            Assert.Equal(7, profile.PutOutFiresCount);
            Assert.Equal(0.25f, profile.MusicVolume);
        }

        // A profile file that can't be read: the player goes on with a fresh profile of that name.
        [Fact]
        public void UnreadableProfileGoesOnFresh()
        {
            ToMenu("Anna");
            Game.Profile.GetLevelResult("Level 1").Complete = true;
            Game.Quit();
            // The file is overwritten with text that is not valid XML after Quit, so the next
            // start has to read the broken file.
            File.WriteAllText(Path.Combine(Game.ProfilesPath, "profile_416E6E61.xml"), "<broken");
            Game.Restart();
            Assert.True(Game.Until(() => Game.Scene == "Main"));
            Game.Run(2);
            // The corrupted flag is set, yet the player keeps the name, gets an empty level record
            // and can still go to the map.
            Assert.True(ProfileManager.CurrentProfileCorrupted);
            Assert.False(Game.Shown("New player window panel"));
            Assert.Equal("Anna", Game.Text("Player"));
            Assert.False(Game.Profile.GetLevelResult("Level 1").Complete);
            Game.Do("click Play");
            Assert.True(Game.Until(() => Game.Scene == "Map"));
        }

        // A window scales in over the black rect, one opened over it hides it until closed,
        // Escape closes the last.
        [Fact]
        public void WindowsStackAndEscapeCloses()
        {
            ToMenu("Anna");
            // At 0.05 seconds the window is still scaling in; after another 0.1 seconds its scale
            // reaches 1 and the dimming shows.
            Game.Do("click Difficulty", "wait 0.05");
            var difficulty = Game.Find("Difficulty window panel");
            Assert.True(difficulty.transform.localScale.x < 1);
            Game.Run(0.1f);
            Assert.Equal(1, difficulty.transform.localScale.x);
            Assert.True(Game.Shown("Dimming"));

            // A window opened on top hides the one below. Cancel brings the lower window back and
            // the dimming stays.
            Game.Do("click New player", "wait 0.5");
            Assert.True(Game.Shown("New player window panel"));
            Assert.False(Shown(difficulty));
            Game.Do("click Cancel", "wait 0.5");
            Assert.False(Game.Shown("New player window panel"));
            Assert.True(Shown(difficulty));
            Assert.True(Game.Shown("Dimming"));

            // Escape closes the remaining window, and with no window left the dimming goes too.
            Game.Do("key Escape", "wait 0.5");
            Assert.False(Shown(difficulty));
            Assert.False(Game.Shown("Dimming"));
        }
    }
}
