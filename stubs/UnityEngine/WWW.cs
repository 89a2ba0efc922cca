// Stand-in for Unity's WWW and WWWForm: real HTTP requests, made in the background. The web
// setting (environment variable GAME_WEB_BASE, e.g. http://127.0.0.1:5080) replaces the scheme,
// host and port of every address, so no run reaches a host that the code names; without it a
// request fails at once and reaches nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : YieldInstruction, IDisposable
	{
		public const string BaseSetting = "GAME_WEB_BASE";
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task m_task;
		byte[] m_bytes = new byte[0];
		string m_error;

		public WWW(string url) : this(url, (byte[])null, (Dictionary<string, string>)null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null) { }
		public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, headers?.Cast<DictionaryEntry>().ToDictionary(e => e.Key.ToString(), e => e.Value?.ToString())) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			string target = Redirect(url);
			if (target == null) { m_error = "Couldn't resolve host: " + BaseSetting + " is not set"; m_task = Task.CompletedTask; return; }
			m_task = Send(target, postData, headers);
		}

		/// <summary>The address with its scheme, host and port replaced by the web setting, or null if there is none.</summary>
		public static string Redirect(string url)
		{
			string baseUrl = Environment.GetEnvironmentVariable(BaseSetting);
			if (string.IsNullOrEmpty(baseUrl)) return null;
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri u) || (u.Scheme != "http" && u.Scheme != "https"))
				return baseUrl.TrimEnd('/') + "/" + url.TrimStart('/');
			return baseUrl.TrimEnd('/') + u.PathAndQuery;
		}

		async Task Send(string target, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
				if (postData != null)
				{
					req.Content = new ByteArrayContent(postData);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
					foreach (var h in headers)
						if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
						{ req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
				HttpResponseMessage res = await s_client.SendAsync(req).ConfigureAwait(false);
				m_bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				responseHeaders = res.Headers.Concat(res.Content.Headers).ToDictionary(h => h.Key.ToUpperInvariant(), h => string.Join(",", h.Value));
				if (!res.IsSuccessStatusCode) m_error = (int)res.StatusCode + " " + res.ReasonPhrase;
			}
			catch (Exception e) { m_error = e.GetBaseException().Message; }
		}

		public string url { get; private set; }
		public bool isDone { get { return m_task.IsCompleted; } }
		/// <summary>
		/// Progress is only 0 or 1 here, unlike Unity's WWW, which reports the fraction of the
		/// transfer done.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? m_error : null; } }
		public byte[] bytes { get { return isDone ? m_bytes : new byte[0]; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(m_bytes) : ""; } }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
		/// <summary>
		/// Does nothing here, unlike Unity, where Dispose aborts a request still running and frees
		/// it.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace("+", " ")); }
	}

	public class WWWForm
	{
		readonly List<string> m_fields = new List<string>();
		public Dictionary<string, string> headers { get; } = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
		public void AddField(string fieldName, string value) { m_fields.Add(WWW.EscapeURL(fieldName) + "=" + WWW.EscapeURL(value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddField(fieldName, Convert.ToBase64String(contents)); }
		/// <summary>
		/// Unity sends binary data as a multipart/form-data file part with this file name and MIME
		/// type; this stub ignores both and adds the contents as a Base64 text field, keeping the
		/// urlencoded Content-Type.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { AddBinaryData(fieldName, contents); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", m_fields)); } }
	}
}
