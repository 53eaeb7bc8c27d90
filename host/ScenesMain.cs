/*
 * Builds the main menu scene in code: a canvas holding the menu, the new player, difficulty and
 * options windows and the dimming panel, with each button, toggle and slider wired to a method of
 * the component it drives. Window gives each window a panel to fill, and the Set calls hand
 * children and windows to components under their field names. BuildMain makes the windows before
 * the menu buttons because the buttons take the windows' methods as callbacks.
 */
using Belmera.Common.SceneManagement;
using Belmera.Utils.Singleton;
using Main;
using TMPro;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        // A Window component on an active object with its panel (inactive until shown) under it.
        public static T Window<T>(string name, Transform parent, out Transform panel) where T : Window
        {
            var window = Add<T>(name, parent);
            // The panel is named after the window, e.g. "Difficulty window" gives "Difficulty
            // window panel", and is parented to the window's transform.
            panel = Obj(name + " panel", window.transform, false).transform;
            Set(window, "_window", panel.gameObject);
            return window;
        }

        public static void BuildMain()
        {
            var canvas = Canvas().transform;
            var menu = Add<MainMenu>("Main menu", canvas);
            Set(menu, "_version", Text("Version", menu.transform, "version"));
            Text("Title", menu.transform, "application_name");
            var playerName = Add<PlayerName>("Player name", menu.transform);
            Set(playerName, "_text", Text("Player", playerName.transform));

            // Created before the buttons below: `newPlayer.Show` and `difficulty.Show` bind to
            // these instances at the moment the buttons are made.
            var newPlayer = Window<NewPlayerWindow>("New player window", canvas, out var newPlayerPanel);
            var difficulty = Window<Difficulty>("Difficulty window", canvas, out var difficultyPanel);
            var options = OptionsWindow(canvas);

            // A lambda, so SceneSwitcher's instance is looked up when Play is clicked rather than
            // while the scene is built.
            Button("Play", menu.transform, () => SceneSingleton<SceneSwitcher>.Instance.SwitchScene("Map"), "menu_play");
            Button("New player", menu.transform, newPlayer.Show, "menu_new_player");
            Button("Difficulty", menu.transform, difficulty.Show, "menu_difficulty");
            // One options button on the right when achievements are off, one at the bottom when
            // they are on (Settings shows one of them).
            Set(Add<RightButtonSettings>("Right buttons", menu.transform), "settings", Button("Options", menu.transform, options.Show, "menu_options").gameObject);
            Set(Add<BottomButtonSettings>("Bottom buttons", menu.transform), "settings", Button("Options", menu.transform, options.Show, "menu_options").gameObject);
            // The Achievements button gets no click callback here; only ButtonAchievements
            // receives its object.
            Set(Add<ButtonAchievements>("Achievement buttons", menu.transform), "achievements", Button("Achievements", menu.transform, null, "menu_achievements").gameObject);
            Button("About", menu.transform, null, "menu_about").gameObject.tag = "About";
            Text("Copyright", menu.transform).gameObject.tag = "Copyright";
            Button("Quit", menu.transform, menu.Quit, "menu_quit");

            Text("New player title", newPlayerPanel, "new_player_title");
            var input = Add<TMP_InputField>("Name", newPlayerPanel);
            // The typed text is ignored; OnInputChange is called with no argument on every edit.
            input.onValueChanged.AddListener(_ => newPlayer.OnInputChange());
            Set(newPlayer, "_inputField", input);
            Set(newPlayer, "_okButton", Button("OK", newPlayerPanel, newPlayer.CreatePlayer, "ok"));
            Set(newPlayer, "_cancelButton", Button("Cancel", newPlayerPanel, newPlayer.Close, "cancel"));
            // The new player window is given the difficulty window under the field name
            // `_difficultWIndow`.
            Set(newPlayer, "_difficultWIndow", difficulty);

            Text("Difficulty title", difficultyPanel, "difficulty_title");
            // The difficulty toggles have no change callback; only the Apply button below calls
            // into Difficulty.
            Set(difficulty, "_easyTogggle", Toggle("Easy", difficultyPanel, null, "difficulty_easy"));
            Set(difficulty, "_normalTogggle", Toggle("Normal", difficultyPanel, null, "difficulty_normal"));
            Button("Apply", difficultyPanel, difficulty.Apply, "apply");

            // The returned BlackRect is not kept; it is made last, after every window on this
            // canvas.
            BlackRect(canvas);
        }

        // The dimming panel behind windows, hidden until a window shows it.
        public static BlackRect BlackRect(Transform canvas)
        {
            var blackRect = Add<BlackRect>("Black rect", canvas);
            Set(blackRect, "_rect", Obj("Dimming", blackRect.transform, false));
            return blackRect;
        }

        // The options window (Main and the levels' menu).
        public static Options OptionsWindow(Transform canvas)
        {
            var options = Window<Options>("Options window", canvas, out var panel);
            Text("Options title", panel, "options_title");
            Set(options, "_soundSlider", Slider("Sound", panel, options.OnSoundChange, "options_sound"));
            Set(options, "_musicSlider", Slider("Music", panel, options.OnMusicChange, "options_music"));
            // Each toggle's bool argument is dropped: the handlers take no argument and run on
            // every change.
            Set(options, "_fullscreenToggle", Toggle("Fullscreen", panel, _ => options.OnFullscreenChange(), "options_fullscreen"));
            Set(options, "_tutorialToggle", Toggle("Tutorial", panel, _ => options.OnTutorialChange(), "options_tutorial"));
            Set(options, "_cursorToggle", Toggle("Game cursor", panel, _ => options.OnCursorChange(), "options_cursor"));
            // Close uses CloseWithEnabledTutor; the plain Close runs only from the confirmation
            // button below.
            Button("Close", panel, options.CloseWithEnabledTutor, "options_close");
            Button("Discard", panel, options.Discard, "options_discard");

            // A plain Window holds the tutorial confirmation; it is made after the options window
            // and handed to it at the end.
            var confirmation = Window<Window>("Tutorial confirmation window", canvas, out var confirmationPanel);
            Text("Tutorial confirmation", confirmationPanel, "options_tutorial_confirm");
            Button("Confirm", confirmationPanel, () =>
            {
                // Confirm closes the confirmation first, then the options window behind it.
                confirmation.Close();
                options.Close();
            }, "options_confirm");
            Set(options, "_tutorConfirmationsWindow", confirmation);
            return options;
        }
    }
}
