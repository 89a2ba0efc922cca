using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Textures fetched by url, one download at a time. RequestTexture gives null until the texture
/// has arrived; a url that failed stays null and is not asked again.
/// </summary>
public static class g_TexManager
{
	static Dictionary<string, Texture2D> m_textures = new Dictionary<string, Texture2D>();
	static List<string> m_requests = new List<string>();
	static MonoBehaviour m_owner;
	static string m_loadingUrl;

	// The downloads run as coroutines of the scene's UIManager, so a new scene starts the pending
	// ones again.
	public static void Start(MonoBehaviour owner)
	{
		m_owner = owner;
		if (m_loadingUrl != null)
		{
			m_requests.Insert(0, m_loadingUrl);
			m_loadingUrl = null;
		}
	}

	public static void Update()
	{
		if (m_loadingUrl != null || m_requests.Count == 0 || m_owner == null)
			return;

		m_loadingUrl = m_requests[0];
		m_requests.RemoveAt(0);
		m_owner.StartCoroutine(LoadTexture(m_loadingUrl));
	}

	public static Texture2D RequestTexture(string url)
	{
		Texture2D texture;
		if (m_textures.TryGetValue(url, out texture))
			return texture;

		if (url != m_loadingUrl && !m_requests.Contains(url))
			m_requests.Add(url);

		return null;
	}

	static IEnumerator LoadTexture(string url)
	{
		WWW www = new WWW(url);
		yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
			m_textures[url] = www.texture;
		}
		else
		{
			Debug.LogWarning("Texture " + url + " failed: " + www.error);
			m_textures[url] = null;
		}

		if (m_loadingUrl == url)
			m_loadingUrl = null;
	}
}
