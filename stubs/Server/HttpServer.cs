// Stand-in for the app's content server and the outside hosts it names: a small HTTP/1.1 server on 127.0.0.1.
// Plain sockets rather than HttpListener, because HttpListener refuses the absolute-URI request lines of proxy use.
// Persistent connections, Content-Length or chunked request bodies, Expect: 100-continue; answers carry Content-Length.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Server
{
	public sealed class Request
	{
		public string Method;
		public string Target;
		public string Version;
		public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public byte[] Body = new byte[0];
		public IPAddress RemoteAddress;

		public string Header(string name)
		{
			string value;
			return Headers.TryGetValue(name, out value) ? value : null;
		}
	}

	public sealed class Response
	{
		public int Status;
		public List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
		public byte[] Body = new byte[0];
		// Content-Length of a body that is not sent (HEAD); -1 means Body.Length.
		public long Length = -1;

		public Response(int status) { Status = status; }

		public Response With(string name, string value)
		{
			Headers.Add(new KeyValuePair<string, string>(name, value));
			return this;
		}

		public static Response Text(int status, string text, string contentType = "text/plain; charset=utf-8")
		{
			return new Response(status) { Body = Encoding.UTF8.GetBytes(text) }.With("Content-Type", contentType);
		}
	}

	public sealed class HttpServer
	{
		const int MaxHeaderBytes = 64 * 1024;
		const int MaxBodyBytes = 256 * 1024 * 1024;
		const int IdleTimeoutMs = 60 * 1000;

		readonly TcpListener listener;
		readonly Routes routes;

		public HttpServer(int port, Routes routes)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			this.routes = routes;
		}

		public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

		public void Start()
		{
			listener.Start();
			routes.Port = Port;
		}

		public void Run()
		{
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				var thread = new Thread(() => Serve(client)) { IsBackground = true, Name = "connection" };
				thread.Start();
			}
		}

		void Serve(TcpClient client)
		{
			using (client)
			{
				client.ReceiveTimeout = IdleTimeoutMs;
				client.NoDelay = true;
				var remote = ((IPEndPoint)client.Client.RemoteEndPoint).Address;
				if (remote.IsIPv4MappedToIPv6)
				{
					remote = remote.MapToIPv4();
				}
				var reader = new Reader(client.GetStream());
				try
				{
					bool keepAlive = true;
					while (keepAlive)
					{
						Request request = ReadRequest(reader, client.GetStream(), remote, out string requestLine);
						if (request == null)
						{
							return;
						}
						Response response;
						try
						{
							response = routes.Handle(request);
						}
						catch (Exception e)
						{
							response = Response.Text(500, "Server error: " + e.Message + "\n");
						}
						keepAlive = WantsKeepAlive(request);
						Write(client.GetStream(), request, response, keepAlive);
						long length = response.Length >= 0 ? response.Length : response.Body.Length;
						Console.WriteLine(remote + " \"" + requestLine + "\" " + response.Status + " " + length);
					}
				}
				catch (BadRequestException e)
				{
					try
					{
						var response = Response.Text(e.Status, e.Message + "\n");
						Write(client.GetStream(), null, response, false);
						Console.WriteLine(remote + " (bad request) " + e.Status + " " + e.Message);
					}
					catch (IOException) { }
				}
				catch (IOException) { }
				catch (SocketException) { }
				catch (ObjectDisposedException) { }
			}
		}

		static bool WantsKeepAlive(Request request)
		{
			string connection = request.Header("Connection") ?? request.Header("Proxy-Connection") ?? "";
			if (request.Version == "HTTP/1.0")
			{
				return connection.IndexOf("keep-alive", StringComparison.OrdinalIgnoreCase) >= 0;
			}
			return connection.IndexOf("close", StringComparison.OrdinalIgnoreCase) < 0;
		}

		static Request ReadRequest(Reader reader, Stream stream, IPAddress remote, out string requestLine)
		{
			requestLine = reader.ReadLine(MaxHeaderBytes);
			// Blank lines between requests are allowed.
			while (requestLine != null && requestLine.Length == 0)
			{
				requestLine = reader.ReadLine(MaxHeaderBytes);
			}
			if (requestLine == null)
			{
				return null;
			}
			string[] parts = requestLine.Split(' ');
			if (parts.Length != 3 || !parts[2].StartsWith("HTTP/1.", StringComparison.Ordinal))
			{
				throw new BadRequestException(400, "Bad request line: " + requestLine);
			}
			var request = new Request { Method = parts[0].ToUpperInvariant(), Target = parts[1], Version = parts[2], RemoteAddress = remote };

			int headerBytes = requestLine.Length;
			while (true)
			{
				string line = reader.ReadLine(MaxHeaderBytes);
				if (line == null)
				{
					return null;
				}
				if (line.Length == 0)
				{
					break;
				}
				headerBytes += line.Length;
				if (headerBytes > MaxHeaderBytes)
				{
					throw new BadRequestException(431, "Headers too large");
				}
				int colon = line.IndexOf(':');
				if (colon <= 0)
				{
					throw new BadRequestException(400, "Bad header line: " + line);
				}
				string name = line.Substring(0, colon).Trim();
				string value = line.Substring(colon + 1).Trim();
				string previous;
				request.Headers[name] = request.Headers.TryGetValue(name, out previous) ? previous + ", " + value : value;
			}

			string transferEncoding = request.Header("Transfer-Encoding");
			string contentLength = request.Header("Content-Length");
			bool chunked = transferEncoding != null && transferEncoding.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0;
			long length = 0;
			if (!chunked && contentLength != null && (!long.TryParse(contentLength, NumberStyles.None, CultureInfo.InvariantCulture, out length) || length > MaxBodyBytes))
			{
				throw new BadRequestException(length > MaxBodyBytes ? 413 : 400, "Bad Content-Length: " + contentLength);
			}
			if ((chunked || length > 0) && "100-continue".Equals(request.Header("Expect"), StringComparison.OrdinalIgnoreCase))
			{
				byte[] go = Encoding.ASCII.GetBytes(request.Version + " 100 Continue\r\n\r\n");
				stream.Write(go, 0, go.Length);
				stream.Flush();
			}
			if (chunked)
			{
				request.Body = ReadChunked(reader);
			}
			else if (length > 0)
			{
				request.Body = reader.ReadExactly((int)length);
			}
			return request;
		}

		static byte[] ReadChunked(Reader reader)
		{
			var body = new MemoryStream();
			while (true)
			{
				string sizeLine = reader.ReadLine(1024);
				if (sizeLine == null)
				{
					throw new IOException("Connection closed inside a chunked body");
				}
				int semicolon = sizeLine.IndexOf(';');
				string hex = (semicolon >= 0 ? sizeLine.Substring(0, semicolon) : sizeLine).Trim();
				int size;
				if (!int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out size) || size < 0 || body.Length + size > MaxBodyBytes)
				{
					throw new BadRequestException(400, "Bad chunk size: " + sizeLine);
				}
				if (size == 0)
				{
					// Trailers up to the blank line.
					string trailer;
					while ((trailer = reader.ReadLine(MaxHeaderBytes)) != null && trailer.Length > 0) { }
					return body.ToArray();
				}
				byte[] chunk = reader.ReadExactly(size);
				body.Write(chunk, 0, chunk.Length);
				reader.ReadLine(16);
			}
		}

		static void Write(Stream stream, Request request, Response response, bool keepAlive)
		{
			bool head = request != null && request.Method == "HEAD";
			bool noBody = head || response.Status == 304 || response.Status < 200;
			long length = response.Length >= 0 ? response.Length : response.Body.Length;

			var text = new StringBuilder();
			text.Append(request != null && request.Version == "HTTP/1.0" ? "HTTP/1.0 " : "HTTP/1.1 ")
				.Append(response.Status).Append(' ').Append(Reason(response.Status)).Append("\r\n");
			text.Append("Date: ").Append(DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture)).Append("\r\n");
			text.Append("Server: stand-in\r\n");
			foreach (var header in response.Headers)
			{
				text.Append(header.Key).Append(": ").Append(header.Value).Append("\r\n");
			}
			if (response.Status != 304)
			{
				text.Append("Content-Length: ").Append(length).Append("\r\n");
			}
			text.Append(keepAlive ? "Connection: keep-alive\r\n" : "Connection: close\r\n");
			text.Append("\r\n");

			byte[] headerBytes = Encoding.ASCII.GetBytes(text.ToString());
			stream.Write(headerBytes, 0, headerBytes.Length);
			if (!noBody)
			{
				stream.Write(response.Body, 0, response.Body.Length);
			}
			stream.Flush();
		}

		static string Reason(int status)
		{
			switch (status)
			{
				case 100: return "Continue";
				case 200: return "OK";
				case 304: return "Not Modified";
				case 400: return "Bad Request";
				case 404: return "Not Found";
				case 405: return "Method Not Allowed";
				case 413: return "Payload Too Large";
				case 431: return "Request Header Fields Too Large";
				case 500: return "Internal Server Error";
				case 502: return "Bad Gateway";
				default: return "Status";
			}
		}

		sealed class BadRequestException : Exception
		{
			public readonly int Status;
			public BadRequestException(int status, string message) : base(message) { Status = status; }
		}

		/// <summary>Buffered reads of lines and exact byte counts from the connection.</summary>
		sealed class Reader
		{
			readonly Stream stream;
			byte[] buffer = new byte[16 * 1024];
			int start, end;

			public Reader(Stream stream) { this.stream = stream; }

			bool Fill()
			{
				if (start == end)
				{
					start = end = 0;
				}
				else if (end == buffer.Length)
				{
					if (start > 0)
					{
						Buffer.BlockCopy(buffer, start, buffer, 0, end - start);
						end -= start;
						start = 0;
					}
					else
					{
						Array.Resize(ref buffer, buffer.Length * 2);
					}
				}
				int read = stream.Read(buffer, end, buffer.Length - end);
				if (read <= 0)
				{
					return false;
				}
				end += read;
				return true;
			}

			/// <summary>A line without its CR LF (Latin-1), or null when the connection closes first.</summary>
			public string ReadLine(int max)
			{
				while (true)
				{
					int newline = Array.IndexOf(buffer, (byte)'\n', start, end - start);
					if (newline >= 0)
					{
						int stop = newline > start && buffer[newline - 1] == '\r' ? newline - 1 : newline;
						string line = Encoding.Latin1.GetString(buffer, start, stop - start);
						start = newline + 1;
						return line;
					}
					if (end - start > max)
					{
						throw new BadRequestException(431, "Line too long");
					}
					if (!Fill())
					{
						return null;
					}
				}
			}

			public byte[] ReadExactly(int count)
			{
				var result = new byte[count];
				int done = 0;
				while (done < count)
				{
					if (start == end && !Fill())
					{
						throw new IOException("Connection closed inside a body");
					}
					int take = Math.Min(count - done, end - start);
					Buffer.BlockCopy(buffer, start, result, done, take);
					start += take;
					done += take;
				}
				return result;
			}
		}
	}
}
