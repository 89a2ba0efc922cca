// Local stand-in of the game's web servers (time server, lottery pages, game server pages, connection
// tests). Listens on 127.0.0.1 and sets GAME_WEB_BASE, so every WWW request of the game lands here;
// only the path reaches it, and it routes on the path's last segment. Answers hold no prizes and no
// purchases: the plainest form that each caller handles.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class LocalServer
{
	static readonly object m_lock = new object();
	static HttpListener m_listener;
	static string m_baseUrl;

	public static string Start()
	{
		lock (m_lock)
		{
			if (m_listener != null)
				return m_baseUrl;
			for (int attempt = 0; ; ++attempt)
			{
				int port = FreePort();
				string baseUrl = "http://127.0.0.1:" + port;
				var listener = new HttpListener();
				listener.Prefixes.Add(baseUrl + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException)
				{
					listener.Close();
					if (attempt >= 10)
						throw;
					continue;
				}
				m_listener = listener;
				m_baseUrl = baseUrl;
				break;
			}
			Environment.SetEnvironmentVariable(UnityEngine.WWW.BaseSetting, m_baseUrl);
			Task.Run(() => Serve(m_listener));
			return m_baseUrl;
		}
	}

	public static void Stop()
	{
		lock (m_lock)
		{
			if (m_listener == null)
				return;
			try { m_listener.Close(); } catch (ObjectDisposedException) { }
			m_listener = null;
			if (Environment.GetEnvironmentVariable(UnityEngine.WWW.BaseSetting) == m_baseUrl)
				Environment.SetEnvironmentVariable(UnityEngine.WWW.BaseSetting, null);
			m_baseUrl = null;
		}
	}

	static int FreePort()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	static async Task Serve(HttpListener listener)
	{
		while (listener.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = await listener.GetContextAsync().ConfigureAwait(false); }
			catch (Exception) { return; }
			_ = Task.Run(() => Handle(ctx));
		}
	}

	static void Handle(HttpListenerContext ctx)
	{
		try
		{
			if (ctx.Request.HasEntityBody)
				using (var input = ctx.Request.InputStream)
					input.CopyTo(Stream.Null);
			string[] segments = ctx.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			string page = segments.Length > 0 ? segments[segments.Length - 1].ToLowerInvariant() : "";
			int status;
			string text = Answer(page, out status);
			byte[] data = Encoding.UTF8.GetBytes(text);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = text.StartsWith("{") ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
			ctx.Response.ContentLength64 = data.Length;
			ctx.Response.OutputStream.Write(data, 0, data.Length);
			ctx.Response.Close();
		}
		catch (Exception)
		{
			try { ctx.Response.Abort(); } catch (Exception) { }
		}
	}

	static string Answer(string page, out int status)
	{
		status = 200;
		switch (page)
		{
			case "get_str_time":
				return DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss", CultureInfo.InvariantCulture);
			case "get_stamp_time":
				return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
			case "index.html":
				return "{\"errorCode\":200}";
			case "home.html":
				return "{\"errorCode\":500,\"card\":{}}";
			case "ann.php":
				return "{}";
			case "spd.php":
				return "";
			case "ssp.php":
			case "osp.php":
				return "0";
			case "ms.php":
			case "picture":
				status = 404;
				return "Not Found";
			default:
				return "OK";
		}
	}
}
