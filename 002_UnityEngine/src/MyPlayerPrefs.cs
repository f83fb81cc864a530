/*
 * Keeps preferences in an in-memory string dictionary loaded from an ini-style file, and writes
 * the whole file back only when Save runs after a change. Load must run first, because every
 * getter and setter uses the dictionary and Save uses the path that Load records. Setters store
 * values as strings and raise the _modify flag. Getters parse through StringDictUtils and fall
 * back to a default. LoadObject and SaveObject map an object's public instance int, bool and float
 * fields to keys of the form name.field.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.IO;
using System.Reflection;

public static class MyPlayerPrefs
{
	/// <summary>
	/// Set by every setter and by Remove; Save writes the file only while it is set.
	/// </summary>
	private static bool _modify;
	private static Dictionary<string, string> _dict;
	private static string _pathname = null;

	// 从文件加载全部数据
	public static void Load(string pathname) {
		Log.LogInfo("load PlayerPrefs, pathname:{0}", pathname);
		_pathname = pathname;
		_modify = false;
		// A missing file gives an empty dictionary, so a first run needs no file.
		if (File.Exists(pathname)) {
			string text = File.ReadAllText(pathname);
			_dict = TextParser.ParseIni(text, null, '=', false);
		} else {
			_dict = new Dictionary<string, string>();
		}
	}

	// 有修改时整体写入文件
	public static void Save() {
		// A failed write is logged and leaves the changes pending, so the next Save tries again.
		if (_modify) {
			_modify = false;
			string text = TextParser.SaveIni(_dict);
			try {
				File.WriteAllText(_pathname, text);
			} catch (Exception e) {
				_modify = true;
				Log.LogError("save PlayerPrefs failed, pathname:{0}, error:{1}", _pathname, e.Message);
			}
		}
	}

	// 不应该再便利使用该方法保存数据, 会加大 pc 写磁盘的次数和 io. 所以必须整体写一次. 但仍然提供此方法用于转存
	public static void Remove(string key) {
		_dict.Remove(key);
		_modify = true;
	}

	public static int GetInt(string key, int def_value) {
		return StringDictUtils.GetInt(_dict, key, def_value);
	}
	
	public static void SetInt(string key, int value) {
		_dict[key] = value.ToString();
		_modify = true;
	}

	public static long GetLong(string key, long def_value) {
		return StringDictUtils.GetLong(_dict, key, def_value);
	}
	
	public static void SetLong(string key, long value) {
		_dict[key] = value.ToString();
		_modify = true;
	}

	public static string GetString(string key, string def_value) {
		return StringDictUtils.GetString(_dict, key, def_value);
	}
	
	public static void SetString(string key, string value) {
		_dict[key] = value.ToString();
		_modify = true;
	}

	public static float GetFloat(string key, float def_value) {
		return StringDictUtils.GetFloat(_dict, key, def_value);
	}
	
	public static void SetFloat(string key, float value) {
		_dict[key] = value.ToString();
		_modify = true;
	}

	public static bool GetBoolean(string name, bool defaultValue) {
		// Booleans are stored as int 1 or 0; any nonzero stored value reads as true, e.g. "2"
		// gives true.
		return GetInt(name, defaultValue ? 1 : 0) != 0;
	}
	
	public static void SetBoolean(string name, bool value) {
		SetInt(name, value ? 1 : 0);
	}

	// 自动记载, 根据 object 获取 int, float, bool, 字段值, 如果 key = name + "." + field.name 不存在, 则使用默认值填充.
	public static void LoadObject(string name, object obj) {
		object cur_val = null;
		foreach (var field in GetFields(obj)) {
			// Fields named with a leading underscore are never loaded or saved.
			if (field.Name.StartsWith("_")) {
				continue;
			}
			string key = name + "." + field.Name;
			object obj_val = field.GetValue(obj); // 默认值
			// The field's current value is the default, so a missing key leaves it unchanged; e.g.
			// volume = 0.5f with no key "audio.volume" stays 0.5f.
			if (field.FieldType == typeof(int)) {
				cur_val = GetInt(key, (int)obj_val);
			} else if (field.FieldType == typeof(bool)) {
				cur_val = GetBoolean(key, (bool)obj_val);
			} else if (field.FieldType == typeof(float)) {
				cur_val = GetFloat(key, (float)obj_val);
			} else {
				continue;
			}

			field.SetValue(obj, cur_val);
		}
	}

	// 自动记载, 根据 object 设置 int, float, bool 字段 key = name + "." + field.name
	// 设置 prefix_has 后, 仅保存 field name 以 prefix_has 开头的字段
	public static void SaveObject(string name, object obj, string prefix_has = null) {
		foreach (var field in GetFields(obj)) {
			if (field.Name.StartsWith("_")) {
				continue;
			}
			// With prefix_has "opt_", only fields like opt_sound are written; other keys keep what
			// is already stored.
			if (prefix_has != null && !field.Name.StartsWith(prefix_has)) {
				continue; // 不保存重置字段
			}
			
			string key = name + "." + field.Name;
			object val = field.GetValue(obj);
			// This only marks the dictionary dirty; nothing reaches disk until Save.
			if (field.FieldType == typeof(int)) {
				SetInt(key, (int)val);
			} else if (field.FieldType == typeof(bool)) {
				SetBoolean(key, (bool)val);
			} else if (field.FieldType == typeof(float)) {
				SetFloat(key, (float)val);
			}
		}
	}

	static FieldInfo[] GetFields(object obj) {
		return obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
	}
}
