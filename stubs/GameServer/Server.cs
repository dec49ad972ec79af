// Stand-in for the game's online server (multiplayer ghosts, daily rewards, leaderboard): an in-memory HTTP server
// on 127.0.0.1 that answers the routes the game calls, keyed on the last path segment.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer {
	static class Program {
		// dotnet run --project stubs/GameServer -- 5080 : serves until killed.
		static void Main(string[] args) {
			var server = new Server();
			server.Start(args.Length > 0 ? int.Parse(args[0]) : 5080);
			Console.WriteLine("game server stand-in on " + server.BaseUrl);
			Thread.Sleep(Timeout.Infinite);
		}
	}

	public class Server {
		const string SecretKey = "YOUR_SECRET_KEY"; // the game's key (GhostManager.secretKey)
		static readonly string[] Modes = { "Single", "DailyMP", "WeeklyMP", "MonthlyMP" };
		static readonly JsonSerializerOptions Out = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		class Ghost { public string uuid, mode, json; public int seed, score; public long seq; }
		class Score { public string uuid, name, mode; public int seed, level; public long seq; }

		public Func<DateTime> Clock = () => DateTime.UtcNow;
		public int Port { get; private set; }
		public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }

		readonly object gate = new object();
		readonly List<Ghost> ghosts = new List<Ghost>();
		readonly Dictionary<string, Score> scores = new Dictionary<string, Score>();
		readonly Dictionary<string, DateTime> visits = new Dictionary<string, DateTime>();
		long seq;
		HttpListener listener;

		public void Start(int port) {
			for (int attempt = 0; ; attempt++) {
				int p = port != 0 ? port : FreePort();
				var l = new HttpListener();
				l.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try { l.Start(); } catch (HttpListenerException) when (port == 0 && attempt < 5) { continue; }
				listener = l;
				Port = p;
				break;
			}
			var running = listener;
			Task.Run(async () => {
				while (running.IsListening) {
					HttpListenerContext ctx;
					try { ctx = await running.GetContextAsync(); } catch { break; }
					_ = Task.Run(() => Serve(ctx));
				}
			});
		}

		public void Stop() {
			if (listener == null) return;
			try { listener.Close(); } catch { }
			listener = null;
		}

		static int FreePort() {
			var t = new TcpListener(IPAddress.Loopback, 0);
			t.Start();
			int p = ((IPEndPoint)t.LocalEndpoint).Port;
			t.Stop();
			return p;
		}

		void Serve(HttpListenerContext ctx) {
			int status = 200;
			JsonObject answer;
			try {
				var req = ctx.Request;
				string route = req.Url.AbsolutePath.TrimEnd('/').Split('/').Last();
				var query = ParseForm(req.Url.Query.TrimStart('?'));
				string method = req.HttpMethod;
				Dictionary<string, string> form = null;
				if (method == "POST") {
					using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) form = ParseForm(r.ReadToEnd());
				}
				lock (gate) {
					if (method == "GET" && route == "competitor") answer = Competitor(query);
					else if (method == "GET" && route == "replay") answer = GetReplay(query);
					else if (method == "POST" && route == "replay") answer = PostReplay(form, out status);
					else if (method == "GET" && route == "daily") answer = Daily(query);
					else if (method == "POST" && route == "score") answer = PostScore(form, out status);
					else if (method == "GET" && route == "leaderboard") answer = Leaderboard(query);
					else { status = 404; answer = Fail(); }
				}
				if (answer == null) { status = 400; answer = Fail(); }
			} catch (Exception) {
				status = 500; answer = Fail();
			}
			try {
				byte[] body = Encoding.UTF8.GetBytes(answer.ToJsonString(Out));
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = "application/json";
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			} catch (Exception) { }
		}

		static JsonObject Fail() { return new JsonObject { ["success"] = false }; }

		// name=value pairs split on & and the first =, each decoded once (+ is a space, %xx a byte).
		static Dictionary<string, string> ParseForm(string text) {
			var d = new Dictionary<string, string>();
			foreach (var part in text.Split('&')) {
				if (part.Length == 0) continue;
				int eq = part.IndexOf('=');
				string k = eq < 0 ? part : part.Substring(0, eq), v = eq < 0 ? "" : part.Substring(eq + 1);
				d[WebUtility.UrlDecode(k)] = WebUtility.UrlDecode(v);
			}
			return d;
		}

		// The payload text itself is not escaped: split on & and the first = only.
		static Dictionary<string, string> ParsePlain(string text) {
			var d = new Dictionary<string, string>();
			foreach (var part in text.Split('&')) {
				int eq = part.IndexOf('=');
				if (eq > 0) d[part.Substring(0, eq)] = part.Substring(eq + 1);
			}
			return d;
		}

		// Checks the HMAC over the field as received (once form-decoded), then unescapes and Base64-decodes it.
		static bool Verified(Dictionary<string, string> form, string field, string sigField, out string text) {
			text = null;
			string value, sig;
			if (form == null || !form.TryGetValue(field, out value) || !form.TryGetValue(sigField, out sig)) return false;
			string expected;
			using (var h = new HMACSHA256(Encoding.ASCII.GetBytes(SecretKey)))
				expected = Convert.ToHexString(h.ComputeHash(Encoding.ASCII.GetBytes(value))).ToLowerInvariant();
			if (!CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(expected), Encoding.ASCII.GetBytes(sig.ToLowerInvariant())))
				return false;
			try { text = Encoding.ASCII.GetString(Convert.FromBase64String(Uri.UnescapeDataString(value.Replace('+', ' ')))); }
			catch (FormatException) { text = null; }
			return true;
		}

		DateTime Today() {
			var t = Clock();
			if (t.Kind == DateTimeKind.Local) t = t.ToUniversalTime();
			return t.Date;
		}

		int PeriodSeed(string mode) {
			var d = Today();
			if (mode == "WeeklyMP") return ISOWeek.GetYear(d) * 100 + ISOWeek.GetWeekOfYear(d);
			if (mode == "MonthlyMP") return d.Year * 100 + d.Month;
			return d.Year * 10000 + d.Month * 100 + d.Day;
		}

		static string Get(Dictionary<string, string> d, string key) {
			string v;
			return d != null && d.TryGetValue(key, out v) ? v : null;
		}

		static bool Int(Dictionary<string, string> d, string key, out int n) {
			return int.TryParse(Get(d, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out n);
		}

		JsonObject Competitor(Dictionary<string, string> q) {
			string uuid = Get(q, "uuid"), mode = Get(q, "mode");
			int score;
			if (uuid == null || !Modes.Contains(mode) || !Int(q, "score", out score)) return null;
			int seed = PeriodSeed(mode);
			var best = ghosts.Where(g => g.mode == mode && g.seed == seed && g.uuid != uuid)
				.OrderBy(g => Math.Abs((long)g.score - score)).ThenBy(g => g.seq).FirstOrDefault();
			return new JsonObject { ["success"] = true, ["uuid"] = best != null ? JsonValue.Create(best.uuid) : JsonValue.Create(false), ["seed"] = seed };
		}

		JsonObject GetReplay(Dictionary<string, string> q) {
			string uuid = Get(q, "uuid");
			int seed;
			if (uuid == null || !Int(q, "seed", out seed)) return null;
			// The request names no mode; two modes may share a seed number, the latest upload wins then.
			var g = ghosts.Where(x => x.uuid == uuid && x.seed == seed).OrderByDescending(x => x.seq).FirstOrDefault();
			if (g == null) return Fail();
			return new JsonObject { ["success"] = true, ["data"] = JsonNode.Parse(g.json) };
		}

		JsonObject PostReplay(Dictionary<string, string> form, out int status) {
			status = 200;
			string text, ghostText;
			bool ok = Verified(form, "payload", "signature", out text);
			if (!Verified(form, "ghost_payload", "ghost_signature", out ghostText) || !ok) {
				status = 403; return Fail();
			}
			if (text == null || ghostText == null) return null;
			var p = ParsePlain(text);
			string uuid = Get(p, "uuid"), mode = Get(p, "mode");
			int seed, score;
			if (uuid == null || !Modes.Contains(mode) || !Int(p, "seed", out seed) || !Int(p, "score", out score)) return null;
			try { if (!(JsonNode.Parse(ghostText) is JsonObject)) return null; } catch (Exception) { return null; }
			string name = Get(p, "name") ?? "";
			ghosts.RemoveAll(g => g.uuid == uuid && g.mode == mode && g.seed == seed);
			ghosts.Add(new Ghost { uuid = uuid, mode = mode, seed = seed, score = score, json = ghostText, seq = ++seq });
			Record(uuid, name, mode, seed, score);
			return new JsonObject { ["success"] = true };
		}

		JsonObject PostScore(Dictionary<string, string> form, out int status) {
			status = 200;
			string text;
			if (!Verified(form, "payload", "signature", out text)) { status = 403; return Fail(); }
			if (text == null) return null;
			var p = ParsePlain(text);
			string uuid = Get(p, "uuid"), mode = Get(p, "mode");
			int score;
			if (uuid == null || !Modes.Contains(mode) || !Int(p, "score", out score)) return null;
			Record(uuid, Get(p, "name") ?? "", mode, PeriodSeed(mode), score);
			return new JsonObject { ["success"] = true };
		}

		// Keeps the best level per (uuid, mode, seed); an equal or lower one only refreshes the name.
		void Record(string uuid, string name, string mode, int seed, int level) {
			string key = uuid + "\n" + mode + "\n" + seed;
			Score s;
			if (!scores.TryGetValue(key, out s)) scores[key] = new Score { uuid = uuid, name = name, mode = mode, seed = seed, level = level, seq = ++seq };
			else {
				s.name = name;
				if (level > s.level) { s.level = level; s.seq = ++seq; }
			}
		}

		JsonObject Daily(Dictionary<string, string> q) {
			string uuid = Get(q, "uuid");
			if (uuid == null) return null;
			var today = Today();
			DateTime last;
			bool consecutive = true, newDay = true;
			if (visits.TryGetValue(uuid, out last)) {
				int days = (today - last).Days;
				if (days <= 0) newDay = false;
				else if (days > 1) consecutive = false;
			}
			visits[uuid] = today;
			return new JsonObject { ["consecutive_return"] = consecutive, ["new_day"] = newDay };
		}

		JsonObject Leaderboard(Dictionary<string, string> q) {
			string uuid = Get(q, "uuid"), mode = Get(q, "mode");
			if (!Modes.Contains(mode)) return null;
			int seed = PeriodSeed(mode);
			// One entry per player: their best level (earliest post on ties) among the counted scores.
			var ranked = scores.Values.Where(s => s.mode == mode && (mode == "Single" || s.seed == seed))
				.GroupBy(s => s.uuid)
				.Select(g => g.OrderByDescending(s => s.level).ThenBy(s => s.seq).First())
				.OrderByDescending(s => s.level).ThenBy(s => s.seq).ToList();
			var top = new JsonArray();
			for (int i = 0; i < ranked.Count && i < 10; i++) top.Add(Entry(ranked[i].name, ranked[i].level, i + 1));
			int at = ranked.FindIndex(s => s.uuid == uuid);
			var player = at < 0 ? Entry("", 0, 0) : Entry(ranked[at].name, ranked[at].level, at + 1);
			return new JsonObject { ["success"] = true, ["top"] = top, ["player"] = player };
		}

		static JsonObject Entry(string name, int level, int rank) {
			return new JsonObject { ["name"] = name, ["level"] = level, ["rank"] = rank };
		}
	}
}
