// Stand-in for UnityEngine.WWW and WWWForm: HTTP GET/POST over HttpClient, off the main thread, yieldable in coroutines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		StringBuilder body = new StringBuilder();
		public void AddField(string fieldName, string value)
		{
			if (body.Length > 0) body.Append('&');
			body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
		}
		public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		volatile bool done;
		long length, received;
		byte[] body;
		public string url { get; private set; }
		public string error { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			responseHeaders = new Dictionary<string, string>();
			HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
			{
				req.Content = new ByteArrayContent(postData);
				req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers)
					if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
					{
						req.Content.Headers.Remove(h.Key);
						req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
			Task.Run(() => Send(req));
		}

		async Task Send(HttpRequestMessage req)
		{
			try
			{
				using (HttpResponseMessage res = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead))
				{
					// The body is read as it comes, so progress tells the share received of the announced length.
					length = res.Content.Headers.ContentLength ?? 0;
					MemoryStream got = new MemoryStream();
					using (Stream st = await res.Content.ReadAsStreamAsync())
					{
						byte[] chunk = new byte[8192];
						int n;
						while ((n = await st.ReadAsync(chunk, 0, chunk.Length)) > 0) { got.Write(chunk, 0, n); received = got.Length; }
					}
					byte[] b = got.ToArray();
					Dictionary<string, string> h = new Dictionary<string, string>();
					h["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> p in res.Headers) h[p.Key.ToUpperInvariant()] = string.Join(", ", p.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> p in res.Content.Headers) h[p.Key.ToUpperInvariant()] = string.Join(", ", p.Value);
					responseHeaders = h;
					body = b;
					if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (Exception e) { error = e.InnerException != null ? e.InnerException.Message : e.Message; body = new byte[0]; }
			done = true;
		}

		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : length > 0 ? (float)received / length : 0f; } }
		public byte[] bytes { get { return done ? body : new byte[0]; } }
		public string text { get { return done ? Encoding.UTF8.GetString(body) : ""; } }
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.name = url;
				if (done) t.LoadImage(body);
				return t;
			}
		}
		public void Dispose() { }
	}
}
