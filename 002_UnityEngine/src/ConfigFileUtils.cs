using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class ConfigFileUtils
{
    /// <summary>
    /// The value under key is parsed as a url-style query, and its entry for os_name is returned.
    /// The result is null when the key or the parse is missing.
    /// </summary>
    public static string GetOldestVersion(Dictionary<string, string> dict, string key)
    {
        string val = StringDictUtils.GetString(dict, key);
        if (val != null)
        {
            dict = TextParser.ParseUrl(val);
            if (dict != null)
            {
                return StringDictUtils.GetString(dict, BuilderConfig.os_name);
            }
        }
        return null;
    }

	// util.ParsePathAndVersion
	// 将字符串 "path=api/test_dir/update.txt&ios=v_lua_b50dfc&android=v_lua_5ead4f&windows-ios=v_lua_b50dfc&windows-android=v_lua_5ead4f" 转换为 path 和 version (以平台区分)
	private static void ParsePathAndVersion(string text, ref string path, ref string version)
    {
		// An '=' after the first character selects the key=value form. Otherwise the text is
		// "path,version": "dir,v1" gives "dir" and "v1", and extra fields are ignored.
		if (text.IndexOf('=') > 0) {
			Dictionary<string, string> val_dict = TextParser.ParseUrl(text); // : Dictionary<string, string>
			
			// 目录
			val_dict.TryGetValue("path", out path);
			
			// 平台
			string specify = BuilderConfig.ly_name + "-" + BuilderConfig.os_name; // : string
			// The ly_name-os_name key wins over a plain os_name key.
			bool is_ok = val_dict.TryGetValue(specify, out version);
			if (!is_ok) {
				specify = BuilderConfig.os_name; // 应用的 oss上的版本名称
				val_dict.TryGetValue(specify, out version);
			}
			
		} else {
			string[] arr = text.Split(new char[] { ',' });
			// With fewer than two fields, path and version keep their earlier values.
			if (arr.Length < 2) { // 至少有 2 个值, 同 platform 和 version
				Log.LogError("val error:" + text);
				return;
			}
			path = arr[0];
			version = arr[1];
		}
	}

	// 根据 path.txt 分析当前 aid 的版本和目录; 返回 out_ver, out_path
	// inputs: aid, dict
	// outputs: out_ver, out_path
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId="3#")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId="2#")]
	public static bool ParseConfig(int aid, Dictionary<string, string> dict, out string out_ver, out string out_path)
    {
		string def_path = null;
		string def_ver = null;
		
		string ex_path = null;
		string ex_ver = null;
		bool matched = false;

		foreach (var item in dict) { // : KeyValuePair<string, string>
			string key = item.Key; // : string
			string val = item.Value; // : string
			if (key == "default") { // key default 时作为默认值
				ParsePathAndVersion(val, ref def_path, ref def_ver);
			} else {
				// 普通 key
				string start_key;
				string end_key;
				
				// "1-10" 形式识别类型呢 
				int pos = key.IndexOf('-');
				if (pos >= 0) {
					// key = "1-10"
					start_key = key.Substring(0, pos);
					end_key = key.Substring(pos + 1);
				} else {
					// key = "1"
					start_key = end_key = key;
				}

				int start_aid;
				int end_aid;
				if (!matched && int.TryParse(start_key, out start_aid) && int.TryParse(end_key, out end_aid) && start_aid <= aid && aid <= end_aid) {
					ParsePathAndVersion(val, ref ex_path, ref ex_ver);
					// The first match in dictionary enumeration order is used; the default may still follow.
					matched = true;
				}
			}
		}
		// Path and version fall back to the default separately. A match that sets only a version
		// still takes the default path.
		out_path = ex_path != null ? ex_path : def_path; 
		out_ver = ex_ver != null ? ex_ver : def_ver; // aid 的 version, 不能用 def_ver代替 (因为要检查更新用) 多渠道方案
		
		return out_path != null && out_ver != null;
	}
}
