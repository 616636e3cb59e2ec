// Stand-in for the engine: a download of a file:// or http:// address on a background task. Relative
// addresses are taken from Application.absoluteURL.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient client = new HttpClient();

		readonly string _url;
		volatile bool done;
		readonly Task task;
		byte[] data;
		string _error;

		public WWW(string url)
		{
			_url = url;
			task = Task.Run(() => Fetch());
		}

		public float progress { get { return done ? 1f : 0f; } }
		/// Null on success; otherwise what went wrong (missing file, refused connection, HTTP status).
		public string error { get { return done ? _error : null; } }
		public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }

		/// A coroutine that yields the download waits for it within the frame, so frames stay deterministic.
		internal bool WaitDone()
		{
			task.Wait(TimeSpan.FromSeconds(30));
			return done;
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }

		async Task Fetch()
		{
			try
			{
				Uri uri = new Uri(new Uri(Application.absoluteURL), _url);
				if (uri.IsFile)
					data = File.ReadAllBytes(uri.LocalPath);
				else
				{
					using (HttpResponseMessage response = await client.GetAsync(uri))
					{
						if (response.IsSuccessStatusCode) data = await response.Content.ReadAsByteArrayAsync();
						else _error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				_error = e.Message;
			}
			done = true;
		}
	}
}
