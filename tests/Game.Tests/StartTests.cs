using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	// The scene the Player loads, with the platform address on a file that isn't there, so the request fails
	// without a network.
	public static Player.Options LoadScene()
	{
		var o = Player.Parse(new[] { "--platform-url", "file://" + Path.Combine(Path.GetTempPath(), "no-such-platform") });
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
