using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Belmera.Game.LevelObject;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    // The stand-in for the screen and the input devices: one command a line.
    public class Commands
    {
        private readonly TextWriter _output;

        public Commands(TextWriter output)
        {
            _output = output;
        }

        public void Run(IEnumerable<string> lines)
        {
            foreach (var line in lines)
            {
                if (!Engine.Running)
                {
                    return;
                }
                Run(line);
            }
        }

        public void Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0)
            {
                return;
            }
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "wait":
                    if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    {
                        Engine.Run(seconds);
                    }
                    else
                    {
                        _output.WriteLine("wait <seconds>");
                    }
                    break;
                case "click":
                    OnObject(rest, Engine.Click);
                    break;
                case "hover":
                    OnObject(rest, Engine.Hover);
                    break;
                case "leave":
                    OnObject(rest, Engine.Leave);
                    break;
                case "type":
                    var input = Active().Select(go => go.GetComponent<TMP_InputField>()).FirstOrDefault(f => f != null);
                    if (input == null)
                    {
                        _output.WriteLine("no input field on screen");
                    }
                    else
                    {
                        input.text = rest;
                    }
                    break;
                case "set":
                    Set(rest);
                    break;
                case "key":
                    if (Enum.TryParse(rest, out KeyCode key))
                    {
                        Engine.PressKey(key);
                        Engine.Step(1f / 60);
                    }
                    else
                    {
                        _output.WriteLine($"unknown key: {rest}");
                    }
                    break;
                case "gui":
                    Engine.PressGuiButton(rest);
                    Engine.Step(1f / 60);
                    break;
                case "screen":
                    PrintScreen();
                    break;
                case "quit":
                    Quit();
                    break;
                default:
                    _output.WriteLine($"unknown command: {line} (wait, click, hover, leave, type, set, key, gui, screen, quit)");
                    break;
            }
        }

        // Application.Quit takes effect at the end of the frame.
        public static void Quit()
        {
            Application.Quit();
            Engine.Step(1f / 60);
        }

        // What is on screen: active, and not drawn beyond the screen's right edge.
        private static IEnumerable<GameObject> Active()
        {
            var camera = Camera.main;
            return Engine.Objects.Where(go => go.activeInHierarchy && ScreenX(go, camera) <= Screen.width).ToList();
        }

        // A UI object's pixel x; a world object's as the camera draws it.
        private static float ScreenX(GameObject go, Camera camera) =>
            go.transform is RectTransform || camera == null ? go.transform.position.x : camera.WorldToScreenPoint(go.transform.position).x;

        // The object with that name, else a button showing a picture of that name.
        private void OnObject(string name, Action<GameObject> action)
        {
            var active = Active();
            var target = active.FirstOrDefault(go => go.name == name)
                ?? active.FirstOrDefault(go => go.GetComponent<Button>() != null && Icon(go.GetComponent<Button>()) == name);
            if (target == null)
            {
                _output.WriteLine($"nothing named \"{name}\" on screen");
                return;
            }
            action(target);
        }

        private static string Icon(Button button) => button.image != null && button.image.sprite != null ? button.image.sprite.name : null;

        private void Set(string rest)
        {
            int space = rest.LastIndexOf(' ');
            if (space < 0)
            {
                _output.WriteLine("set <name> <value>");
                return;
            }
            string name = rest.Substring(0, space);
            string value = rest.Substring(space + 1);
            var target = Active().FirstOrDefault(go => go.name == name && (go.GetComponent<Slider>() != null || go.GetComponent<Toggle>() != null));
            if (target == null)
            {
                _output.WriteLine($"no slider or toggle named \"{name}\" on screen");
                return;
            }
            var slider = target.GetComponent<Slider>();
            if (slider != null)
            {
                if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float number))
                {
                    slider.value = number;
                }
                else
                {
                    _output.WriteLine("set <slider> <number>");
                }
                return;
            }
            target.GetComponent<Toggle>().isOn = value == "on" || value == "true";
        }

        // Controls with their labels (their texts), other texts, named pictures, level objects
        // with their states.
        private void PrintScreen()
        {
            _output.WriteLine($"scene: {SceneManager.GetActiveScene().name}");
            foreach (var go in Active())
            {
                string label = string.Join(" ", Enumerable.Range(0, go.transform.childCount)
                    .Select(i => go.transform.GetChild(i))
                    .Select(child => child.gameObject.activeInHierarchy ? child.GetComponent<TextMeshProUGUI>() : null)
                    .Where(text => text != null && !string.IsNullOrEmpty(text.text))
                    .Select(text => $"\"{text.text}\""));
                label = label.Length > 0 ? " " + label : "";
                var text = go.GetComponent<TextMeshProUGUI>();
                var parent = go.transform.parent;
                bool isLabel = parent != null && (parent.GetComponent<Selectable>() != null);
                if (text != null && !isLabel && !string.IsNullOrEmpty(text.text))
                {
                    _output.WriteLine($"  text {go.name}: {text.text.Replace("\n", " / ")}");
                }
                var image = go.GetComponent<Image>();
                if (image != null && go.GetComponent<Button>() == null && image.sprite != null && !string.IsNullOrEmpty(image.sprite.name))
                {
                    _output.WriteLine($"  image {go.name} (picture: {image.sprite.name})");
                }
                var input = go.GetComponent<TMP_InputField>();
                if (input != null)
                {
                    _output.WriteLine($"  input {go.name}: {input.text}");
                }
                var button = go.GetComponent<Button>();
                if (button != null)
                {
                    string icon = string.IsNullOrEmpty(Icon(button)) ? "" : $" (picture: {Icon(button)})";
                    _output.WriteLine($"  button {go.name}{label}{icon}{(button.interactable ? "" : " (disabled)")}");
                }
                var toggle = go.GetComponent<Toggle>();
                if (toggle != null)
                {
                    _output.WriteLine($"  toggle {go.name}{label}: {(toggle.isOn ? "on" : "off")}");
                }
                var slider = go.GetComponent<Slider>();
                if (slider != null)
                {
                    _output.WriteLine($"  slider {go.name}{label}: {slider.value.ToString(CultureInfo.InvariantCulture)}");
                }
                var levelObject = go.GetComponent<LevelObject>();
                if (levelObject != null)
                {
                    _output.WriteLine($"  object {go.name}: {levelObject.CurrentStateName}");
                }
            }
        }
    }
}
