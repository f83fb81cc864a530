using UnityEngine;

/// <summary>
/// The platform SDK without a native SDK behind it. The scene sets the platform addresses in its
/// fields; native calls are only logged.
/// </summary>
public class DefaultSdk : MonoBehaviour
{
	public string					platform_url;
	public string					platform_url2;
	public string					report_url;

	// The app package the last "download_app" dialog offers.
	public static string			DownloadAppUrl;

	public PlatformSimpleInfo GetPlatformInfo()
	{
		PlatformSimpleInfo info = new PlatformSimpleInfo();
		info.url = platform_url;
		info.url2 = platform_url2;
		info.report_url = report_url;
		return info;
	}

	public void CallSDKFunc(string func, params string[] args)
	{
		Log.LogWarning("CallSDKFunc, no native sdk, func:{0}, args:[{1}]", func, string.Join(", ", args));
	}
}
