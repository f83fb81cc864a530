/*
 * Holds the game's settings as public fields and builds resource URLs from the static res_url.
 * LoadConfig restores the fields from MyPlayerPrefs under the key "config", but only outside the
 * editor. SaveConfig writes them back under that same key. ParseStartupParams sets any field named
 * in ini-style text by reflection. LateUpdate forwards each frame's late update to
 * App.FireLateUpdate2.
 */
using System;
using UnityEngine;

public class Config : MonoBehaviour
{
	public bool log_enable;
	public bool net_log_enable;
	public bool www_log_enable;

	public bool use_local_dll_base = true;
	public bool use_local_dll = true;
	public bool use_local_res = true;
	public string local_proto_path = string.Empty;
	public bool game_state_log_enable = true;

	public int tex_quality2 = 1;
	public static string res_url = null;

	public static string ShareAssetPath { get { return "share_assetbundles"; } }
	public static string ShareAssetbundlesUrl { get { return res_url + "share_assetbundles/" + BuilderConfig.os_name + "/"; } }
	public static string PrivateAssetbundlesUrl(string path_name) { return res_url + path_name + "/" + BuilderConfig.os_name + "/"; }
	/// <summary>
	/// A null res_url yields false here rather than throwing.
	/// </summary>
	public static bool use_local_res_url { get { return res_url != null && res_url.StartsWith("file://"); } }
	public static string ServerVersionConfigUrl { get { return res_url + "config.txt"; } }

	//---------------------------------------------
	public void LoadConfig()
	{
		Log.LogGameState("LoadConfig");

		if (!Application.isEditor)
		{
			// Reset to 1 before the stored object is applied.
			tex_quality2 = 1;
			MyPlayerPrefs.LoadObject("config", this);
		}
	}

	public void SaveConfig()
	{
		Log.LogGameState("SaveConfig");
		MyPlayerPrefs.SaveObject("config", this);
	}

	public static void ParseStartupParams(string text)
	{
		var type = typeof(Config);
		// Keys that name no public field of Config are skipped. Each value is converted to the
		// field's type, and Convert.ChangeType throws on text that won't convert. Instance fields are
		// set on App.config.
		var dict = TextParser.ParseIni(text);
		foreach (var item in dict)
		{
			var field = type.GetField(item.Key);
			if (field == null) continue;

			var value = Convert.ChangeType(item.Value, field.FieldType);
			field.SetValue(field.IsStatic ? null : App.config, value);
		}
	}

	//--------------------------------------------
	void LateUpdate()
	{
		App.FireLateUpdate2();
	}
}
