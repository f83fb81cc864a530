/*
 * Tracks version strings per key from a remote INI-style file and from a local file, and saves
 * local changes back to disk. LoadRemote is a coroutine that merges remote entries under a key
 * prefix, so several remote files can share one table. LoadLocal must run before any local get or
 * set, and GetRemoteVersion needs a successful LoadRemote first, because each table is created
 * only there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class VersionSync
{
	string _local_fname;
    Dictionary<string, string> _remote_info;
    Dictionary<string, string> _local_info;
	bool _has_error = false;
	
    public VersionSync()
    {
    }

	public bool HasError {
		get { return _has_error; }
	}
	
    public IEnumerator LoadRemote(string remote_url, string key_prefix)
    {
		// The appended version value keeps repeated fetches of the same file distinct.
		string url = remote_url + "?version=" + WWWLoader.GetRandowVersion();
		WWWLoader www = new WWWLoader(url);
		while (!www.IsDone)
		{ yield return null; }

		if (www.HasError)
		{
			Log.LogError("load remote version failed!");

			_has_error = true;
			www.Dispose();
			yield break;
		}

		// Entries from an earlier load are overwritten on the same key. For example, prefix "res_"
		// and the line "a=2" store "2" under "res_a".
		Dictionary<string, string> dict = TextParser.ParseIni(www.Text, null, '=', false);
        if (_remote_info == null)
        {
            _remote_info = new Dictionary<string, string>();
        }

        foreach (KeyValuePair<string, string> kv in dict)
        {
            string key = key_prefix + kv.Key;
            _remote_info[key] = kv.Value;
        }
        
		www.Dispose();
	}
	
	public void LoadLocal(string local_fname)
	{
		_local_fname = local_fname;
		if (File.Exists(local_fname))
		{
			string ini_text = File.ReadAllText(local_fname);
			_local_info = TextParser.ParseIni(ini_text, null, '=', false);
		}
		else
		{
			// A missing file starts an empty table; the file name is still kept so that
			// SetLocalVersion can create the file.
			_local_info = new Dictionary<string, string>();
		}
	}

    public string GetRemoteVersion(string key)
    {
		string v = null;
        _remote_info.TryGetValue(key, out v);
		return v;
    }

    public string GetLocalVersion(string key)
    {
		string v = null;
        _local_info.TryGetValue(key, out v);
		return v;
    }
	
	public void SetLocalVersion(string key, string value)
	{
		// Every call rewrites the whole file from the full table.
		_local_info[key] = value;			

		string text = TextParser.SaveIni(_local_info);
		File.WriteAllText(_local_fname, text);
	}
}
