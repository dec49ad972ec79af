// Stand-in for the engine's WWW and WWWForm: real HTTP through one HttpClient, sent to GAME_SERVER with the URL's own
// path and query (as if the game's hosts resolved there); GAME_SERVER unset means no network.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW : CustomYieldInstruction {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task task;

		public string url { get; private set; }
		public string text { get; private set; } = "";
		public byte[] bytes { get; private set; } = new byte[0];
		public string error { get; private set; }
		public bool isDone => task.IsCompleted;
		// Game time is simulated, so the frame waits (up to 10 s) for the answer and the request takes no game time.
		public override bool keepWaiting { get { task.Wait(TimeSpan.FromSeconds(10)); return !isDone; } }

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form) {
			this.url = url;
			string server = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (string.IsNullOrEmpty(server)) {
				error = "Cannot resolve destination host";
				task = Task.CompletedTask;
				return;
			}
			task = Send(server, form);
		}

		async Task Send(string server, WWWForm form) {
			try {
				string pathAndQuery = Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? u.PathAndQuery : "/" + url.TrimStart('/');
				var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, server.TrimEnd('/') + pathAndQuery);
				if (form != null) {
					req.Content = new ByteArrayContent(form.data);
					req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
				}
				using HttpResponseMessage res = await client.SendAsync(req).ConfigureAwait(false);
				bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				text = Encoding.UTF8.GetString(bytes);
				if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
			} catch (TaskCanceledException) {
				error = "Request timeout";
			} catch (Exception e) {
				error = "Cannot connect to destination host (" + e.Message + ")";
			}
		}

		// The engine's URL encoding: UTF-8, space as '+', reserved and non-printable bytes as lowercase %xx.
		const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
		public static string EscapeURL(string s) {
			var sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s)) {
				if (b == ' ') sb.Append('+');
				else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
				else sb.Append((char)b);
			}
			return sb.ToString();
		}
	}

	public class WWWForm {
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

		// url-encoded body; a value that is already escaped is escaped again, as in the engine.
		public byte[] data {
			get {
				var sb = new StringBuilder();
				foreach (var f in fields) {
					if (sb.Length > 0) sb.Append('&');
					sb.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
