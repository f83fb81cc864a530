/*
 * Checks the loader's rules without a full game start: INI and query-string parsing, major-minor
 * version comparison, the masked gzip round trip, picking a version by channel, OS and aid range,
 * and the dll_ver kept in the remote and local version files. The last two tests drive WWWLoaderEx
 * directly. One steps engine frames counted in unscaled time to check its own time-out. The other
 * polls real time against a local GameServer to check its retry queries and its single switch to a
 * backup address.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class LoaderRulesTests
{
	[Fact]
	public void ParseIniSplitsAtTheFirstEqualsAndSkipsBlankAndCommentLines()
	{
		// Only the first '=' splits a line, so the value keeps its own '=' and '&'; keys and
		// values are trimmed (" name = value " gives "name" and "value"), and the blank and '#'
		// lines add nothing, leaving two entries.
		var dict = TextParser.ParseIni("oldest_version=android=1.0.0&ios=1.0.0\n\n# note\n name = value \n");
		Assert.Equal(2, dict.Count);
		Assert.Equal("android=1.0.0&ios=1.0.0", dict["oldest_version"]);
		Assert.Equal("value", dict["name"]);
		// The kept value then reads as a query string: pairs split on '&', each at its '='.
		var url = TextParser.ParseUrl(dict["oldest_version"]);
		Assert.Equal("1.0.0", url["ios"]);
	}

	[Fact]
	public void VersionNumComparesMajorAndMinor()
	{
		var local = new VersionNum("1.2.9");
		// Only major and minor take part: patch 9 against patch 0 still counts as equal.
		Assert.True(local.IsMajorMinorEqual(new VersionNum("1.2.0")));
		Assert.False(local.IsMajorMinorEqual(new VersionNum("1.3")));
		// Parts compare as numbers, not text: minor 2 is less than minor 10, while 1.2.99 has the
		// same major and minor and so is not less.
		Assert.True(local.IsMajorMinorLess(new VersionNum("1.10.0")));
		Assert.False(local.IsMajorMinorLess(new VersionNum("1.2.99")));
		// A VersionNum made from null counts as lower than 1.2.9.
		Assert.True(new VersionNum(null).IsMajorMinorLess(local));
	}

	[Fact]
	public void MaskedGzipUnmasksAndGunzips()
	{
		var text = "GameBase bytes " + new string('x', 5000);
		var masked = GameServer.Pack(Encoding.UTF8.GetBytes(text));
		// Pack masks and gzips; Decompress2 must undo both for the UTF-8 text to come back
		// unchanged.
		Assert.Equal(text, Encoding.UTF8.GetString(ZipUtils.Decompress2(masked)));
	}
}

public class LoaderVersionRulesTests
{
	[Fact]
	public void VersionsPickTheChannelAndOsKeyBeforeTheOsKey()
	{
		var os = BuilderConfig.os_name;
		// The channel key joins ly_name and the OS name with '-' and wins over the bare OS key;
		// without it the OS key's value is taken, and a string with no '=' is the version itself.
		var channel = BuilderConfig.ly_name + "-" + os;
		Assert.Equal("1.2.0", VersionConfigUtils.ConvertVersion("path=x&" + os + "=1.1.0&" + channel + "=1.2.0"));
		Assert.Equal("1.1.0", VersionConfigUtils.ConvertVersion("path=x&" + os + "=1.1.0"));
		Assert.Equal("1.0.3", VersionConfigUtils.ConvertVersion("1.0.3"));
		// The named entry is read as a query string and this OS's value is taken, 1.5.0 rather
		// than the ios one; a key missing from the dictionary gives null.
		var config = new Dictionary<string, string> { { "oldest_version", "ios=2.0.0&" + os + "=1.5.0" } };
		Assert.Equal("1.5.0", ConfigFileUtils.GetOldestVersion(config, "oldest_version"));
		Assert.Null(ConfigFileUtils.GetOldestVersion(config, "default_version"));
		// An aid range that names only a version takes the default's path, also when the default comes after it.
		var paths = new Dictionary<string, string> { { "1-10", os + "=v5" }, { "default", "path=base&" + os + "=v1" } };
		// Aid 5 lies in the 1-10 range, so that entry gives the version v5, while the directory
		// comes from the default entry's path.
		Assert.True(ConfigFileUtils.ParseConfig(5, paths, out var ver, out var dir));
		Assert.Equal(("v5", "base"), (ver, dir));
	}

	[Fact]
	public void VersionFilesKeepTheGameBaseVersion()
	{
		var remote = new RemoteIniFile();
		// Load takes the entry named by its first argument and keeps this OS's value, 7, as the
		// dll version; with no such entry GetDllVer is null.
		remote.Load("share_assetbundles", new Dictionary<string, string> { { "share_assetbundles", "ios=8&" + BuilderConfig.os_name + "=7" } });
		Assert.Equal("7", remote.GetDllVer());
		var none = new RemoteIniFile();
		none.Load("share_assetbundles", new Dictionary<string, string>());
		Assert.Null(none.GetDllVer());

		// In a fresh temp directory version.txt does not exist yet, so the first load finds no dll
		// version; SetDllVer writes the file, and a second instance loading the same path reads 7
		// back.
		var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "version.txt");
		var local = new LocalIniFile();
		local.Load(path);
		Assert.Null(local.GetDllVer());
		local.SetDllVer("7");
		var again = new LocalIniFile();
		again.Load(path);
		Assert.Equal("7", again.GetDllVer());
	}

	static bool Wait(WWWLoaderEx loader)
	{
		// Polls every 5 ms for at most 10 seconds of real time, running no engine frames, and
		// returns IsDone as it stands at the end.
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!loader.IsDone && clock.Elapsed.TotalSeconds < 10) System.Threading.Thread.Sleep(5);
		return loader.IsDone;
	}

	[Fact]
	public void WWWLoaderExGivesUpAfterItsOwnTimeOut()
	{
		EngineHost.Reset(Path.GetTempPath(), null, false);
		var loader = new WWWLoaderEx(StartTests.SilentUrl, 0, null);
		// With one attempt and a 0.5 s limit the loader must give up on its own; each frame below
		// adds 0.1 s of unscaled time, bounded by the class default WWWLoaderEx.TimeOut, and
		// ending before half of that default shows the instance's time_out was used.
		loader.time_out = 0.5f;
		loader.max_retry = 1;
		while (!loader.IsDone && Time.unscaledTime < WWWLoaderEx.TimeOut) EngineHost.RunFrame(0.1f);
		Assert.Equal("time out", loader.Error);
		Assert.True(Time.unscaledTime < WWWLoaderEx.TimeOut / 2);
	}

	[Fact]
	public void WWWLoaderExRetriesThenSwitchesOnceToTheBackupAddress()
	{
		var server = new GameServer(LoaderTests.FreePort(), LoaderTests.Www, null);
		try {
			var missing = new WWWLoaderEx(server.Prefix + "missing.txt", 0, null);
			// Three attempts make three requests: the first plain, the next two tagged _retry=2
			// and _retry=3.
			missing.max_retry = 3;
			Assert.True(Wait(missing));
			Assert.True(missing.HasError);
			Assert.Equal(new[] { "GET /missing.txt", "GET /missing.txt?_retry=2", "GET /missing.txt?_retry=3" }, server.Requests);

			server.Requests.Clear();
			var backup = new WWWLoaderEx("http://127.0.0.1:" + LoaderTests.FreePort() + "/platform.json", 0, server.Prefix.Substring(7).TrimEnd('/'));
			Assert.True(Wait(backup));
			Assert.False(backup.HasError);
			Assert.Contains("\"Local\"", backup.Text);
			// The backup receives one plain request for the same path, with no retry tag.
			Assert.Equal(new[] { "GET /platform.json" }, server.Requests);
		} finally {
			server.Stop();
		}
	}
}
