// Stand-in for the Localization package's Language class and LanguageCode: looks keys up in the
// current language's table, read from the TextAsset Resources/Languages/<CODE> (.txt), and after a
// switch sends "ChangedLanguage" (with the new LanguageCode) to every root GameObject. It remembers the
// player's choice on the device, in the file language.txt under Application.persistentDataPath.
// Table format: one "KEY=value" a line (split at the first '='); blank lines and lines starting with
// '#' are skipped; "\n" in a value stands for a line break. A key missing from the current table is
// looked up in the EN table, and comes back as the key itself when EN lacks it too.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum LanguageCode { EN, ZH }

public static class Language
{
	static readonly Dictionary<LanguageCode, Dictionary<string, string>> tables = new Dictionary<LanguageCode, Dictionary<string, string>>();
	static LanguageCode? current;

	static Language()
	{
		EngineLoop.resetHandlers += () => { current = null; tables.Clear(); };
	}

	static string ChoiceFile => Path.Combine(Application.persistentDataPath, "language.txt");

	/// <summary>The language in use: the player's choice; until one is made, Chinese when the system language is, else English.</summary>
	public static LanguageCode CurrentLanguage()
	{
		if (current == null && File.Exists(ChoiceFile) && Enum.TryParse(File.ReadAllText(ChoiceFile).Trim(), out LanguageCode chosen)) current = chosen;
		if (current == null)
		{
			SystemLanguage system = Application.systemLanguage;
			bool chinese = system == SystemLanguage.Chinese || system == SystemLanguage.ChineseSimplified || system == SystemLanguage.ChineseTraditional;
			current = chinese ? LanguageCode.ZH : LanguageCode.EN;
		}
		return current.Value;
	}

	public static string Get(string key)
	{
		if (string.IsNullOrEmpty(key)) return key;
		if (Table(CurrentLanguage()).TryGetValue(key, out string value) || Table(LanguageCode.EN).TryGetValue(key, out value)) return value;
		return key;
	}

	/// <summary>Switches to the language of the code (such as "EN" or "ZH") and tells every root object.</summary>
	public static void SwitchLanguage(string code)
	{
		if (string.IsNullOrEmpty(code) || !char.IsLetter(code[0]) || !Enum.TryParse(code, true, out LanguageCode language))
		{
			Debug.LogWarning("Language: no language with the code " + code);
			return;
		}
		current = language;
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(ChoiceFile, language.ToString());
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (t.parent == null) t.gameObject.BroadcastMessage("ChangedLanguage", language, SendMessageOptions.DontRequireReceiver);
	}

	static Dictionary<string, string> Table(LanguageCode code)
	{
		if (tables.TryGetValue(code, out Dictionary<string, string> table)) return table;
		tables[code] = table = new Dictionary<string, string>();
		TextAsset asset = Resources.Load<TextAsset>("Languages/" + code);
		if (asset == null)
		{
			Debug.LogWarning("Language: no table at Resources/Languages/" + code);
			return table;
		}
		foreach (string raw in asset.text.Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			int eq = line.IndexOf('=');
			if (line.TrimStart().StartsWith("#") || eq <= 0) continue;
			table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
		}
		return table;
	}
}
