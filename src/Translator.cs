using System;
using System.Collections.Generic;
using UnityEngine;

// The game's texts by key, in the chosen language. Resources/Translations.txt holds one table: a header line
// "key<TAB>English<TAB>..." naming the languages (as LanguageManager names them), then one line a key. A text
// missing in the chosen language falls back to English, and a key missing from the table to the key itself.
public static class Translator {

    const string defaultLanguage = "English";
    const string languagePrefsKey = "usedLanguage";

    public static event Action<string> LanguageChanged;

    public static string usedLanguage = defaultLanguage;

    static Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>();

    static Translator() {
        TextAsset table = Resources.Load<TextAsset>("Translations");
        if (table == null) {
            Debug.LogError("Translator: Resources/Translations missing");
        } else {
            string[] lines = table.text.Replace("\r", string.Empty).Split('\n');
            string[] languages = lines[0].Split('\t');
            for (int i = 1; i < languages.Length; i++) {
                texts[languages[i]] = new Dictionary<string, string>();
            }
            for (int l = 1; l < lines.Length; l++) {
                string[] cells = lines[l].Split('\t');
                for (int i = 1; i < cells.Length && i < languages.Length; i++) {
                    if (cells[i] != string.Empty) {
                        texts[languages[i]][cells[0]] = cells[i].Replace("\\n", "\n");
                    }
                }
            }
        }
        usedLanguage = PlayerPrefs.GetString(languagePrefsKey, defaultLanguage);
    }

    public static string GetValidatedString(string key) {
        string text;
        if (texts.ContainsKey(usedLanguage) && texts[usedLanguage].TryGetValue(key, out text)) {
            return text;
        }
        if (texts.ContainsKey(defaultLanguage) && texts[defaultLanguage].TryGetValue(key, out text)) {
            return text;
        }
        return key;
    }

    public static void UseLanguage(string language) {
        usedLanguage = language;
        PlayerPrefs.SetString(languagePrefsKey, language);
        if (LanguageChanged != null) {
            LanguageChanged(language);
        }
    }
}
