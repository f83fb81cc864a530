using UnityEngine;

/// <summary>
/// The older loader without retries: one WWW, polled through IsDone. GetVersionedUrl is the same
/// cache-busting rule as WWWLoaderEx's: an http url gets "?N", N changing every 10 s.
/// </summary>
public class WWWLoader
{
	public static bool EnableLog = false;

	WWW _www;

	public WWWLoader(string url)
	{
		if (EnableLog) {
			Log.LogInfo("start WWW, url:{0}", url);
		}
		_www = new WWW(url);
	}

	public bool IsDone {
		get { return _www.isDone; }
	}

	public bool HasError {
		get { return !string.IsNullOrEmpty(_www.error); }
	}

	public string Text {
		get { return _www.text; }
	}

	public void Dispose()
	{
		_www.Dispose();
	}

	public static int GetRandowVersion()
	{
		return WWWLoaderEx.GetRandowVersion();
	}

	public static string GetVersionedUrl(string url)
	{
		return WWWLoaderEx.GetVersionedUrl(url);
	}
}
