// Stand-in for UnityHTTP's HTTP.Request and HTTP.Response: a form request sent on a background thread with HttpClient, cookies left as plain headers.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace HTTP
{
	public class Request
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });

		string method;
		Uri uri;
		public RequestState state = RequestState.Waiting;
		public Exception exception;
		public Response response;
		volatile bool done;
		List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		List<string> fields = new List<string>();

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = new Uri(uri);
		}

		public bool isDone { get { return done; } }

		public void AddField(string name, string value) { fields.Add(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value ?? "")); }

		public void AddHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

		public void Send()
		{
			state = RequestState.Reading;
			Task.Run(() =>
			{
				try
				{
					HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), uri);
					if (fields.Count > 0 || method != "GET")
						msg.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(string.Join("&", fields)));
					foreach (KeyValuePair<string, string> h in headers)
						if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
						{
							msg.Content.Headers.Remove(h.Key);
							msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					using (HttpResponseMessage res = client.Send(msg))
					{
						Response r = new Response();
						r.status = (int)res.StatusCode;
						r.message = res.ReasonPhrase;
						foreach (KeyValuePair<string, IEnumerable<string>> h in res.Headers) r.Add(h.Key, h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in res.Content.Headers) r.Add(h.Key, h.Value);
						r.Bytes = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
						response = r;
					}
				}
				catch (Exception e) { exception = e; }
				state = RequestState.Done;
				done = true;
			});
		}
	}

	public class Response
	{
		public int status;
		public string message;
		public byte[] Bytes;
		Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

		internal void Add(string name, IEnumerable<string> values)
		{
			if (!headers.ContainsKey(name)) headers[name] = new List<string>();
			headers[name].AddRange(values);
		}

		public string Text { get { return Bytes == null ? null : Encoding.UTF8.GetString(Bytes); } }

		public List<string> GetHeaders(string name)
		{
			List<string> list;
			return headers.TryGetValue(name, out list) ? list : new List<string>();
		}
	}
}
