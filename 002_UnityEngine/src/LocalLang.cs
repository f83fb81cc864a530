/*
 * Supplies the few localized strings the startup screens need. For lang_id "cn" or "tw", each
 * property returns a built-in literal. Any other language goes through GetLang, which reads the
 * table that Load parses from a Resources text asset. Load must therefore run before any such
 * lookup, since _langs stays null until then. A missing id logs an error and yields the id in
 * braces.
 */
using System.Collections.Generic;
using UnityEngine;

// 只有本地才需要的语言
public static class LocalLang
{
	/// <summary>
	/// Null until Load runs, and both GetLang overloads dereference it directly.
	/// </summary>
	static Dictionary<string, string> _langs = null;

	public static string txt_health_game
	{
		get
		{
			if (BuilderConfig.lang_id == "cn") return "抵制不良游戏，拒绝盗版游戏。注意自我保护，谨防受骗上当。\n适度游戏益脑，沉迷游戏伤身。合理安排时间，享受健康生活。";
			if (BuilderConfig.lang_id == "tw") return "抵制不良遊戲，拒絕盜版遊戲。注意自我保護，謹防受騙上當。\n適度遊戲益腦，沉迷遊戲傷身。合理安排時間，享受健康生活。";
			return GetLang("txt_health_game");
		}
	}

	public static string stat_get_platform_info
	{
		get
		{
			if (BuilderConfig.lang_id == "cn") return "获取平台信息";
			if (BuilderConfig.lang_id == "tw") return "獲取平臺資訊";
			return GetLang("stat_get_platform_info");
		}
	}
	public static string stat_get_platform_info_failed
	{
		get
		{
			if (BuilderConfig.lang_id == "cn") return "获取平台信息错误，请检查网络连接";
			if (BuilderConfig.lang_id == "tw") return "獲取平臺資訊錯誤，請檢查網路連接";
			return GetLang("stat_get_platform_info_failed");
		}
	}
	public static string stat_select_platform
	{
		get
		{
			if (BuilderConfig.lang_id == "cn") return "选择平台";
			if (BuilderConfig.lang_id == "tw") return "選擇平臺";
			return GetLang("stat_select_platform");
		}
	}
	public static string stat_load_gamebase
	{
		get
		{
			if (BuilderConfig.lang_id == "cn") return "加载游戏模块";
			if (BuilderConfig.lang_id == "tw") return "加載遊戲模塊";
			return GetLang("stat_load_gamebase");
		}
	}
	public static string stat_run_gamebase
	{
		get
		{
			if (BuilderConfig.lang_id == "cn") return "运行游戏模块";
			if (BuilderConfig.lang_id == "tw") return "使用遊戲模塊";
			return GetLang("stat_run_gamebase");
		}
	}

	public static string btn_reconect
	{
		get
		{
			if (BuilderConfig.lang_id == "cn") return "重新连接";
			if (BuilderConfig.lang_id == "tw") return "重新連接";
			return GetLang("btn_reconect");
		}
	}

	/// <summary>
	/// The text carries {0} and {1} for the local and remote versions. The property returns it
	/// unformatted, so the caller fills them in.
	/// </summary>
	public static string err_version_imcompare
	{
		get
		{
			if (BuilderConfig.lang_id == "cn") return "版本不兼容, 本地:{0}, 远程:{1}";
			if (BuilderConfig.lang_id == "tw") return "版本不兼容, 本地:{0}, 遠程:{1}";
			return GetLang("err_version_imcompare");
		}
	}

	public static string err_network
	{
		get
		{
			if (BuilderConfig.lang_id == "cn") return "你的网络似乎出了点问题，请确保网络畅通后点击重试";
			if (BuilderConfig.lang_id == "tw") return "你的網路似乎出了點問題，請確保網路暢通後點擊重試";
			return GetLang("err_network");
		}
	}

	//--------------------------------------------
	public static void Load()
	{
		// Only the first call parses the file, and later calls keep the cached table.
		if (_langs == null)
		{
			// For lang_id "en", this loads "lang/local_lang--len".
			var full_path = "lang/local_lang--l" + BuilderConfig.lang_id;
			var file = Resources.Load(full_path, typeof(TextAsset)) as TextAsset;
			_langs = TextParser.ParseIni(file.text);
		}
	}

	public static string GetLang(string id, params object[] args)
	{
		string lang = null;
		if (_langs.TryGetValue(id, out lang))
		{
			// string.Format fills the placeholders in order, so "a{0}" with args "x" gives "ax".
			// Text whose braces don't match its arguments makes it throw.
			return string.Format(lang, args);
		}
		else
		{
			Log.LogError("GetLang, lost id:{0}", id);
			// For id "btn_reconect", this returns "{btn_reconect}".
			return "{" + id + "}";
		}
	}

	/// <summary>
	/// Returns the stored text without formatting, so any braces in it reach the caller unchanged.
	/// </summary>
	public static string GetLang(string id)
	{
		string lang = null;
		if (_langs.TryGetValue(id, out lang))
		{
			return lang;
		}
		else
		{
			Log.LogError("GetLang, lost id:{0}", id);
			return "{" + id + "}";
		}
	}
}
