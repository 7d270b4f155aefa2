// Stand-in for the app's content server and the outside hosts it names: entry point, arguments and the route table.
//
// Start:   dotnet run --project stubs/Server -- [port] [contentFolder]
//          port: default 8480 (0 picks a free one); the first line printed is "Listening on http://127.0.0.1:<port>/".
//          contentFolder: default the `content` folder copied next to the binary (else the one beside Server.csproj).
// Listens on 127.0.0.1 only. Every request is logged to stdout as one line: caller, request line, status, body length.
//
// Route table. "P" is the URL path (percent-decoded, query ignored unless named), relative to the content folder.
//   GET/HEAD P                         the file content/P; if none, content/P.json; if none and the last segment of P
//                                      has no '.', content/<parent>.json going up one segment at a time (so an id
//                                      falls back to a file shared by all ids). Nothing found: 404.
//     configuration/<AppID>            content/configuration/<AppID>.json, else content/configuration.json
//     target/vws_target/<id>/<platform>?mobile_app_id=<AppID>
//                                      content/target/vws_target/<id>/<platform>.json, else .../vws_target/<id>.json,
//                                      else content/target/vws_target.json, else content/target.json
//     card/<id>                        content/card/<id>.json, else content/card.json
//     cards/mobile_app/<AppID>         content/cards/mobile_app/<AppID>.json, else content/cards/mobile_app.json
//     screenshots/<id>                 content/screenshots/<id>.json, the record written by the upload (shareUrl)
//     screenshots/<id>.png             content/screenshots/<id>.png, the uploaded picture (imageUrl)
//     anything else (bundles, textures, the identity's LocalizationURL, ...): the plain file
//   POST .../target                    form body type=..&id=..&platform=..: answered as GET .../target/<type>/<id>/<platform>
//   POST .../screenshots.json          multipart: fields screenshot[app_id], screenshot[content_id],
//                                      screenshot[experience_id], file screenshot[file]. Stores .../screenshots/<id>.png
//                                      (ids 1, 2, ...) and .../screenshots/<id>.json, answers
//                                      {"id","shareUrl","imageUrl"} with absolute URLs on the Host the caller used.
//   other methods, or POST elsewhere:  405.
//   A leading path before these (a BaseRequestURL such as http://127.0.0.1:8480/api) is just mirrored in the folder.
// Validators on every file answer (GET, HEAD, 304): ETag = quoted SHA-1 of the bytes; Last-Modified = the file's write
// time (whole seconds), moved one second past the last one served if the content changed within the same second.
// If-None-Match (when sent, it alone decides) or If-Modified-Since answer 304 with no body. HEAD sends GET's headers.
//
// As HTTP proxy (HTTP_PROXY=http://127.0.0.1:<port>: absolute-URI request lines):
//   http://127.0.0.1|localhost:<port>/...                   the routes above
//   http://checkip.dyndns.org/                              HTML "...Current IP Address: <caller's address></body>..."
//   http://gws2.maps.yahoo.com/findlocation?...&q=<lat>%2c<lng>&...   content/weather/findlocation.xml
//   http://weather.yahooapis.com/forecastrss?w=<woeid>      content/weather/forecastrss/<woeid>.xml, else
//                                                           content/weather/forecastrss.xml
//   any other host, and CONNECT (https):                    502 with a short text.
using System;
using System.IO;

namespace Server
{
	public static class Program
	{
		public const int DefaultPort = 8480;

		public static int Main(string[] args)
		{
			int port = DefaultPort;
			if (args.Length > 0 && (!int.TryParse(args[0], out port) || port < 0 || port > 65535))
			{
				Console.Error.WriteLine("Usage: Server [port (default " + DefaultPort + ")] [contentFolder]");
				return 2;
			}

			string content = args.Length > 1 ? Path.GetFullPath(args[1]) : DefaultContentFolder();
			if (!Directory.Exists(content))
			{
				Console.Error.WriteLine("Content folder not found: " + content);
				return 2;
			}

			var server = new HttpServer(port, new Routes(content));
			server.Start();
			Console.WriteLine("Listening on http://127.0.0.1:" + server.Port + "/ content " + content);
			server.Run();
			return 0;
		}

		static string DefaultContentFolder()
		{
			string beside = Path.Combine(AppContext.BaseDirectory, "content");
			if (Directory.Exists(beside))
			{
				return beside;
			}
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				if (File.Exists(Path.Combine(dir.FullName, "Server.csproj")))
				{
					return Path.Combine(dir.FullName, "content");
				}
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "content");
		}
	}
}
