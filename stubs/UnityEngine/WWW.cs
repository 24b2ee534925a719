// Stand-in for the engine's WWW download class (namespace UnityEngine): http(s) through HttpClient
// (redirected to WWW_HOST when that is set), file:// read directly; text, bytes, error, texture.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		byte[] data;
		string failure;
		volatile bool done;

		public string url { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			Fetch();
		}

		async void Fetch()
		{
			try {
				var uri = new Uri(url);
				if (uri.IsFile) {
					data = File.ReadAllBytes(uri.LocalPath);
				} else {
					string host = Environment.GetEnvironmentVariable("WWW_HOST");
					string target = string.IsNullOrEmpty(host) ? url : "http://" + host + uri.PathAndQuery;
					using (HttpResponseMessage response = await client.GetAsync(target)) {
						data = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			} catch (TaskCanceledException) {
				failure = "Request timeout";
			} catch (Exception e) {
				failure = e.Message;
			} finally {
				done = true;
			}
		}

		public bool isDone { get { return done; } }
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		// Size from the PNG header; 8x8 when the bytes are no PNG.
		public Texture2D texture
		{
			get {
				byte[] b = bytes;
				if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
					return new Texture2D(BigEndian(b, 16), BigEndian(b, 20));
				return new Texture2D(8, 8);
			}
		}

		static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

		public void Dispose() { }
	}
}
