using System.Collections.Generic;
using System.IO;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Common.Localization
{
    // Texts by key from StreamingAssets/localization.txt: one `key=text` per line (split at the
    // first '='); blank lines and lines starting with '#' are skipped. Escapes such as `\n` stay
    // as written.
    public class LocalizationManager : ApplicationSingleton<LocalizationManager>
    {
        public const string FileName = "localization.txt";

        private Dictionary<string, string> _strings;

        public static bool IsInited => Instance != null && Instance._strings != null;

        protected override void Init()
        {
            _strings = ReadStrings();
        }

        // "" for an unknown key.
        public string GetString(string key)
        {
            return _strings.TryGetValue(key, out string text) ? text : "";
        }

        public static string GetStringInEditor(string key)
        {
            return ReadStrings().TryGetValue(key, out string text) ? text : "";
        }

        private static Dictionary<string, string> ReadStrings()
        {
            var strings = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, FileName)))
            {
                int separator = line.IndexOf('=');
                if (line.StartsWith("#") || separator < 0)
                {
                    continue;
                }
                strings[line.Substring(0, separator)] = line.Substring(separator + 1);
            }
            return strings;
        }
    }
}
