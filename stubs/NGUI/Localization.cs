// Stands in for NGUI's Localization: the loaded language's texts by key, read from a "key = value" text file of the `languages` list or under Resources named after the language; a key with no text gives the key itself. The selected language is kept in PlayerPrefs ("Language") and selected again at the next start.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization s_instance;

	public string startingLanguage;
	public TextAsset[] languages;

	readonly Dictionary<string, string> m_texts = new Dictionary<string, string>();
	string m_language;

	/// <summary>The scene's Localization, or one made on first use that survives scene loads.</summary>
	public static Localization instance
	{
		get
		{
			if (s_instance == null) s_instance = Object.FindObjectOfType<Localization>();
			if (s_instance == null)
			{
				var go = new GameObject("Localization");
				s_instance = go.AddComponent<Localization>();
			}
			return s_instance;
		}
	}

	public static string Localize(string key) { return instance.Get(key); }

	void Awake()
	{
		if (s_instance == null || s_instance == this)
		{
			s_instance = this;
			DontDestroyOnLoad(gameObject);
			if (m_language == null) currentLanguage = PlayerPrefs.GetString("Language", startingLanguage);
		}
	}

	/// <summary>Setting it loads that language's file and keeps the choice.</summary>
	public string currentLanguage
	{
		get { return m_language; }
		set
		{
			if (m_language == value) return;
			m_language = value;
			Load();
			if (!string.IsNullOrEmpty(value)) PlayerPrefs.SetString("Language", value);
		}
	}

	/// <summary>Selects the language at that index of the `languages` list.</summary>
	public void SetLanguages(int index)
	{
		if (languages != null && index >= 0 && index < languages.Length && languages[index] != null) currentLanguage = languages[index].name;
	}

	public string Get(string key)
	{
		if (key == null) return null;
		string text;
		return m_texts.TryGetValue(key, out text) ? text : key;
	}

	void Load()
	{
		m_texts.Clear();
		if (string.IsNullOrEmpty(m_language)) return;
		TextAsset asset = null;
		if (languages != null) foreach (TextAsset a in languages) if (a != null && a.name == m_language) asset = a;
		if (asset == null) asset = Resources.Load(m_language, typeof(TextAsset)) as TextAsset;
		if (asset == null) return;
		foreach (string raw in asset.text.Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			int eq = line.IndexOf('=');
			if (eq <= 0 || line.StartsWith("//")) continue;
			string key = line.Substring(0, eq).Trim();
			if (key.Length > 0) m_texts[key] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}
}
