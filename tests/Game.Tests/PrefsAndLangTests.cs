/*
 * Tests that run on the game's start scene: Config fields round-trip through prefs.ini by way of
 * MyPlayerPrefs, and LocalLang resolves texts by id for the current language.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PrefsAndLangTests
{
	[Fact]
	public void ConfigFieldsLoadFromAndSaveToPrefsIni()
	{
		var o = StartTests.LoadScene();
		var path = Path.Combine(o.DataPath, "prefs.ini");
		// A line splits at its first '=', so url keeps a=b&c=d whole, and keys with the config.
		// prefix fill Config fields.
		File.WriteAllText(path, "config.tex_quality2=2\nconfig.log_enable=1\nurl=a=b&c=d\n");
		MyPlayerPrefs.Load(path);
		var config = new GameObject("c").AddComponent<Config>();
		config.LoadConfig();
		Assert.Equal(2, config.tex_quality2); // a player build resets it to 1, then the stored value wins
		Assert.True(config.log_enable);
		Assert.Equal("a=b&c=d", MyPlayerPrefs.GetString("url", null));

		config.www_log_enable = true;
		config.SaveConfig();
		// Save writes back to the loaded file, so reloading it shows that www_log_enable was kept
		// and that the unrelated url key survived.
		MyPlayerPrefs.Save();
		MyPlayerPrefs.Load(path);
		var again = new GameObject("c2").AddComponent<Config>();
		again.LoadConfig();
		Assert.True(again.www_log_enable);
		Assert.Equal("a=b&c=d", MyPlayerPrefs.GetString("url", null));
	}

	[Fact]
	public void LocalLangHasBuiltInTextsLoadedTextsAndMarksMissingIds()
	{
		StartTests.LoadScene();
		BuilderConfig.lang_id = "cn";
		LocalLang.Load();
		Assert.Equal("选择平台", LocalLang.stat_select_platform);
		Assert.Equal("下载", LocalLang.GetLang("btn_download"));
		Assert.Contains("12:00", LocalLang.GetLang("stat_check_net_failed", "12:00"));
		// An unknown id comes back as the id in braces rather than null.
		Assert.Equal("{no_such_id}", LocalLang.GetLang("no_such_id"));
		try {
			BuilderConfig.lang_id = "en"; // no built-in text: read from the loaded file
			Assert.Equal("选择平台", LocalLang.stat_select_platform);
		} finally {
			BuilderConfig.lang_id = "cn";
		}
	}
}
