// Stand-in for the game's resource/platform server: serves a folder over HTTP on 127.0.0.1 (the platform list,
// config.txt, the masked and gzipped GameBase plug-in) and takes the client's error reports.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Web;

public class GameServer
{
	readonly HttpListener _listener = new HttpListener();
	readonly string _root;
	readonly byte[] _gamebase;

	/// <summary>The server's address: http://127.0.0.1:port/</summary>
	public readonly string Prefix;

	/// <summary>Request lines seen ("GET /path", "POST /path"), in order.</summary>
	public readonly List<string> Requests = new List<string>();

	/// <summary>Serves root on 127.0.0.1:port; gamebase_dll, when given, is served packed at every
	/// `…/share_data/plugins/GameBase.dll.gz` that the folder does not hold itself.</summary>
	public GameServer(int port, string root, string gamebase_dll)
	{
		_root = Path.GetFullPath(root);
		_gamebase = gamebase_dll == null ? null : Pack(File.ReadAllBytes(gamebase_dll));
		Prefix = "http://127.0.0.1:" + port + "/";
		_listener.Prefixes.Add(Prefix);
		_listener.Start();
		_listener.BeginGetContext(OnRequest, null);
	}

	public void Stop()
	{
		_listener.Close();
	}

	/// <summary>gzip, then the byte mask the client undoes with ZipUtils.DecompressFast: byte i XOR (length + 123 + i).</summary>
	public static byte[] Pack(byte[] data)
	{
		var ms = new MemoryStream();
		using (var gz = new GZipStream(ms, CompressionLevel.Optimal, true))
			gz.Write(data, 0, data.Length);
		var bytes = ms.ToArray();
		for (int i = 0; i < bytes.Length; i++)
			bytes[i] ^= (byte)(bytes.Length + 123 + i);
		return bytes;
	}

	void OnRequest(IAsyncResult ar)
	{
		HttpListenerContext ctx;
		try {
			ctx = _listener.EndGetContext(ar);
			_listener.BeginGetContext(OnRequest, null);
		} catch (Exception) {
			return; // stopped
		}
		var req = ctx.Request;
		var line = req.HttpMethod + " " + req.Url.PathAndQuery;
		lock (Requests) Requests.Add(line);
		Console.WriteLine("server: " + line);
		byte[] body = null;
		if (req.HttpMethod == "POST") {
			var form = HttpUtility.ParseQueryString(new StreamReader(req.InputStream).ReadToEnd());
			var fields = new StringBuilder("server: report");
			foreach (string key in form.Keys) fields.Append(' ').Append(key).Append('=').Append(form[key]);
			Console.WriteLine(fields);
			body = Encoding.UTF8.GetBytes("ok");
		} else {
			body = Find(Uri.UnescapeDataString(req.Url.AbsolutePath).TrimStart('/'), req.Headers["Host"]);
		}
		ctx.Response.StatusCode = body == null ? 404 : 200;
		if (body != null) ctx.Response.OutputStream.Write(body, 0, body.Length);
		ctx.Response.Close();
	}

	// A file of the folder; `<file>.<version>.VERSION` names the one file (the version may hold dots).
	byte[] Find(string path, string host)
	{
		bool versioned = path.EndsWith(".VERSION");
		if (versioned) path = path.Substring(0, path.Length - ".VERSION".Length);
		for (;;) {
			var body = Read(path, host);
			if (body != null || !versioned || path.LastIndexOf('.') <= path.LastIndexOf('/')) return body;
			path = path.Substring(0, path.LastIndexOf('.'));
		}
	}

	// `{{host}}` in the platform lists becomes the address the client asked for.
	byte[] Read(string path, string host)
	{
		var full = Path.GetFullPath(Path.Combine(_root, path));
		if (full.StartsWith(_root) && File.Exists(full)) {
			if (path.EndsWith(".json"))
				return Encoding.UTF8.GetBytes(File.ReadAllText(full).Replace("{{host}}", host));
			return File.ReadAllBytes(full);
		}
		return path.EndsWith("share_data/plugins/GameBase.dll.gz") ? _gamebase : null;
	}

	/// <summary>`GameServer [--port 8081] [--root DIR] [--gamebase GameBase.dll]`: runs until it is stopped.</summary>
	public static void Main(string[] args)
	{
		int port = 8081;
		string root = "www", gamebase = null;
		for (int i = 0; i < args.Length; i++) {
			switch (args[i]) {
				case "--port": port = int.Parse(args[++i]); break;
				case "--root": root = args[++i]; break;
				case "--gamebase": gamebase = args[++i]; break;
				default: throw new ArgumentException("unknown argument: " + args[i]);
			}
		}
		new GameServer(port, root, gamebase);
		Console.WriteLine("server: serving " + root + " on 127.0.0.1:" + port);
		System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
	}
}
