// Stand-in for SmartLocalization's LanguageManager: texts from a plain key=value file per language
// (Resources "Languages/<code>", one line a key, "\n" in a value for a line break). English is shipped and
// loaded first; ChangeLanguage to a language without a file keeps the current one and raises no change.
// A missing key is logged.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        static LanguageManager instance;
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();
        public string CurrentLanguage { get; private set; }
        public event Action<LanguageManager> OnChangeLanguage;
        public static bool HasInstance => instance != null;

        static LanguageManager()
        {
            Engine.Resetting += () => instance = null;
        }

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanguageManager();
                    instance.ChangeLanguage("en");
                }
                return instance;
            }
        }

        public void ChangeLanguage(string languageCode)
        {
            var file = Resources.Load("Languages/" + languageCode) as TextAsset;
            if (file == null)
            {
                Debug.Log("[lang] no texts for '" + languageCode + "', keeping '" + CurrentLanguage + "'");
                return;
            }
            texts.Clear();
            foreach (var line in file.text.Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r').Replace("\\n", "\n");
            }
            CurrentLanguage = languageCode;
            Debug.Log("[lang] language " + languageCode);
            OnChangeLanguage?.Invoke(this);
        }

        public string GetTextValue(string key)
        {
            if (texts.TryGetValue(key, out var value)) return value;
            Debug.LogError("[lang] missing text key: " + key);
            return null;
        }
    }
}
