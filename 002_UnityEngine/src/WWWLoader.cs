/// <summary>
/// The older loader without retries; only its statics are in use. GetVersionedUrl is the same
/// cache-busting rule as WWWLoaderEx's: an http url gets "?N", N changing every 10 s.
/// </summary>
public class WWWLoader
{
	public static bool EnableLog = false;

	public static string GetVersionedUrl(string url)
	{
		return WWWLoaderEx.GetVersionedUrl(url);
	}
}
