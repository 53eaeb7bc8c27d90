using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Belmera.Common;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using Host;
using Profile;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    // Runs the program as the host does (its scenes, loop and commands), each start in a temp folder.
    public static class Game
    {
        private static readonly string _root = Path.Combine(Path.GetTempPath(), "program-tests-" + Environment.ProcessId);
        private static readonly string _streamingAssets;
        private static readonly Commands _commands;

        // What the host's commands printed since the last start.
        public static readonly StringWriter Output = new StringWriter();

        // This test's folder: the per-user folder (profiles) and, if asked for, the install copy.
        public static string Folder { get; private set; }

        static Game()
        {
            // Nothing is ever written under the real per-user folder.
            Config(Path.Combine(_root, "config"));
            AppDomain.CurrentDomain.ProcessExit += (_, _) =>
            {
                if (Directory.Exists(_root))
                {
                    Directory.Delete(_root, true);
                }
            };
            Scenes.Setup();
            _streamingAssets = Application.streamingAssetsPath;
            _commands = new Commands(Output);
        }

        // A first start on a new machine. Files given are written into a copy of the install folder
        // (paths relative to it, e.g. "settings.txt" or "Program_Data/StreamingAssets/x").
        public static void Start(params (string Path, string Text)[] files)
        {
            Stop();
            Folder = Path.Combine(_root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Application.streamingAssetsPath = _streamingAssets;
            if (files.Length > 0)
            {
                string install = Path.Combine(Folder, "install");
                Copy(Path.Combine(AppContext.BaseDirectory, "Program_Data"), Path.Combine(install, "Program_Data"));
                Copy(Path.Combine(AppContext.BaseDirectory, "logo"), Path.Combine(install, "logo"));
                foreach (var (path, text) in files)
                {
                    File.WriteAllText(Path.Combine(install, path), text);
                }
                Application.streamingAssetsPath = Path.Combine(install, "Program_Data", "StreamingAssets");
            }
            Launch();
        }

        // The program ends and starts again on the same machine.
        public static void Restart()
        {
            Stop();
            Launch();
        }

        // Starts the game and goes straight to a scene, as SceneSwitcher goes there.
        public static void Open(string scene)
        {
            if (!Engine.Running)
            {
                Start();
            }
            SceneSingleton<Belmera.Common.SceneManagement.SceneSwitcher>.Instance.SwitchScene(scene);
            Assert.True(Until(() => Scene == scene), "no scene " + scene);
        }

        public static string Scene => SceneManager.GetActiveScene().name;

        public static void Run(float seconds) => Engine.Run(seconds);

        // Runs frames until done holds (true) or that much game time passed (false).
        public static bool Until(Func<bool> done, float seconds = 10)
        {
            for (float passed = 0; !done(); passed += 1f / 60)
            {
                if (passed >= seconds || !Engine.Running)
                {
                    return false;
                }
                Engine.Step(1f / 60);
            }
            return true;
        }

        // Host commands (wait, click, hover, leave, type, set, key, gui, screen, quit).
        public static void Do(params string[] lines) => _commands.Run(lines);

        // The screen as the host's "screen" command prints it.
        public static string Screen()
        {
            var output = new StringWriter();
            new Commands(output).Run("screen");
            return output.ToString();
        }

        // Application.Quit without the process being killed (Preloader.OnDestroy).
        public static void Quit()
        {
            Application.isEditor = true;
            Commands.Quit();
            Application.isEditor = false;
        }

        public static IEnumerable<GameObject> Active => Engine.Objects.Where(go => go.activeInHierarchy);

        // The first active object of that name, or null.
        public static GameObject Find(string name) => Active.FirstOrDefault(go => go.name == name);

        public static T Find<T>(string name) where T : Component => Find(name)?.GetComponent<T>();

        public static T Find<T>() where T : Component => Active.Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);

        public static bool Shown(string name) => Find(name) != null;

        // The text shown by the active object of that name (null when it is not shown).
        public static string Text(string name) => Find<TMP_Text>(name)?.text;

        public static EmergencyCrewPlayerProfile Profile => SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>();

        public static string ProfilesPath => ProfileManager.ProfilesPath;

        // A running program ends the way the player quits it, so its objects get their messages.
        private static void Stop()
        {
            if (Engine.Running)
            {
                Quit();
            }
            Engine.Reset();
        }

        // A new process: the statics the code sets once per run start from their initial values.
        private static void Launch()
        {
            Config(Path.Combine(Folder, "config"));
            typeof(EmergencyCrewPlayerProfile).GetField("_initialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            Settings.AchievementIsOn = true;
            Cheats.Enabled = false;
            Application.isEditor = false;
            Output.GetStringBuilder().Clear();
            Engine.Start(Scenes.First);
        }

        // The per-user folder (it must exist, or the profiles would go to the working folder).
        private static void Config(string path)
        {
            Directory.CreateDirectory(path);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", path);
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (var directory in Directory.GetDirectories(from))
            {
                Copy(directory, Path.Combine(to, Path.GetFileName(directory)));
            }
        }
    }
}
