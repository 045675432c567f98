using System;
using System.Collections.Generic;
using UnityEngine;

// The game's texts in the seven languages of the Language screen. Each language is a text file under
// Resources, "lang_<Language>.txt": one "key=text" a line, "\n" for a line break. A key with no text
// gives the key itself.
public static class LanguageManager
{
	// The names are the ones MyUILanguageForm shows and saves.
	public enum Language
	{
		English,
		French,
		Spanish,
		Italian,
		German,
		Dutch,
		Portuguese
	}

	private static Language sLanguage = Language.English;
	private static Dictionary<string, string> sTexts = null;
	// The settings the start language came from; a new AppControler (a new start) chooses again.
	private static MyConfig sConfig = null;

	// Setting it switches every text given after it.
	public static Language CurrentLanguage
	{
		get
		{
			start();
			return sLanguage;
		}
		set
		{
			sLanguage = value;
			sTexts = loadTexts(value);
		}
	}

	public static string GetText(string aKey)
	{
		start();
		string vText;
		return (aKey != null && sTexts.TryGetValue(aKey, out vText)) ? vText : aKey;
	}

	public static bool isLanguageFrench()
	{
		return CurrentLanguage == Language.French;
	}

	public static bool isLanguageSpanish()
	{
		return CurrentLanguage == Language.Spanish;
	}

	public static bool isLanguageItalian()
	{
		return CurrentLanguage == Language.Italian;
	}

	public static bool isLanguagePortuguese()
	{
		return CurrentLanguage == Language.Portuguese;
	}

	// The start language: the saved one (loadLanguageConfig sets it), else the device's when it is one
	// of the seven, else English.
	private static void start()
	{
		GameObject vApp = GameObject.Find("AppControler");
		MyConfig vConfig = (vApp != null) ? vApp.GetComponent<MyConfig>() : null;
		if (sTexts != null && (object)vConfig == (object)sConfig)
		{
			return;
		}
		sConfig = vConfig;
		if (vConfig == null || !vConfig.loadLanguageConfig())
		{
			Language vLanguage;
			CurrentLanguage = Enum.TryParse(Application.systemLanguage.ToString(), out vLanguage) ? vLanguage : Language.English;
		}
		GameManager.debugLog("LanguageManager: " + sLanguage);
	}

	private static Dictionary<string, string> loadTexts(Language aLanguage)
	{
		Dictionary<string, string> vTexts = new Dictionary<string, string>();
		TextAsset vAsset = Resources.Load("lang_" + aLanguage) as TextAsset;
		if (vAsset == null)
		{
			GameManager.debugLog("LanguageManager: no texts for " + aLanguage);
			return vTexts;
		}
		foreach (string vLine in vAsset.text.Split('\n'))
		{
			int vSeparator = vLine.IndexOf('=');
			if (vSeparator > 0)
			{
				vTexts[vLine.Substring(0, vSeparator).Trim()] = vLine.Substring(vSeparator + 1).TrimEnd('\r').Replace("\\n", "\n");
			}
		}
		return vTexts;
	}
}
