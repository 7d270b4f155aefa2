// Stand-in for the app's content server and the outside hosts it names: the routes (table at the top of Program.cs),
// files with ETag/Last-Modified, the screenshot upload, the form-posted target, and the proxied outside hosts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Server
{
	public sealed class Routes
	{
		readonly string root;
		readonly object uploadLock = new object();
		readonly object validatorLock = new object();
		// Per file: what was last served, so Last-Modified moves whenever the content does.
		readonly Dictionary<string, Validators> served = new Dictionary<string, Validators>();

		public int Port;

		sealed class Validators
		{
			public long Length;
			public DateTime WriteTime;
			public string ETag;
			public DateTime LastModified;
		}

		public Routes(string contentFolder)
		{
			root = Path.GetFullPath(contentFolder).TrimEnd(Path.DirectorySeparatorChar);
		}

		public Response Handle(Request request)
		{
			if (request.Method == "CONNECT")
			{
				return Response.Text(502, "Bad gateway: " + request.Target + " is an outside host this stand-in does not serve.\n");
			}
			string target = request.Target;
			if (target.StartsWith("/", StringComparison.Ordinal))
			{
				int q = target.IndexOf('?');
				return Local(request, q >= 0 ? target.Substring(0, q) : target, q >= 0 ? target.Substring(q) : "");
			}
			Uri uri;
			if (!Uri.TryCreate(target, UriKind.Absolute, out uri) || uri.Scheme != Uri.UriSchemeHttp)
			{
				return Response.Text(400, "Bad request target: " + target + "\n");
			}
			if (uri.IsLoopback && uri.Port == Port)
			{
				return Local(request, uri.AbsolutePath, uri.Query);
			}
			return Outside(request, uri);
		}

		// Own routes ------------------------------------------------------------------------------

		Response Local(Request request, string rawPath, string query)
		{
			List<string> segments = Segments(rawPath);
			if (segments == null)
			{
				return NotFound(rawPath);
			}
			switch (request.Method)
			{
				case "GET":
				case "HEAD":
					string file = Resolve(segments);
					return file == null ? NotFound(rawPath) : ServeFile(request, file);
				case "POST":
					string last = segments.Count > 0 ? segments[segments.Count - 1] : "";
					var parent = segments.Take(segments.Count - 1).ToList();
					if (last == "screenshots.json")
					{
						return Upload(request, parent);
					}
					if (last == "target")
					{
						return PostTarget(request, segments, rawPath);
					}
					return Response.Text(405, "POST is taken only by .../target and .../screenshots.json\n").With("Allow", "GET, HEAD");
				default:
					return Response.Text(405, request.Method + " is not served here\n").With("Allow", "GET, HEAD, POST");
			}
		}

		/// <summary>Decoded path segments, or null when one could leave the content folder.</summary>
		static List<string> Segments(string rawPath)
		{
			var segments = new List<string>();
			foreach (string raw in rawPath.Split('/'))
			{
				if (raw.Length == 0)
				{
					continue;
				}
				string segment = Uri.UnescapeDataString(raw);
				if (segment == "." || segment == ".." || segment.IndexOfAny(new[] { '/', '\\', '\0' }) >= 0)
				{
					return null;
				}
				segments.Add(segment);
			}
			return segments;
		}

		string PathOf(IEnumerable<string> segments, string suffix = "")
		{
			string path = Path.GetFullPath(Path.Combine(new[] { root }.Concat(segments).ToArray()) + suffix);
			return path.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? path : null;
		}

		/// <summary>P, else P.json, else (last segment without '.') each parent's .json going up.</summary>
		string Resolve(List<string> segments)
		{
			if (segments.Count == 0)
			{
				return null;
			}
			var candidates = new List<string> { PathOf(segments), PathOf(segments, ".json") };
			if (segments[segments.Count - 1].IndexOf('.') < 0)
			{
				for (int count = segments.Count - 1; count > 0; count--)
				{
					candidates.Add(PathOf(segments.Take(count), ".json"));
				}
			}
			return candidates.FirstOrDefault(path => path != null && File.Exists(path));
		}

		Response ServeFile(Request request, string path)
		{
			byte[] bytes;
			DateTime writeTime;
			try
			{
				bytes = File.ReadAllBytes(path);
				writeTime = File.GetLastWriteTimeUtc(path);
			}
			catch (IOException)
			{
				return NotFound(path);
			}
			Validators validators = ValidatorsOf(path, bytes, writeTime);
			string lastModified = validators.LastModified.ToString("R", CultureInfo.InvariantCulture);

			var response = new Response(200);
			string ifNoneMatch = request.Header("If-None-Match");
			string ifModifiedSince = request.Header("If-Modified-Since");
			DateTime since;
			if (ifNoneMatch != null)
			{
				if (ifNoneMatch.Trim() == "*" || ifNoneMatch.Split(',').Any(tag => StripWeak(tag.Trim()) == validators.ETag))
				{
					response.Status = 304;
				}
			}
			else if (ifModifiedSince != null && DateTime.TryParseExact(ifModifiedSince, "R", CultureInfo.InvariantCulture,
				DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out since) && validators.LastModified <= since)
			{
				response.Status = 304;
			}

			response.With("ETag", validators.ETag).With("Last-Modified", lastModified);
			if (response.Status == 304)
			{
				return response;
			}
			response.With("Content-Type", ContentType(path));
			response.Body = bytes;
			return response;
		}

		static string StripWeak(string tag)
		{
			return tag.StartsWith("W/", StringComparison.Ordinal) ? tag.Substring(2) : tag;
		}

		Validators ValidatorsOf(string path, byte[] bytes, DateTime writeTime)
		{
			lock (validatorLock)
			{
				Validators last;
				served.TryGetValue(path, out last);
				if (last != null && last.Length == bytes.Length && last.WriteTime == writeTime)
				{
					return last;
				}
				string etag = "\"" + Convert.ToHexString(SHA1.HashData(bytes)).ToLowerInvariant() + "\"";
				DateTime lastModified = new DateTime(writeTime.Ticks - writeTime.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
				if (last != null && last.ETag != etag && lastModified <= last.LastModified)
				{
					lastModified = last.LastModified.AddSeconds(1);
				}
				else if (last != null && last.ETag == etag)
				{
					lastModified = last.LastModified;
				}
				var current = new Validators { Length = bytes.Length, WriteTime = writeTime, ETag = etag, LastModified = lastModified };
				served[path] = current;
				return current;
			}
		}

		static string ContentType(string path)
		{
			switch (Path.GetExtension(path).ToLowerInvariant())
			{
				case ".json": return "application/json; charset=utf-8";
				case ".xml": return "text/xml; charset=utf-8";
				case ".txt": return "text/plain; charset=utf-8";
				case ".html":
				case ".htm": return "text/html; charset=utf-8";
				case ".png": return "image/png";
				case ".jpg":
				case ".jpeg": return "image/jpeg";
				default: return "application/octet-stream";
			}
		}

		static Response NotFound(string what)
		{
			return Response.Text(404, "Not found: " + what + "\n");
		}

		/// <summary>POST .../target with type=..&amp;id=..&amp;platform=..: the GET route .../target/type/id/platform.</summary>
		Response PostTarget(Request request, List<string> segments, string rawPath)
		{
			Dictionary<string, string> form = ParseForm(Encoding.UTF8.GetString(request.Body));
			var path = new List<string>(segments);
			foreach (string key in new[] { "type", "id", "platform" })
			{
				string value;
				if (form.TryGetValue(key, out value) && value.Length > 0)
				{
					if (value == "." || value == ".." || value.IndexOfAny(new[] { '/', '\\', '\0' }) >= 0)
					{
						return NotFound(rawPath);
					}
					path.Add(value);
				}
			}
			string file = path.Count > segments.Count + 1 ? Resolve(path) : null;
			return file == null ? NotFound(rawPath + " " + string.Join("/", path.Skip(segments.Count))) : ServeFile(request, file);
		}

		static Dictionary<string, string> ParseForm(string body)
		{
			var form = new Dictionary<string, string>(StringComparer.Ordinal);
			foreach (string pair in body.Split('&'))
			{
				if (pair.Length == 0)
				{
					continue;
				}
				int equals = pair.IndexOf('=');
				string key = equals >= 0 ? pair.Substring(0, equals) : pair;
				string value = equals >= 0 ? pair.Substring(equals + 1) : "";
				form[Decode(key)] = Decode(value);
			}
			return form;
		}

		static string Decode(string text)
		{
			try
			{
				return Uri.UnescapeDataString(text.Replace('+', ' '));
			}
			catch (UriFormatException)
			{
				return text;
			}
		}

		// Screenshot upload ---------------------------------------------------------------------

		Response Upload(Request request, List<string> baseSegments)
		{
			string contentType = request.Header("Content-Type") ?? "";
			Match boundaryMatch = Regex.Match(contentType, "boundary=(\"([^\"]+)\"|[^;\\s]+)", RegexOptions.IgnoreCase);
			if (!contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) || !boundaryMatch.Success)
			{
				return Response.Text(400, "Expected multipart/form-data with a boundary\n");
			}
			string boundary = boundaryMatch.Groups[2].Success ? boundaryMatch.Groups[2].Value : boundaryMatch.Groups[1].Value;
			List<Part> parts = ParseMultipart(request.Body, boundary);
			Part file = parts.FirstOrDefault(p => p.Name == "screenshot[file]" && p.FileName != null);
			if (file == null)
			{
				return Response.Text(400, "Missing file field screenshot[file]\n");
			}

			var screenshotSegments = new List<string>(baseSegments) { "screenshots" };
			string folder = PathOf(screenshotSegments);
			if (folder == null)
			{
				return NotFound("screenshots");
			}
			string id;
			lock (uploadLock)
			{
				Directory.CreateDirectory(folder);
				int next = Directory.GetFiles(folder, "*.png")
					.Select(f => { int n; return int.TryParse(Path.GetFileNameWithoutExtension(f), out n) ? n : 0; })
					.DefaultIfEmpty(0).Max() + 1;
				id = next.ToString(CultureInfo.InvariantCulture);
				File.WriteAllBytes(Path.Combine(folder, id + ".png"), file.Data);
			}

			string host = request.Header("Host") ?? ("127.0.0.1:" + Port);
			Uri absolute;
			if (!request.Target.StartsWith("/", StringComparison.Ordinal) && Uri.TryCreate(request.Target, UriKind.Absolute, out absolute))
			{
				host = absolute.Authority;
			}
			string baseUrl = "http://" + host + string.Concat(screenshotSegments.Select(s => "/" + Uri.EscapeDataString(s)));
			var answer = new Dictionary<string, string>
			{
				{ "id", id },
				{ "shareUrl", baseUrl + "/" + id },
				{ "imageUrl", baseUrl + "/" + id + ".png" },
			};
			var record = new Dictionary<string, string>(answer);
			foreach (string field in new[] { "app_id", "content_id", "experience_id" })
			{
				Part part = parts.FirstOrDefault(p => p.Name == "screenshot[" + field + "]" && p.FileName == null);
				record[field] = part == null ? null : Encoding.UTF8.GetString(part.Data);
			}
			record["fileName"] = file.FileName;
			record["contentType"] = file.ContentType;
			record["size"] = file.Data.Length.ToString(CultureInfo.InvariantCulture);
			File.WriteAllText(Path.Combine(folder, id + ".json"), JsonSerializer.Serialize(record, new JsonSerializerOptions { WriteIndented = true }));

			return Response.Text(200, JsonSerializer.Serialize(answer), "application/json; charset=utf-8");
		}

		sealed class Part
		{
			public string Name;
			public string FileName;
			public string ContentType;
			public byte[] Data;
		}

		static List<Part> ParseMultipart(byte[] body, string boundary)
		{
			var parts = new List<Part>();
			byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
			byte[] nextDelimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary);
			byte[] crlf = { (byte)'\r', (byte)'\n' };
			byte[] blankLine = { (byte)'\r', (byte)'\n', (byte)'\r', (byte)'\n' };

			int position = IndexOf(body, delimiter, 0);
			while (position >= 0)
			{
				int after = position + delimiter.Length;
				if (after + 1 < body.Length && body[after] == '-' && body[after + 1] == '-')
				{
					break;
				}
				int lineEnd = IndexOf(body, crlf, after);
				if (lineEnd < 0)
				{
					break;
				}
				int headerStart = lineEnd + 2;
				int dataStart;
				string headers;
				if (headerStart + 1 < body.Length && body[headerStart] == '\r' && body[headerStart + 1] == '\n')
				{
					headers = "";
					dataStart = headerStart + 2;
				}
				else
				{
					int headerEnd = IndexOf(body, blankLine, headerStart);
					if (headerEnd < 0)
					{
						break;
					}
					headers = Encoding.UTF8.GetString(body, headerStart, headerEnd - headerStart);
					dataStart = headerEnd + 4;
				}
				int dataEnd = IndexOf(body, nextDelimiter, dataStart);
				if (dataEnd < 0)
				{
					break;
				}
				var part = new Part { Data = new byte[dataEnd - dataStart] };
				Buffer.BlockCopy(body, dataStart, part.Data, 0, part.Data.Length);
				foreach (string line in headers.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
				{
					int colon = line.IndexOf(':');
					if (colon < 0)
					{
						continue;
					}
					string name = line.Substring(0, colon).Trim();
					string value = line.Substring(colon + 1).Trim();
					if (name.Equals("Content-Disposition", StringComparison.OrdinalIgnoreCase))
					{
						Match fieldName = Regex.Match(value, "(?:^|;)\\s*name=\"([^\"]*)\"");
						Match fileName = Regex.Match(value, "(?:^|;)\\s*filename=\"([^\"]*)\"");
						part.Name = fieldName.Success ? fieldName.Groups[1].Value : null;
						part.FileName = fileName.Success ? fileName.Groups[1].Value : null;
					}
					else if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
					{
						part.ContentType = value;
					}
				}
				parts.Add(part);
				position = dataEnd + 2;
			}
			return parts;
		}

		static int IndexOf(byte[] data, byte[] pattern, int from)
		{
			if (from > data.Length)
			{
				return -1;
			}
			int index = data.AsSpan(from).IndexOf(new ReadOnlySpan<byte>(pattern));
			return index < 0 ? -1 : index + from;
		}

		// Outside hosts (proxy use) ---------------------------------------------------------------

		Response Outside(Request request, Uri uri)
		{
			string host = uri.Host.ToLowerInvariant();
			bool known = host == "checkip.dyndns.org" || host == "gws2.maps.yahoo.com" || host == "weather.yahooapis.com";
			if (!known)
			{
				return Response.Text(502, "Bad gateway: " + uri.Host + " is an outside host this stand-in does not serve.\n");
			}
			if (request.Method != "GET" && request.Method != "HEAD")
			{
				return Response.Text(405, request.Method + " is not served for " + uri.Host + "\n").With("Allow", "GET, HEAD");
			}

			if (host == "checkip.dyndns.org")
			{
				string page = "<html><head><title>Current IP Check</title></head><body>Current IP Address: "
					+ request.RemoteAddress + "</body></html>\r\n";
				return Response.Text(200, page, "text/html");
			}

			string path = uri.AbsolutePath.TrimEnd('/');
			string file = null;
			// The q coordinates in the query are never read, so every location lookup gets the
			// same findlocation.xml, while the public service answered for the place that was
			// asked.
			if (host == "gws2.maps.yahoo.com" && path == "/findlocation")
			{
				file = PathOf(new[] { "weather", "findlocation.xml" });
			}
			else if (host == "weather.yahooapis.com" && path == "/forecastrss")
			{
				string woeid;
				ParseForm(uri.Query.TrimStart('?')).TryGetValue("w", out woeid);
				List<string> woeidSegment = string.IsNullOrEmpty(woeid) ? null : Segments(Uri.EscapeDataString(woeid));
				string specific = woeidSegment != null && woeidSegment.Count == 1 ? PathOf(new[] { "weather", "forecastrss", woeid + ".xml" }) : null;
				file = specific != null && File.Exists(specific) ? specific : PathOf(new[] { "weather", "forecastrss.xml" });
			}
			return file != null && File.Exists(file) ? ServeFile(request, file) : NotFound(uri.ToString());
		}
	}
}
