// Stands in for NGUI's Localization: the loaded language's texts by key, read from a "key = value" text file under Resources named after the language; a key with no text gives the key itself.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization s_instance;

	readonly Dictionary<string, string> m_texts = new Dictionary<string, string>();
	string m_language;
	int m_languageIndex;

	/// <summary>The scene's Localization, or one made on first use that survives scene loads.</summary>
	public static Localization instance
	{
		get
		{
			if (s_instance == null) s_instance = Object.FindObjectOfType<Localization>();
			if (s_instance == null)
			{
				var go = new GameObject("Localization");
				Object.DontDestroyOnLoad(go);
				s_instance = go.AddComponent<Localization>();
			}
			return s_instance;
		}
	}

	public static string Localize(string key) { return instance.Get(key); }

	void Awake() { if (s_instance == null) s_instance = this; }

	/// <summary>Setting it loads that language's file; with no file, every key stands for itself.</summary>
	public string currentLanguage
	{
		get { return m_language; }
		set
		{
			if (m_language == value) return;
			m_language = value;
			Load();
		}
	}

	/// <summary>Index of the selected language in the game's language list; the texts are read again.</summary>
	public void SetLanguages(int index)
	{
		m_languageIndex = index;
		Load();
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
		var asset = Resources.Load(m_language, typeof(TextAsset)) as TextAsset;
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
