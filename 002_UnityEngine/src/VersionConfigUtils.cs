/*
 * Reads version settings written either as URL-query pairs or as "path,version" text, and picks a
 * "path,code,res" entry for a channel id from range-keyed config.
 */
using System;
using System.Collections.Generic;

public static class VersionConfigUtils
{
    /// <summary>
    /// Text with '=' after its first character is read as query pairs and reduced to the version
    /// under "&lt;ly_name&gt;-&lt;os_name&gt;", falling back to "&lt;os_name&gt;", or null if
    /// neither key exists. Other text is returned unchanged.
    /// </summary>
    public static string ConvertVersion(string text)
    {
        if (text.IndexOf('=') > 0)
        {
            string path;
            string version;
            ParseLine(text, out path, out version);
            return version;
        }
        return text; 
    }

    static void ParseLine(string text, out string path, out string version)
    {
        path = null;
        version = null;

        if (text.IndexOf('=') > 0)
        {
            Dictionary<string, string> val_dict = TextParser.ParseUrl(text);
            if (!val_dict.TryGetValue("path", out path))
            {
            }

            string key = BuilderConfig.ly_name + "-" + BuilderConfig.os_name;

            if ( !val_dict.TryGetValue(key, out version ))
            {
                // try default
                key = BuilderConfig.os_name;
                if (!val_dict.TryGetValue(key, out version))
                {
                }    
            }
                
        }
        else
        {
            // The plain form needs exactly two comma parts: "base,1.2" gives path "base" and
            // version "1.2". An empty part stays null, and any other count logs an error and
            // leaves both null.
            string[] arr = text.Split(',');
            if (arr.Length != 2)
            {
                Log.LogError("val error:" + text);
                return;
            }
            if (arr[0].Length > 0)
            {
                path = arr[0];
            }
            if (arr[1].Length > 0)
            {
                version = arr[1];
            }
        }

    }


    // id: 是渠道号
    public static bool ParseConfig(Dictionary<string, string> dict, int id, out string out_path, out string out_code_ver, out string out_res_ver)
    {
        
        out_path = out_code_ver = out_res_ver = null;

        string default_val = null;
        string sel_val = null;
        // Keys are "default", a single id such as "7", or an inclusive range such as "3-8". The
        // first matching key in enumeration order wins, and "default" is used only when none
        // match.
        foreach (KeyValuePair<string, string> kv in dict)
        {
            string key = kv.Key;
            string val = kv.Value;
            if (key == "default")
            {
                default_val = val;
                continue;
            }

            int split_idx = key.IndexOf('-');
            string range_low, range_hi;
            if (split_idx >= 0)
            {
                range_low = key.Substring(0, split_idx);
                range_hi = key.Substring(split_idx+1);
            }
            else
            {
                range_low = range_hi = key;
            }

            int low, hi;
            if (int.TryParse(range_low, out low) && int.TryParse(range_hi, out hi) && low <= id && id <= hi)
            {
                sel_val = val;
                break;
            }
        }

        string val_str = sel_val != null ? sel_val : default_val;
        if (val_str == null)
        {
            return false;
        }
        // The chosen value needs at least two comma parts: "dir,12,30" gives path "dir", code "12"
        // and res "30", while "dir,12" sets res to "0". Otherwise false is returned with all
        // outputs null.
        string[] parts = val_str.Split(',');
        if (parts.Length < 2)
        {
            return false;            
        }

        out_path = parts[0];
        out_code_ver = parts[1];
        if (parts.Length > 2)
        {
            out_res_ver = parts[2];
        }
        else
        {
            out_res_ver = "0";
        }


        return true;
    }
}
