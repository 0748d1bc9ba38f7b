using UnityEngine;
using UnityEngine.UI;

// Keeps the Text beside it in the chosen language: the translated key followed by a suffix that is not
// translated (e.g. " x 12"), rewritten whenever the language changes.
[RequireComponent(typeof(Text))]
public class TextTranslator : MonoBehaviour {

    public string key;
    public string suffix = string.Empty;

    Text text;

    void Awake() {
        text = GetComponent<Text>();
        Translator.LanguageChanged += HandleLanguageChanged;
        UpdateText();
    }

    void OnDestroy() {
        Translator.LanguageChanged -= HandleLanguageChanged;
    }

    void HandleLanguageChanged(string language) {
        UpdateText();
    }

    public void SetKey(string newKey, string newSuffix) {
        key = newKey;
        suffix = newSuffix;
        UpdateText();
    }

    // A text with no key yet keeps what it shows.
    void UpdateText() {
        if (string.IsNullOrEmpty(key)) {
            return;
        }
        if (text == null) {
            text = GetComponent<Text>();
        }
        text.text = Translator.GetValidatedString(key) + suffix;
    }
}
