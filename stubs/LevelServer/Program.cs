// Stand-in for the game's levels server (not rebuilt): serves a folder of levels over HTTP, reached by the game as its http_proxy.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public static class LevelServer {

	static void Main (string[] args) {
		int port = int.Parse (args[0]);
		string folder = args[1];
		Start (port, folder);
		Console.WriteLine ("levels server on port " + port + ", folder " + folder);
		Thread.Sleep (Timeout.Infinite);
	}

	public static HttpListener Start (int port, string folder) {
		Directory.CreateDirectory (Path.Combine (folder, "Levels"));
		Directory.CreateDirectory (Path.Combine (folder, "Upload"));
		var listener = new HttpListener ();
		listener.Prefixes.Add ("http://*:" + port + "/");
		listener.Start ();
		var thread = new Thread (() => Serve (listener, folder));
		thread.IsBackground = true;
		thread.Start ();
		return listener;
	}

	static void Serve (HttpListener listener, string folder) {
		while (true) {
			HttpListenerContext context;
			try {
				context = listener.GetContext ();
			} catch (Exception) {
				return;
			}
			try {
				Handle (context.Request, context.Response, folder);
			} catch (Exception e) {
				Console.Error.WriteLine ("levels server: " + e.Message);
			} finally {
				try {
					context.Response.Close ();
				} catch (Exception) {
				}
			}
		}
	}

	static void Handle (HttpListenerRequest request, HttpListenerResponse response, string folder) {
		string path = request.Url.AbsolutePath;
		string levels = Path.Combine (folder, "Levels");
		string upload = Path.Combine (folder, "Upload");
		if (request.HttpMethod == "GET" && (path == "/TBall/Levels/" || path == "/TBall/Levels")) {
			Reply (response, 200, Listing (Directory.GetFiles (levels, "*.lvl").Select (Path.GetFileName)), "text/html");
		} else if (request.HttpMethod == "GET" && path.StartsWith ("/TBall/Levels/")) {
			string name = Uri.UnescapeDataString (path.Substring ("/TBall/Levels/".Length));
			string file = Path.Combine (levels, name);
			if (name.Contains ('/') || name.Contains ('\\') || name.Contains ("..") || !File.Exists (file))
				Reply (response, 404, Encoding.UTF8.GetBytes ("Not found"), "text/plain");
			else
				Reply (response, 200, File.ReadAllBytes (file), "application/octet-stream");
		} else if (request.HttpMethod == "POST" && path == "/TBall/upload.php") {
			Upload (request, response, levels, upload);
		} else if (request.HttpMethod == "GET" && path == "/TBall/Upload") {
			Reply (response, 200, Listing (Directory.GetFiles (upload).Select (Path.GetFileName)), "text/html");
		} else if (request.HttpMethod == "GET" && path == "/TBall/Blacklist") {
			string list = Path.Combine (folder, "Blacklist.txt");
			var ids = File.Exists (list) ? File.ReadAllLines (list).Select (l => l.Trim ()).Where (l => l != "") : Enumerable.Empty<string> ();
			Reply (response, 200, Listing (ids.Select (id => id + "_id")), "text/html");
		} else {
			Reply (response, 404, Encoding.UTF8.GetBytes ("Not found"), "text/plain");
		}
	}

	static byte[] Listing (System.Collections.Generic.IEnumerable<string> names) {
		var text = new StringBuilder ();
		foreach (string name in names.OrderBy (n => n, StringComparer.Ordinal))
			text.Append ("<a href=\"" + name + "\"> " + name + "</a>\n");
		return Encoding.UTF8.GetBytes (text.ToString ());
	}

	static void Upload (HttpListenerRequest request, HttpListenerResponse response, string levels, string upload) {
		var body = new MemoryStream ();
		request.InputStream.CopyTo (body);
		byte[] data = body.ToArray ();
		string type = request.ContentType ?? "";
		int at = type.IndexOf ("boundary=", StringComparison.OrdinalIgnoreCase);
		string fileName = null;
		byte[] fileBytes = null;
		if (at >= 0) {
			string boundary = type.Substring (at + "boundary=".Length).Split (';')[0].Trim ().Trim ('"');
			byte[] delimiter = Encoding.ASCII.GetBytes ("--" + boundary);
			byte[] separator = Encoding.ASCII.GetBytes ("\r\n--" + boundary);
			int pos = IndexOf (data, delimiter, 0);
			while (pos >= 0 && fileBytes == null) {
				int headersStart = pos + delimiter.Length + 2;
				int headersEnd = IndexOf (data, Encoding.ASCII.GetBytes ("\r\n\r\n"), headersStart);
				if (headersEnd < 0)
					break;
				int partEnd = IndexOf (data, separator, headersEnd + 4);
				if (partEnd < 0)
					break;
				string headers = Encoding.UTF8.GetString (data, headersStart, headersEnd - headersStart);
				if (HeaderValue (headers, "name") == "theFile") {
					fileName = HeaderValue (headers, "filename");
					fileBytes = data.AsSpan (headersEnd + 4, partEnd - headersEnd - 4).ToArray ();
				}
				pos = partEnd + 2;
			}
		}
		if (fileBytes == null || string.IsNullOrEmpty (fileName)) {
			Reply (response, 400, Encoding.UTF8.GetBytes ("No file"), "text/plain");
			return;
		}
		string name = fileName.Substring (fileName.LastIndexOfAny (new[] { '/', '\\' }) + 1);
		if (name == "" || name.Contains ("..")) {
			Reply (response, 400, Encoding.UTF8.GetBytes ("No file"), "text/plain");
			return;
		}
		File.WriteAllBytes (Path.Combine (upload, name), fileBytes);
		int mark = name.IndexOf ('@');
		if (mark > 0)
			File.WriteAllBytes (Path.Combine (levels, name.Substring (0, mark)), fileBytes);
		Reply (response, 200, Encoding.UTF8.GetBytes ("File " + name + " uploaded"), "text/plain");
	}

	static string HeaderValue (string headers, string key) {
		foreach (string line in headers.Split ("\r\n")) {
			if (!line.StartsWith ("Content-Disposition:", StringComparison.OrdinalIgnoreCase))
				continue;
			foreach (string part in line.Split (';')) {
				string p = part.Trim ();
				if (p.StartsWith (key + "=", StringComparison.OrdinalIgnoreCase))
					return p.Substring (key.Length + 1).Trim ('"');
			}
		}
		return null;
	}

	static int IndexOf (byte[] data, byte[] pattern, int start) {
		for (int i = Math.Max (start, 0); i <= data.Length - pattern.Length; i++) {
			int k = 0;
			while (k < pattern.Length && data[i + k] == pattern[k])
				k++;
			if (k == pattern.Length)
				return i;
		}
		return -1;
	}

	static void Reply (HttpListenerResponse response, int status, byte[] body, string type) {
		response.StatusCode = status;
		response.ContentType = type;
		response.ContentLength64 = body.Length;
		response.OutputStream.Write (body, 0, body.Length);
	}
}
