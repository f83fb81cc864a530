using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

public class LoaderRulesTests
{
	[Fact]
	public void ParseIniSplitsAtTheFirstEqualsAndSkipsBlankAndCommentLines()
	{
		var dict = TextParser.ParseIni("oldest_version=android=1.0.0&ios=1.0.0\n\n# note\n name = value \n");
		Assert.Equal(2, dict.Count);
		Assert.Equal("android=1.0.0&ios=1.0.0", dict["oldest_version"]);
		Assert.Equal("value", dict["name"]);
		var url = TextParser.ParseUrl(dict["oldest_version"]);
		Assert.Equal("1.0.0", url["ios"]);
	}

	[Fact]
	public void VersionNumComparesMajorAndMinor()
	{
		var local = new VersionNum("1.2.9");
		Assert.True(local.IsMajorMinorEqual(new VersionNum("1.2.0")));
		Assert.False(local.IsMajorMinorEqual(new VersionNum("1.3")));
		Assert.True(local.IsMajorMinorLess(new VersionNum("1.10.0")));
		Assert.False(local.IsMajorMinorLess(new VersionNum("1.2.99")));
		Assert.True(new VersionNum(null).IsMajorMinorLess(local));
	}

	[Fact]
	public void MaskedGzipUnmasksAndGunzips()
	{
		var text = "GameBase bytes " + new string('x', 5000);
		var ms = new MemoryStream();
		using (var gz = new GZipStream(ms, CompressionLevel.Optimal, true))
			gz.Write(Encoding.UTF8.GetBytes(text));
		var masked = ZipUtils.DecompressFast(ms.ToArray()); // the mask is its own inverse
		Assert.Equal(text, Encoding.UTF8.GetString(ZipUtils.Decompress2(masked)));
	}
}
