/*
 * Runs the whole game start as the Player does. Each test serves files from a local GameServer,
 * passes command-line options through Player.Parse and Player.LoadScene, then steps engine frames
 * with RunUntil until a condition on the captured console output, the GUI or the server's request
 * log holds. Every Start swaps the console for a synchronized StringWriter, and Dispose restores
 * it and stops every server. The tests cover the first download and the cached second run, the
 * platform choice and its button columns, the forced update message, the error panel with its
 * report and retry, a GameBase that will not unpack, and editor mode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game loader end to end, against the GameServer stand-in on loopback ports.
public class LoaderTests : IDisposable
{
	public static readonly string Repo = FindRepo();
	internal static readonly string Www = Path.Combine(Repo, "stubs", "GameServer", "www");
	static readonly string GameBaseDll = Path.Combine(Repo, "stubs", "GameBase", "bin", "Debug", "net10.0", "GameBase.dll");

	/// <summary>
	/// Every server started through Serve, stopped in Dispose.
	/// </summary>
	readonly List<GameServer> _servers = new List<GameServer>();
	/// <summary>
	/// The console writer in place at construction, put back in Dispose.
	/// </summary>
	readonly TextWriter _console = Console.Out;
	/// <summary>
	/// Replaced on every Start, so Output only holds the latest run's log.
	/// </summary>
	StringWriter _out;
	TextWriter _sync_out;

	/// <summary>
	/// Walks up from the test binaries' folder to the one holding Game.csproj; Www and the
	/// GameBase.dll path are built from it.
	/// </summary>
	static string FindRepo()
	{
		var dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(dir.FullName, "Game.csproj"))) dir = dir.Parent;
		return dir.FullName;
	}

	/// <summary>
	/// xUnit makes a new instance per test and disposes it afterwards, so each test's servers stop
	/// and the console is restored even when an assertion fails.
	/// </summary>
	public void Dispose()
	{
		_servers.ForEach(s => s.Stop());
		Console.SetOut(_console);
	}

	/// <summary>
	/// Binding to port 0 lets the system choose an unused loopback port; it is released at once and
	/// returned, either for a server or for an address nobody listens on.
	/// </summary>
	public static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	GameServer Serve(string root, string gamebase, int port = 0)
	{
		// Port 0 asks for a fresh port; a given port lets a test bring a server up where an
		// earlier start found none.
		var server = new GameServer(port == 0 ? FreePort() : port, root, gamebase);
		_servers.Add(server);
		return server;
	}

	static string Url(GameServer server, string path)
	{
		return server.Prefix + path;
	}

	Player.Options Start(string platform_url, string data = null, bool editor = false, string report_url = null)
	{
		// Options are built as command-line arguments so they go through the same parsing as a
		// real start.
		var args = new List<string> { "--platform-url", platform_url };
		if (data != null) args.AddRange(new[] { "--data", data });
		if (report_url != null) args.AddRange(new[] { "--report-url", report_url });
		if (editor) args.Add("--editor");
		_out = new StringWriter();
		_sync_out = TextWriter.Synchronized(_out);
		Console.SetOut(_sync_out);
		var o = Player.Parse(args.ToArray());
		Player.LoadScene(o);
		EngineHost.RunFrame(0); // Main.Start: InitEngine, then the loader starts
		return o;
	}

	// Read under the lock the synchronized writer takes, as the loader's threads log too.
	string Output { get { lock (_sync_out) return _out.ToString(); } }

	/// <summary>
	/// GameBase logs this line once the loader has handed over to it.
	/// </summary>
	bool Started { get { return Output.Contains("GameBase: BaseMain.Start"); } }

	/// <summary>
	/// Returns true at the first frame after which done holds, or false once the limit, 20 s by
	/// default, has passed.
	/// </summary>
	static bool RunUntil(Func<bool> done, double seconds = 20)
	{
		var clock = Stopwatch.StartNew();
		double last = 0;
		while (clock.Elapsed.TotalSeconds < seconds) {
			// Frames take the time that passed, as the Player's do, so the loader's time_out counts real seconds.
			double now = clock.Elapsed.TotalSeconds;
			EngineHost.RunFrame((float)(now - last));
			last = now;
			if (done()) return true;
			Thread.Sleep(5);
		}
		return false;
	}

	[Fact]
	public void OnePlatformDownloadsGameBaseAndASecondRunTakesItFromTheCache()
	{
		var server = Serve(Www, GameBaseDll);
		var o = Start(Url(server, "platform.json"));
		Assert.True(RunUntil(() => Started));
		// The first request is the platform file, tagged with OS, ly_name, local version and
		// language; then config.txt under the platform's res_url, then the VERSION file next to
		// the gzipped plug-in.
		Assert.Equal("GET /platform.json?os_name=android&ly_name=" + BuilderConfig.ly_name + "&version=" + BuilderConfig.local_version
			+ "&lang=cn", server.Requests[0]);
		Assert.StartsWith("GET /res/config.txt?", server.Requests[1]);
		Assert.Equal("GET /res/share_assetbundles/android/share_data/plugins/GameBase.dll.gz.7.VERSION", server.Requests[2]);
		Assert.Equal("Local", MM.game_loader.model.platform.name);
		Assert.Equal(Url(server, "res/"), MM.game_loader.model.platform.res_url);
		// The cache keeps the plug-in masked, as downloaded, and the version beside it.
		Assert.Equal(GameServer.Pack(File.ReadAllBytes(GameBaseDll)), File.ReadAllBytes(Path.Combine(o.DataPath, "GameBase.dll.gz")));
		// The version file in the data folder records dll_ver=7, the version the server announced.
		Assert.Contains("dll_ver=7", File.ReadAllText(Path.Combine(o.DataPath, "version.txt")));

		server.Requests.Clear();
		// The second run reuses the first run's data folder.
		Start(Url(server, "platform_inline.json"), o.DataPath); // config from config_str
		Assert.True(RunUntil(() => Started));
		// Only the platform file is requested: the config is inline and the plug-in of the
		// recorded version is already cached.
		Assert.StartsWith("GET /platform_inline.json?", Assert.Single(server.Requests));
	}

	[Fact]
	public void SeveralPlatformsShowTheSelectionScreenAndTheClickedOneLoads()
	{
		var server = Serve(Www, GameBaseDll);
		// platforms.json lists two platforms, so the loader shows a choice instead of loading.
		var o = Start(Url(server, "platforms.json"));
		Assert.True(RunUntil(() => EngineHost.LastGui.Any(i => i.Kind == "Button")));
		Assert.Equal(new[] { "Local", "Local 2" }, EngineHost.LastGui.Where(i => i.Kind == "Button").Select(i => i.Text));
		// The toggles show the quality and language options with their starting states.
		Assert.Equal(new[] { "高画质:True", "低画质:False", "简体:True" },
			EngineHost.LastGui.Where(i => i.Kind == "Toggle").Select(i => i.Text + ":" + i.Value));

		// Clicking the second platform loads it, and the language choice is then stored in
		// prefs.ini, which is polled like the start itself.
		Assert.True(Player.Click("Local 2"));
		Assert.True(RunUntil(() => Started));
		Assert.Equal("Local 2", MM.game_loader.model.platform.name);
		var prefs = Path.Combine(o.DataPath, "prefs.ini");
		Assert.True(RunUntil(() => File.Exists(prefs) && File.ReadAllText(prefs).Contains("lang_id=cn")));
	}

	[Fact]
	public void PastNinePlatformsTheButtonsGoOnInASecondColumnFromTheTop()
	{
		// Eleven platforms in a fresh web root with no plug-in to serve, enough to reach the
		// selection screen.
		var root = Directory.CreateTempSubdirectory("www-").FullName;
		File.WriteAllText(Path.Combine(root, "many.json"), "[" + string.Join(",", Enumerable.Range(1, 11).Select(i =>
			"{\"name\":\"P" + i + "\",\"oldest_version\":\"1.0.0\",\"default_version\":\"1.0.0\"}")) + "]");
		Start(Url(Serve(root, null), "many.json"));
		Assert.True(RunUntil(() => EngineHost.LastGui.Any(i => i.Kind == "Button")));
		var rects = EngineHost.LastGui.Where(i => i.Kind == "Button").Select(i => i.Rect).ToList();
		Assert.Equal(11, rects.Count);
		// Buttons 0 to 8 fill the first column; the tenth (index 9) starts a second one 20 units
		// right of the first button's right edge, level with its top, and the eleventh sits under
		// it, level with the second button.
		Assert.Equal((rects[0].xMax + 20, rects[0].y), (rects[9].x, rects[9].y));
		Assert.Equal((rects[9].x, rects[1].y), (rects[10].x, rects[10].y));
	}

	[Fact]
	public void AnOlderAppStopsWithTheVersionMessageAndTheDownloadDialog()
	{
		var server = Serve(Www, GameBaseDll);
		Start(Url(server, "platform_update.json"));
		// The localized text filled in with 1.0.0 and 2.0.0; the GUI shows it followed by a new
		// line.
		var message = string.Format(LocalLang.GetLang("err_version_imcompare"), new VersionNum("1.0.0"), new VersionNum("2.0.0"));
		Assert.True(RunUntil(() => EngineHost.LastGui.Any(i => i.Text.StartsWith(message + "\n"))));
		Assert.Contains("ShowDialog", Output);
		// The dialog's download link is the platform's res/app/ folder plus the app file name
		// built for 2.0.0.
		Assert.Equal(Url(server, "res/app/" + BuilderConfig.GetAppBinName("2.0.0")), DefaultSdk.DownloadAppUrl);
		// The start stops here, so the plug-in is never requested.
		Assert.DoesNotContain(server.Requests, r => r.Contains("GameBase"));
	}

	[Fact]
	public void WithTheServerDownTheErrorPanelShowsAReportIsSentAndBtn1Retries()
	{
		var reports = Serve(Www, null);
		// No server on this port yet, so the platform request fails.
		int port = FreePort();
		Start("http://127.0.0.1:" + port + "/platform.json", report_url: Url(reports, "report"));
		// Only the text before the first placeholder is compared, since the rest is filled in at
		// run time.
		var failed = LocalLang.GetLang("stat_check_net_failed").Split('{')[0];
		Assert.True(RunUntil(() => GameObject.Find("UI Root/ErrorMsgPanel canvas/ui_common_tips/desc")?.GetComponent<Text>().text.StartsWith(failed) == true));
		// The failure is reported to report_url with phase=ErrorInfo; the reports server logs it
		// and records a POST.
		Assert.True(RunUntil(() => Output.Contains("server: report")));
		Assert.Contains("phase=ErrorInfo", Output);
		Assert.Contains("POST /report", reports.Requests);

		// A server now answers on the port that failed, so the retry button can finish the start.
		Serve(Www, GameBaseDll, port);
		Assert.True(Player.Click("btns_list/btn1"));
		Assert.True(RunUntil(() => Started));
	}

	[Fact]
	public void AGameBaseThatWontUnpackEndsWithDecompressFailed()
	{
		// A web root with the real platform and config files but eight bytes in place of the
		// gzipped plug-in.
		var root = Directory.CreateTempSubdirectory("www-").FullName;
		var plugins = Path.Combine(root, "res", "share_assetbundles", "android", "share_data", "plugins");
		Directory.CreateDirectory(plugins);
		File.Copy(Path.Combine(Www, "platform.json"), Path.Combine(root, "platform.json"));
		File.Copy(Path.Combine(Www, "res", "config.txt"), Path.Combine(root, "res", "config.txt"));
		File.WriteAllBytes(Path.Combine(plugins, "GameBase.dll.gz"), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
		var server = Serve(root, null);
		Start(Url(server, "platform.json"));
		// The loader ends with this message instead of starting GameBase.
		Assert.True(RunUntil(() => App.DefaultLoadingMessage == "Decompress GameBase Failed!"));
	}

	[Fact]
	public void EditorModeSkipsTheVersionCheckAndLoadsGameBaseFromTheWorkingFolder()
	{
		var server = Serve(Www, null);
		var work = Directory.CreateTempSubdirectory("work-").FullName;
		File.Copy(GameBaseDll, Path.Combine(work, "GameBase.dll"));
		File.WriteAllText(Path.Combine(work, "config.txt"), "net_log_enable=True\n"); // a field of the scene's Config
		// Editor mode reads GameBase.dll and config.txt from the working folder, so the test moves
		// into the temp folder and moves back in finally, as the working folder is shared by the
		// whole test process.
		var cwd = Directory.GetCurrentDirectory();
		try {
			Directory.SetCurrentDirectory(work);
			Start(Url(server, "platform_update.json"), editor: true);
			Assert.True(RunUntil(() => Started));
		} finally {
			Directory.SetCurrentDirectory(cwd);
		}
		// The request names the OS as editor, and platform_update.json, which stops a normal
		// start, does not stop this one.
		Assert.StartsWith("GET /platform_update.json?os_name=editor&", server.Requests[0]);
		// The flag from the working folder's config.txt reached App.config.
		Assert.True(App.config.net_log_enable);
		// The plug-in came from the folder, never from the server.
		Assert.DoesNotContain(server.Requests, r => r.Contains("GameBase"));
	}
}
