// Stand-in for Unity's WWW/WWWForm: real HTTP GET/POST with HttpClient (and file:// reads) on a background task, polled from the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// Only Normal exists in this stub; Unity's ThreadPriority also has Low, BelowNormal and High.
	/// </summary>
	public enum ThreadPriority { Normal }

	public partial class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		volatile bool m_Done;
		volatile string m_Error;
		byte[] m_Bytes;
		long m_Received, m_Total = -1;

		public WWW(string url) : this(url, null, null) { }

		// A POST when postData is given, else a GET; a "host" header sets the Host of the request.
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			System.Threading.Tasks.Task.Run(async () =>
			{
				try
				{
					if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
					{
						var path = new Uri(url).LocalPath;
						if (!File.Exists(path)) throw new IOException("Couldn't open file " + path);
						m_Bytes = File.ReadAllBytes(path);
						return;
					}
					var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
					if (postData != null)
					{
						req.Content = new ByteArrayContent(postData);
						req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					if (headers != null)
						foreach (var h in headers)
						{
							if (h.Key.Equals("host", StringComparison.OrdinalIgnoreCase)) req.Headers.Host = h.Value;
							else if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
							{
								req.Content.Headers.Remove(h.Key);
								req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
						}
					using (var resp = await s_Client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token))
					{
						m_Total = resp.Content.Headers.ContentLength ?? -1;
						var ms = new MemoryStream();
						using (var s = await resp.Content.ReadAsStreamAsync(m_Cancel.Token))
						{
							var buf = new byte[16384];
							int n;
							while ((n = await s.ReadAsync(buf, 0, buf.Length, m_Cancel.Token)) > 0)
							{
								ms.Write(buf, 0, n);
								Interlocked.Add(ref m_Received, n);
							}
						}
						m_Bytes = ms.ToArray();
						if ((int)resp.StatusCode >= 400) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					m_Error = e.Message;
				}
				finally
				{
					m_Done = true;
				}
			});
		}

		public bool isDone { get { return m_Done; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
		// Share of the body received; 1 when done.
		public float progress
		{
			get
			{
				if (m_Done) return 1f;
				long total = Interlocked.Read(ref m_Total), got = Interlocked.Read(ref m_Received);
				return total > 0 ? Math.Min(1f, (float)got / total) : 0f;
			}
		}
		/// <summary>
		/// The value is only stored and has no effect on the download here, whereas Unity uses it
		/// as the priority of the background loading thread.
		/// </summary>
		public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;

		public void Dispose() { m_Cancel.Cancel(); }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		// application/x-www-form-urlencoded, UTF-8.
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)))); }
		}
	}
}
