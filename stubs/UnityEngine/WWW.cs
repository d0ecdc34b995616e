// Part of the stand-in for Unity's engine (UnityEngine.dll): WWW and WWWForm - real HTTP through HttpClient, and file:// URLs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	// The request runs on a task; the frame loop (EngineHost.Step) is what sees it finish, so the code stays single-threaded.
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();
		static readonly List<WWW> s_Pending = new List<WWW>();
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		volatile bool m_Finished;
		bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Texture2D m_Texture;

		public string url { get; private set; }

		public WWW(string url) : this(url, (byte[])null, null) { }

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			s_Pending.Add(this);
			Task.Run(() => Fetch(url, postData, headers));
		}

		async Task Fetch(string url, byte[] postData, Hashtable headers)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					string path = Uri.UnescapeDataString(url.Substring(7));
					if (path.StartsWith("//") || (path.Length > 3 && path[0] == '/' && path[2] == ':')) path = path.Substring(1);
					m_Bytes = File.ReadAllBytes(path);
					return;
				}
				HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (DictionaryEntry h in headers)
						if (!req.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value.ToString()) && req.Content != null)
						{
							req.Content.Headers.Remove(h.Key.ToString());
							req.Content.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value.ToString());
						}
				using (HttpResponseMessage res = await s_Client.SendAsync(req, m_Cancel.Token))
				{
					m_Bytes = await res.Content.ReadAsByteArrayAsync();
					if (!res.IsSuccessStatusCode) m_Error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (Exception e) { m_Error = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + url : e.Message; }
			finally { m_Finished = true; }
		}

		internal static void Poll()
		{
			foreach (WWW w in s_Pending.ToArray()) if (w.m_Finished) { w.m_Done = true; s_Pending.Remove(w); }
		}

		internal static void Clear()
		{
			foreach (WWW w in s_Pending) w.m_Cancel.Cancel();
			s_Pending.Clear();
		}

		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Progress is only 0 until the frame loop marks the request done and 1 after, unlike
		/// Unity, which reports the fraction downloaded so far.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public AssetBundle assetBundle { get { return AssetBundle.FromBytes(bytes); } }

		// A texture of the image's size (an unreadable image gives Unity's 8x8 placeholder).
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null)
				{
					m_Texture = new Texture2D(2, 2);
					if (!m_Texture.LoadImage(bytes)) m_Texture.Resize(8, 8);
				}
				return m_Texture;
			}
		}

		public void Dispose()
		{
			if (!m_Finished) m_Cancel.Cancel();
			s_Pending.Remove(this);
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

		public Hashtable headers { get { Hashtable h = new Hashtable(); h["Content-Type"] = "application/x-www-form-urlencoded"; return h; } }

		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
		}
	}
}
