// Stand-in for the Unity engine: WWW and WWWForm. Real HTTP through one shared HttpClient (HTTP_PROXY honoured), file:// URLs
// and absolute paths read from disk; the request runs on a background task and isDone turns true when it has finished.
using System;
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
	public class WWW : IDisposable
	{
		static readonly Lazy<HttpClient> client = new Lazy<HttpClient>(CreateClient);

		static HttpClient CreateClient()
		{
			var handler = new HttpClientHandler();
			string proxy = Environment.GetEnvironmentVariable("HTTP_PROXY") ?? Environment.GetEnvironmentVariable("http_proxy");
			if (!string.IsNullOrEmpty(proxy))
			{
				// Hosts in NO_PROXY (and local addresses) go direct, as curl does.
				string noProxy = Environment.GetEnvironmentVariable("NO_PROXY") ?? Environment.GetEnvironmentVariable("no_proxy") ?? "";
				string[] bypass = noProxy.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
					.Select(h => h.Trim().TrimStart('*').TrimStart('.')).Where(h => h.Length > 0)
					.Select(h => "(^|.*\\.)" + System.Text.RegularExpressions.Regex.Escape(h) + "(:\\d+)?$").ToArray();
				handler.UseProxy = true;
				handler.Proxy = new WebProxy(proxy.Contains("://") ? proxy : "http://" + proxy, true, bypass);
			}
			return new HttpClient(handler) { Timeout = TimeSpan.FromMinutes(5) };
		}

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly object gate = new object();
		volatile bool done;
		volatile float downloadProgress, sentProgress;
		byte[] data = new byte[0];
		string errorText;
		Dictionary<string, string> headers = new Dictionary<string, string>();
		AssetBundle bundle;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form?.data, form?.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Run(url, postData, headers));
		}

		public string url { get; }
		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : downloadProgress; } }
		public float uploadProgress { get { return done ? 1f : sentProgress; } }
		public string error { get { lock (gate) return done ? errorText : null; } }
		public byte[] bytes { get { lock (gate) return done ? data : new byte[0]; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public Dictionary<string, string> responseHeaders { get { lock (gate) return done ? new Dictionary<string, string>(headers) : new Dictionary<string, string>(); } }

		public string text
		{
			get
			{
				byte[] b = bytes;
				int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, start, b.Length - start);
			}
		}

		// A new texture each time; data that is not an image gives Unity's small placeholder.
		public Texture2D texture
		{
			get
			{
				// Data that fails to load leaves this 8x8 texture with every pixel transparent
				// black, whereas Unity gives a small question-mark image.
				var tex = new Texture2D(8, 8);
				if (done) tex.LoadImage(bytes);
				return tex;
			}
		}
		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (tex == null) throw new NullReferenceException("LoadImageIntoTexture: texture is null");
			if (!done) { Debug.LogError("You are trying to load data from a www stream which has not completed the download yet.\nYou need to yield the download or wait until isDone returns true."); return; }
			tex.LoadImage(bytes);
		}

		public AudioClip audioClip { get { return GetAudioClip(true); } }
		public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }
		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			string path = url ?? "";
			try { path = new Uri(path).AbsolutePath; } catch (UriFormatException) { }
			// The stream argument is ignored: the clip is always built from the whole downloaded
			// data, where Unity can stream the clip instead.
			return AudioClip.FromBytes(Path.GetFileNameWithoutExtension(path), bytes);
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (!done) return null;
				lock (gate) return bundle ?? (bundle = AssetBundle.FromBytes(data));
			}
		}

		public void Dispose() { if (!done) cancel.Cancel(); }

		async Task Run(string address, byte[] postData, Dictionary<string, string> requestHeaders)
		{
			byte[] body = new byte[0];
			string err = null;
			var resultHeaders = new Dictionary<string, string>();
			try
			{
				string path = LocalPath(address);
				if (path != null)
				{
					if (!File.Exists(path)) err = "Couldn't open file " + path;
					else body = await File.ReadAllBytesAsync(path, cancel.Token);
				}
				else if (Uri.TryCreate(address, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
				{
					using (HttpRequestMessage request = Request(uri, postData, requestHeaders))
					using (HttpResponseMessage response = await client.Value.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
					{
						sentProgress = 1f;
						int code = (int)response.StatusCode;
						resultHeaders["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + code + " " + response.ReasonPhrase;
						foreach (var h in response.Headers.Concat(response.Content.Headers)) resultHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						body = await Read(response, cancel.Token);
						if (code >= 400) err = code + " " + response.ReasonPhrase;
					}
				}
				else err = "<url> malformed";
			}
			catch (OperationCanceledException) when (cancel.IsCancellationRequested) { err = "WWW request was cancelled"; }
			catch (TaskCanceledException) { err = "Request timeout"; }
			catch (HttpRequestException e) { err = e.InnerException != null ? e.InnerException.Message : e.Message; }
			catch (Exception e) { err = e.Message; }
			lock (gate)
			{
				data = body;
				errorText = err;
				headers = resultHeaders;
			}
			done = true;
		}

		// The file a file:// URL (or a plain absolute path) names, else null.
		static string LocalPath(string address)
		{
			if (string.IsNullOrEmpty(address)) return null;
			if (address.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = address.Substring("file://".Length);
				if (path.StartsWith("localhost/", StringComparison.OrdinalIgnoreCase)) path = path.Substring("localhost".Length);
				if (!File.Exists(path) && path.Contains('%')) path = Uri.UnescapeDataString(path);
				return path;
			}
			return Path.IsPathRooted(address) && !address.Contains("://") ? address : null;
		}

		static HttpRequestMessage Request(Uri uri, byte[] postData, Dictionary<string, string> requestHeaders)
		{
			var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (requestHeaders != null)
				foreach (KeyValuePair<string, string> h in requestHeaders)
				{
					if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
					{
						if (request.Content == null) continue;
						request.Content.Headers.Remove(h.Key);
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					else
					{
						request.Headers.Remove(h.Key);
						request.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
			return request;
		}

		async Task<byte[]> Read(HttpResponseMessage response, CancellationToken token)
		{
			long? length = response.Content.Headers.ContentLength;
			using (Stream stream = await response.Content.ReadAsStreamAsync(token))
			using (var memory = new MemoryStream())
			{
				var buffer = new byte[81920];
				int n;
				while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
				{
					memory.Write(buffer, 0, n);
					if (length > 0) downloadProgress = Math.Min(0.99f, memory.Length / (float)length.Value);
				}
				return memory.ToArray();
			}
		}

		// Unity's URL escaping: UTF-8, space as '+', the reserved characters as lower-case %xx.
		const string Forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			if (s == "") return "";
			var sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				if (b == ' ') sb.Append('+');
				else if (b < 32 || b > 126 || Forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
				else sb.Append((char)b);
			}
			return sb.ToString();
		}
		public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
		public static string UnEscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			if (s.IndexOf('%') < 0 && s.IndexOf('+') < 0) return s;
			var bytes = new List<byte>();
			byte[] raw = Encoding.UTF8.GetBytes(s);
			for (int i = 0; i < raw.Length; i++)
			{
				if (raw[i] == '+') bytes.Add((byte)' ');
				else if (raw[i] == '%' && i + 2 < raw.Length && Uri.IsHexDigit((char)raw[i + 1]) && Uri.IsHexDigit((char)raw[i + 2]))
				{
					bytes.Add(Convert.ToByte(((char)raw[i + 1]).ToString() + (char)raw[i + 2], 16));
					i += 2;
				}
				else bytes.Add(raw[i]);
			}
			return e.GetString(bytes.ToArray());
		}
	}

	public class WWWForm
	{
		readonly List<(string name, byte[] value, string fileName, string mimeType)> fields = new List<(string, byte[], string, string)>();
		readonly string boundary = "----UnityStandInBoundary" + Guid.NewGuid().ToString("N");
		bool binary;

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
		public void AddField(string fieldName, string value, Encoding e) { fields.Add((fieldName, e.GetBytes(value ?? ""), null, "text/plain; charset=\"utf-8\"")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			binary = true;
			fields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string>
				{
					{ "Content-Type", binary ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" }
				};
			}
		}

		public byte[] data
		{
			get
			{
				var body = new MemoryStream();
				void Write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
				if (!binary)
				{
					for (int i = 0; i < fields.Count; i++)
					{
						if (i > 0) Write("&");
						Write(WWW.EscapeURL(fields[i].name) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(fields[i].value)));
					}
					return body.ToArray();
				}
				foreach (var f in fields)
				{
					Write("--" + boundary + "\r\n");
					Write("Content-Type: " + f.mimeType + "\r\n");
					Write("Content-disposition: form-data; name=\"" + f.name + "\"" + (f.fileName != null ? "; filename=\"" + f.fileName + "\"" : "") + "\r\n\r\n");
					body.Write(f.value, 0, f.value.Length);
					Write("\r\n");
				}
				Write("--" + boundary + "--\r\n");
				return body.ToArray();
			}
		}
	}
}
