/*
 * Builds a language picker from the children of buttonsParent, labelling each button with a native
 * language name. Clicking a button passes that language's name to Translator. Translator's
 * LanguageChanged event then stores the new name and shows the marker on the matching button only.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageManager : MonoBehaviour
{
	/// <summary>
	/// Kept in the same order as languageNativeNames and as the buttons under buttonsParent, so
	/// index j names the language of button j.
	/// </summary>
	private string[] languageNames =
	{
		"Arabic",
		"Chinese Simplified",
		"Chinese Traditional",
		"Danish",
		"Dutch",
		"English",
		"Finnish",
		"French",
		"German",
		"Hindi (India)",
		"Indonesian",
		"Italian",
		"Japanese",
		"Korean",
		"Malay",
		"Norwegian",
		"Polish",
		"Portuguese (Brazil)",
		"Russian",
		"Spanish",
		"Swedish",
		"Thai",
		"Turkish",
		"Vietnamese"
	};

	private string[] languageNativeNames =
	{
		"اللغة العربية",
		"简体中文",
		"繁体中文",
		"Dansk",
		"Nederlands",
		"English",
		"Suomi",
		"Français",
		"Deutsch",
		"हिन्दी",
		"Bahasa Indonesia",
		"Italiano",
		"日本語",
		"조선말",
		"Bahasa Melayu",
		"Norsk",
		"Polski",
		"Português",
		"Русский",
		"Español",
		"Svenska",
		"ภาษาไทย",
		"Türkçe",
		"Tiếng Việt Nam"
	};

	private Image[] buttonEnabled;

	public Transform buttonsParent;
	public string currentLanguage;

	/// <summary>
	/// Linear search that returns -1 for an unknown name, which leaves every marker off in
	/// UpdateBoard.
	/// </summary>
	private int GetLangIndex(string langName)
	{
		for (int i = 0; i < languageNames.Length; i++)
		{
			if (languageNames[i] == langName) return i;
		}

		return -1;
	}

	void Awake()
	{
		Translator.LanguageChanged += HandleLanguageChanged;

		buttonEnabled = new Image[buttonsParent.childCount];

		// Labels are taken by child position from the 24 native names, so more than 24 children
		// would run past the array.
		for(int j = 0; j < buttonsParent.childCount; j++)
		{
			Transform butt = buttonsParent.GetChild(j);

			buttonEnabled[j] = butt.FindChild("LangEnabled").GetComponent<Image>();

			Text descrTxt = butt.FindChild("TxtDescription").GetComponent<Text>();
			descrTxt.text = languageNativeNames[j];
		}

		currentLanguage = Translator.usedLanguage;
	}

	void OnDestroy()
	{
		Translator.LanguageChanged -= HandleLanguageChanged;
	}

	private void HandleLanguageChanged(string newLangName)
	{
		currentLanguage = newLangName;
		UpdateBoard();
	}

	private void UpdateBoard()
	{
		int langIndex = GetLangIndex(currentLanguage);

		for (int i = 0; i < buttonEnabled.Length; i++)
		{
			buttonEnabled[i].enabled = (i == langIndex);
		}
	}

	/// <summary>
	/// langID is a position in languageNames; for example, 5 selects English.
	/// </summary>
	public void ButtonsChangeLanguage(int langID)
	{
		Translator.UseLanguage(languageNames[langID]);
	}
}
