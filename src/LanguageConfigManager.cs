/// <summary>
/// Texts of the loaded language, with {0}, {1}... filled from the arguments.
/// </summary>
public class LanguageConfigManager
{
	private static LanguageConfigManager m_instance;

	public static LanguageConfigManager Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = new LanguageConfigManager();
			return m_instance;
		}
	}

	public string getLanguage(string key, params object[] args)
	{
		string text = Localization.Localize(key);
		if (args == null || args.Length == 0)
			return text;
		return string.Format(text, args);
	}
}
