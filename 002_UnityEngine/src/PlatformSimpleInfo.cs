/// <summary>
/// What the SDK knows of the platform: the platform list address, a backup host (url2) and where
/// error reports go.
/// </summary>
public class PlatformSimpleInfo
{
	public string url;
	public string url2;
	public string report_url;
}
