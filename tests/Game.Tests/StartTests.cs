using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	// A loopback port that takes the connection and never answers.
	static readonly TcpListener Silent = new TcpListener(IPAddress.Loopback, 0);
	internal static readonly string SilentUrl = Listen();

	static string Listen()
	{
		Silent.Start();
		return "http://127.0.0.1:" + ((IPEndPoint)Silent.LocalEndpoint).Port + "/platform.json";
	}

	// The scene the Player loads, with the platform address on the silent port, so the request is still pending
	// (within its time_out) while a test runs: no error panel comes up at a moment a background thread picks.
	public static Player.Options LoadScene()
	{
		var o = Player.Parse(new[] { "--platform-url", SilentUrl });
		Player.LoadScene(o);
		return o;
	}

	[Fact]
	public void MainStartRunsInitEngineAndTheLoaderShowsItsStatus()
	{
		var o = LoadScene();
		EngineHost.RunFrame(0);
		EngineHost.RunFrame(0.033f);

		Assert.Empty(EngineHost.Exceptions);
		Assert.NotEmpty(Directory.GetFiles(Path.Combine(o.DataPath, "logs")));
		Assert.Equal(30, Application.targetFrameRate);
		foreach (var name in new[] { "UI Camera", "UI EventSystem", "UI Root/EmptyPanel canvas" })
			Assert.NotNull(GameObject.Find(name));
		Assert.True(GameObject.Find("UI Root/FullScreenPanel canvas/ui_splash_screen_panel").activeInHierarchy);

		var labels = EngineHost.LastGui.Where(i => i.Kind == "Label").Select(i => i.Text).ToList();
		Assert.Contains(LocalLang.stat_get_platform_info + "\n" + LocalLang.txt_health_game, labels);
		Assert.Contains(BuilderConfig.GetVersionAndLianYunShort(), labels);
		Assert.Contains("panel FullScreenPanel", Player.ScreenText());
	}
}
