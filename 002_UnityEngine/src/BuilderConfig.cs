/// <summary>
/// Build-time identity of this client: channel ("ly" = 联运, the operator), its id, the app
/// version and the OS whose asset bundles it uses. lang_id, unless set, is the one the loader
/// saved in MyPlayerPrefs ("lang_id"), else "cn"; so MyPlayerPrefs must be loaded before it is read.
/// </summary>
public static class BuilderConfig
{
	#region attributes

	public static string			ly_name							= "default";
	public static string			ly_name_id						= "1";
	public static string			local_version					= "1.0.0";
	public static string			os_name							= "android";

	private static string			_app_id							= "game";
	private static string			_lang_id						= null;

	public static string lang_id
	{
		get { return _lang_id != null ? _lang_id : MyPlayerPrefs.GetString("lang_id", "cn"); }
		set { _lang_id = value; }
	}

	#endregion

	#region functions

	public static string GetAppId()
	{
		return _app_id;
	}

	// Config key of this version on this channel, e.g. "1.0.0-default".
	public static string GetVersionAndLianYun()
	{
		return local_version + "-" + ly_name;
	}

	// The version label drawn bottom-left, e.g. "v1.0.0.1".
	public static string GetVersionAndLianYunShort()
	{
		return "v" + local_version + "." + ly_name_id;
	}

	// File name of the app package under res_url/app/, e.g. "game-default-1.2.0.apk".
	public static string GetAppBinName(string ver)
	{
		return _app_id + "-" + ly_name + "-" + ver + (os_name == "ios" ? ".ipa" : ".apk");
	}

	#endregion
}
