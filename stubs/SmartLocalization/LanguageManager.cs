// Stand-in for SmartLocalization's LanguageManager: texts of a language from Resources/Localization/<code>.json ({"key": "text"}), if present.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager : MonoBehaviour
    {
        static LanguageManager instance;
        public static LanguageManager Instance => instance ? instance : instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
        Dictionary<string, string> texts = new Dictionary<string, string>();

        public void ChangeLanguage(string code)
        {
            string p = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", code + ".json");
            texts = File.Exists(p) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(p)) : new Dictionary<string, string>();
        }

        public string GetTextValue(string key) => texts.TryGetValue(key, out string s) ? s : null;
    }
}
