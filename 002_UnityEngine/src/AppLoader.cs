/*
 * Holds loaded version info and two startup helpers. Startup parameters are read from config.txt
 * in the working directory, in the editor only, and one shared error panel is shown on load
 * failure.
 */
#region using

using System;
using System.IO;

using UnityEngine;
using Object = UnityEngine.Object;

#endregion

public static class AppLoader
{
	#region attributes

	public static LocalIniFile		local_version_info;
	public static RemoteIniFile		remote_version_info;
	public static RemoteIniFile		remote_version_info2;

	#endregion

	#region functions

	/// <summary>
	/// Outside the editor, or when config.txt is absent, this returns without doing anything.
	/// </summary>
	internal static void LoadLocalConfig()
	{
		if (Application.isEditor == false) {
			return;
		}
		if (File.Exists( "config.txt" ) == false) {
			return;
		}
		string text = File.ReadAllText( "config.txt" );
		Config.ParseStartupParams(text);
	}

	private static ErrorMsgPanel _simple_alert = null;
    /// <summary>
    /// The panel is created once and always shows App.DefaultErrorMessage. Repeated calls replace
    /// the message and callback, but Show runs only when the panel is hidden.
    /// </summary>
    public static void ShowLoadError(Action callback, string error = "")
	{
		if (_simple_alert == null) {
			_simple_alert = new ErrorMsgPanel();
		}
		_simple_alert.SetErrorMsg( App.DefaultErrorMessage, callback );
		if (_simple_alert.Visible == false) {
			_simple_alert.Show();
		}
	}

	#endregion
}
