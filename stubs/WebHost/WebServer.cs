// Stand-in for the game's web server: serves web/ and answers the save, prefs and high-score requests, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace WebHost
{
	/// <summary>
	/// The game's server. GET /server/prefs?user, /server/save?user&amp;level&amp;score&amp;prefs and
	/// /server/highscores?level&amp;count, each ending in &amp;hash=: the lowercase hex SHA256 of the
	/// other values (unescaped, in query order) followed by the game's hash key, as Support.GetHash
	/// makes it. A wrong hash is answered 403. Any other path is a file under the web root.
	/// Prefs and scores are kept in memory while the server runs.
	/// </summary>
	public static class WebServer
	{
		class Score
		{
			public string user;
			public int level;
			public int score;
		}

		static HttpListener listener;
		static Thread thread;
		static string root;
		static string key;
		static readonly object gate = new object();
		static Dictionary<string, string> prefs = new Dictionary<string, string>();
		static List<Score> scores = new List<Score>();

		/// <summary>The port from the setting GAME_SERVER_PORT, 8765 when unset.</summary>
		public static int defaultPort
		{
			get
			{
				int p;
				return int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out p) ? p : 8765;
			}
		}

		/// <summary>The address the server answers at, e.g. http://127.0.0.1:8765/.</summary>
		public static string address { get; private set; }

		/// <summary>
		/// Starts serving <paramref name="webRoot"/> on 127.0.0.1:<paramref name="port"/>, checking
		/// signatures with <paramref name="hashKey"/> (pass Support.hashKey). Starts with no prefs
		/// and no scores.
		/// </summary>
		public static void Start(string webRoot, int port, string hashKey)
		{
			Stop();
			root = Path.GetFullPath(webRoot);
			key = hashKey;
			lock (gate)
			{
				prefs = new Dictionary<string, string>();
				scores = new List<Score>();
			}
			address = "http://127.0.0.1:" + port + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(address);
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true, Name = "WebServer" };
			thread.Start(listener);
		}

		public static void Stop()
		{
			if (listener == null) return;
			listener.Close();
			thread.Join();
			listener = null;
			thread = null;
		}

		static void Serve(object state)
		{
			HttpListener l = (HttpListener)state;
			while (true)
			{
				HttpListenerContext ctx;
				try { ctx = l.GetContext(); }
				catch (Exception) { return; }
				try { Handle(ctx); }
				catch (Exception e) { Console.Error.WriteLine("[WebServer] " + e); }
				finally { ctx.Response.Close(); }
			}
		}

		static void Handle(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath;
			switch (path)
			{
			case "/server/prefs":
			case "/server/save":
			case "/server/highscores":
				List<KeyValuePair<string, string>> query = ParseQuery(ctx.Request.RawUrl);
				if (!Signed(query))
				{
					Reply(ctx, 403, "bad signature");
					return;
				}
				Dictionary<string, string> q = new Dictionary<string, string>();
				foreach (var kv in query) q[kv.Key] = kv.Value;
				if (path == "/server/prefs") Reply(ctx, 200, GetPrefs(Get(q, "user")));
				else if (path == "/server/save") Reply(ctx, 200, Save(Get(q, "user"), ToInt(Get(q, "level")), ToInt(Get(q, "score")), Get(q, "prefs")));
				else Reply(ctx, 200, Highscores(ToInt(Get(q, "level")), ToInt(Get(q, "count"))));
				return;
			}

			string file = Path.Combine(root, Uri.UnescapeDataString(path).TrimStart('/'));
			if (!File.Exists(file))
			{
				Reply(ctx, 404, "not found");
				return;
			}
			byte[] bytes = File.ReadAllBytes(file);
			ctx.Response.StatusCode = 200;
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		static string GetPrefs(string user)
		{
			lock (gate)
			{
				string p;
				return prefs.TryGetValue(user, out p) ? p : string.Empty;
			}
		}

		static string Save(string user, int level, int score, string userPrefs)
		{
			lock (gate)
			{
				prefs[user] = userPrefs;
				scores.Add(new Score { user = user, level = level, score = score });
			}
			return "OK";
		}

		/// <summary>
		/// The stage's scores of known players, highest first, at most count: one a line as id, name,
		/// first name, picture URL and score separated by tabs. Names come from the sign-in service.
		/// </summary>
		static string Highscores(int level, int count)
		{
			List<Score> best;
			lock (gate)
			{
				best = scores.Where(s => s.level == level && s.user.Length > 0).OrderByDescending(s => s.score).Take(count).ToList();
			}
			StringBuilder sb = new StringBuilder();
			foreach (Score s in best)
			{
				SignIn.User u = SignIn.Find(s.user);
				string name = u != null ? u.name : string.Empty;
				string first = u != null ? u.firstName : string.Empty;
				string picture = u != null ? address + u.picture : string.Empty;
				sb.Append(s.user).Append('\t').Append(name).Append('\t').Append(first).Append('\t').Append(picture).Append('\t').Append(s.score).Append('\n');
			}
			return sb.ToString();
		}

		/// <summary>The pairs of the query in order, values unescaped ('+' is a space).</summary>
		static List<KeyValuePair<string, string>> ParseQuery(string rawUrl)
		{
			List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
			int q = rawUrl.IndexOf('?');
			if (q < 0) return pairs;
			foreach (string pair in rawUrl.Substring(q + 1).Split('&'))
			{
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string k = eq >= 0 ? pair.Substring(0, eq) : pair;
				string v = eq >= 0 ? pair.Substring(eq + 1) : string.Empty;
				pairs.Add(new KeyValuePair<string, string>(Uri.UnescapeDataString(k), Uri.UnescapeDataString(v.Replace('+', ' '))));
			}
			return pairs;
		}

		/// <summary>The hash must equal SHA256(values in order + key) in lowercase hex (UTF-8, as Encoding.Default is here).</summary>
		static bool Signed(List<KeyValuePair<string, string>> query)
		{
			StringBuilder data = new StringBuilder();
			string hash = null;
			foreach (var kv in query)
			{
				if (kv.Key == "hash") hash = kv.Value;
				else data.Append(kv.Value);
			}
			if (hash == null) return false;
			data.Append(key);
			byte[] digest = SHA256.HashData(Encoding.UTF8.GetBytes(data.ToString()));
			return Convert.ToHexStringLower(digest) == hash;
		}

		static string Get(Dictionary<string, string> q, string k)
		{
			string v;
			return q.TryGetValue(k, out v) ? v : string.Empty;
		}

		static int ToInt(string s)
		{
			int i;
			int.TryParse(s, out i);
			return i;
		}

		static void Reply(HttpListenerContext ctx, int status, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = "text/plain; charset=utf-8";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		}
	}
}
