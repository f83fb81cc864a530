/*
 * Plain data holder for one platform's URLs, version strings and config. It keeps the raw config
 * text, its parsed key-value table and a time value, with no behavior of its own.
 */
using System.Collections.Generic;

public class PlatformInfo
{
	public string product_id;
	public string name;
	public string res_url;
	public string res_ip;
	public string servlist_url;
	public string account_login_url;
	public string role_url;
	public string report_url;
	public string plist_url;
	public string appstore_url;
	public string homepage;
	public string oldest_version;
	public string default_version;
    public string login_url_ftm;
    public string report_url_ftm;

    public string config_str;
    public Dictionary<string, string> config;
    public float config_time;
}
