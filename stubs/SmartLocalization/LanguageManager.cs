// Stand-in for the translation library (SmartLocalization): a language is a file
// Localization/<code>.txt beside the program, a "key=value" pair a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        internal static LanguageManager instance;
        Dictionary<string, string> texts = new Dictionary<string, string>();

        public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);
        public event ChangeLanguageEventHandler OnChangeLanguage;

        public static LanguageManager Instance { get { return instance ?? (instance = new LanguageManager()); } }
        public static bool HasInstance { get { return instance != null; } }

        public void ChangeLanguage(string languageCode)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Localization", languageCode + ".txt");
            if (!File.Exists(path)) { Debug.Log("Language " + languageCode + " is not supported"); return; }
            texts = File.ReadAllLines(path).Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
            OnChangeLanguage?.Invoke(this);
        }

        // null for a key the language lacks
        public string GetTextValue(string key) { return texts.TryGetValue(key, out string text) ? text : null; }
    }
}
