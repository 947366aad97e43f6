// Stand-in for UnityEngine.WWW (Unity engine): real HTTP GETs, but only to this machine (127.0.0.1/localhost, or a host
// Engine.Hosts points there); other hosts fail as offline.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : YieldInstruction
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) };

		readonly Task<Tuple<byte[], string>> request;

		public string url { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) && !string.IsNullOrEmpty(Engine.BaseUrl))
				Uri.TryCreate(new Uri(Engine.BaseUrl), url, out uri);
			string local;
			if (uri != null && Engine.Hosts.TryGetValue(uri.Host, out local))
				uri = new Uri(new Uri(local), uri.PathAndQuery);
			if (uri == null || (uri.Scheme != "http" && uri.Scheme != "https"))
				request = Task.FromResult(Tuple.Create(new byte[0], "Could not resolve host: " + url));
			else if (uri.Host != "127.0.0.1" && uri.Host != "localhost")
				request = Task.FromResult(Tuple.Create(new byte[0], "Could not resolve host: " + uri.Host));
			else
				request = Get(uri);
		}

		static async Task<Tuple<byte[], string>> Get(Uri uri)
		{
			try
			{
				using (HttpResponseMessage response = await client.GetAsync(uri).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					return Tuple.Create(body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
				}
			}
			catch (Exception e)
			{
				return Tuple.Create(new byte[0], e.InnerException != null ? e.InnerException.Message : e.Message);
			}
		}

		// A bundle download's bytes come in at 64 KB a frame (its progress rises frame by frame).
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			WWW www = new WWW(url);
			www.startFrame = Time.frameCount;
			return www;
		}

		int startFrame = -1;

		// The stand-in's frames take no real time, so the first look at isDone waits (up to the 10 s timeout) for this machine's answer.
		public bool isDone { get { return progress >= 1f; } }
		internal override bool keepWaiting { get { return !isDone; } }
		public float progress
		{
			get
			{
				request.Wait();
				int length = request.Result.Item1.Length;
				return startFrame < 0 || length == 0 ? 1f : Math.Min(1f, (Time.frameCount - startFrame) * 65536f / length);
			}
		}
		public string error { get { return isDone ? request.Result.Item2 : null; } }
		public byte[] bytes { get { return isDone ? request.Result.Item1 : new byte[0]; } }
		public string text { get { return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); } }

		// A PNG's size from its header; anything else gives Unity's 8x8 "no image" texture.
		public Texture2D texture
		{
			get
			{
				byte[] b = bytes;
				if (b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
					return new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
				return new Texture2D(8, 8);
			}
		}

		public AssetBundle assetBundle { get { return error == null ? new AssetBundle { name = url } : null; } }
	}
}
