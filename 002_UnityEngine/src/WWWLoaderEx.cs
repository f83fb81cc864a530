/*
 * Downloads one URL through Unity's WWW, with retries, stall timeouts and a one-time fallback to a
 * backup IP. The constructor starts the first request. Callers then poll IsDone, which runs
 * CheckIsDone to inspect the live request and calls StartLoad again on a retryable error or a
 * stall. StartLoad counts attempts, switches the host to the backup IP once retries are spent
 * without progress, tags HTTP URLs with the attempt number and replaces the previous request. The
 * backup-IP flag is static and shared by all instances, so one fallback makes later loaders that
 * have a backup IP start on it directly.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public class WWWLoaderEx : IProgress
{
	public static bool EnableInfo = false;
	public static bool EnableError = true;
	public static float TimeOut = 10;
	public static int MaxRetry = 5;
    
    /// <summary>
    /// Set the first time any loader falls back to its backup IP, and never cleared here; from then
    /// on StartLoad swaps the host for the backup IP before the first attempt.
    /// </summary>
    static bool has_backup_ip_error = false;
    
    /// <summary>
    /// Per-instance copies are taken from the static defaults when the object is built, so changing
    /// a static later leaves existing loaders as they are.
    /// </summary>
    public bool enable_info = EnableInfo;
    public bool enable_error = EnableError;
    public float time_out = TimeOut;
    public int max_retry = MaxRetry;
	
	ThreadPriority _priority = ThreadPriority.Normal;

    string _init_url;
    int _total_size;
    WWWForm _form;
    Dictionary<string, string> _headers;
    string _backup_ip;
    bool _is_download_ip;

    // 重试
    int _retry;
    /// <summary>
    /// Time of the last observed progress gain and the progress value at that time; both are reset
    /// on each attempt and drive the stall timeout.
    /// </summary>
    float _last_time;
    float _last_prog;

    // 结果
    string _cur_url;
    WWW _www;
    bool _is_done;
    string _error;
    float _time_start, _time_end;

    public static float TimeNow {
        get {
            return Time.unscaledTime;
        }
    }

    public string Url {
        get { return _cur_url; }
    }

    public WWW www {
        get { return _www; }
    }

    /// <summary>
    /// Text and Bytes read straight from the current request, so they throw a
    /// NullReferenceException once Dispose has cleared it.
    /// </summary>
    public string Text {
        get { return _www.text; }
    }

    public byte[] Bytes {
        get { return _www.bytes; }
    }

    public bool HasError {
        get { return _error != null; }
    }

    public string Error {
        get { return _error; }
    }
    
    public string DetailError {
        get {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("cur:{0}\n", _cur_url);
            sb.AppendFormat("err:{0}\n", _error);
            return sb.ToString();
        }
    }
	
	/// <summary>
	/// Changing the priority also updates a request already running, and StartLoad applies it to
	/// each new attempt.
	/// </summary>
	public ThreadPriority Priority 
	{
		get { return _priority; }
		set { 
			if (_priority != value) {
				_priority = value;
				if (_www != null) {
					_www.threadPriority = value;
				}
			}
		}
	}
    
    public override string ToString()
    {
        return string.Format("WWWLoaderEx, url:{0}, www:{1}", _cur_url, _www);
    }

    public WWWLoaderEx(string url, int total_size, string backup_ip)
    {
        Init(url, total_size, null, null, backup_ip);
    }

    /// <summary>
    /// Builds a form request with a total size of 0, so GetLoaded and GetTotal report 0 for it.
    /// </summary>
    public WWWLoaderEx(string url, string ip, WWWForm form)
    {
        Dictionary<string, string> headers = null;
        Init(url, 0, form, headers, ip);
    }
    
    void Init(string url, int total_size, WWWForm form, Dictionary<string, string> headers, string backup_ip)
    {
        _init_url = url;
        _total_size = total_size;
        _form = form;
        _headers = headers;
        _backup_ip = backup_ip;

        StartLoad();
    }

    public bool StartLoad()
    {
        // Only HTTP URLs are rewritten. The request goes to the IP while the "host" header keeps
        // the original host name.
        if (_backup_ip != null && has_backup_ip_error && _init_url.StartsWith("http"))
        {
            string host;
            _init_url = NetworkUtils.ReplaceHost2Ip(_init_url, _backup_ip, out host);
            _backup_ip = null;
            _headers = new Dictionary<string, string>();
            _headers.Add("host", host);
        }
        
        // After max_retry attempts (default 5), a fallback happens only if the last attempt showed
        // no progress, a backup IP exists and no fallback was made yet. It resets the count so the
        // IP gets its own full set of tries; otherwise false tells the caller to give up.
        if (_retry >= max_retry)
        {
            if (_last_prog == 0 && _backup_ip != null && !_is_download_ip)
            {
                //使用备份的IP地址下载
                string host;
                string url = NetworkUtils.ReplaceHost2Ip(_init_url, _backup_ip, out host);
                
                Log.LogInfo("WWWLoaderEx, use backup ip. url:{0}, backup_ip:{1}, url2:{2}, host:{3}", 
                            _init_url, _backup_ip, url, host);
                //同时指定url和头部host参数，从这个IP地址上下载文件
                _init_url = url;
                _backup_ip = null;
                _headers = new Dictionary<string, string>();
                _headers.Add("host", host);
                
                _retry = 0;
                _is_download_ip = true;
                has_backup_ip_error = true;
            }
            else
            {
                return false;
            }
        }

        // _retry counts attempts made, so it is 1 on the first request.
        _retry++;
        _last_time = TimeNow;
        _last_prog = 0;
        _time_start = TimeNow;

        _cur_url = _init_url;

        if (_retry > 1 && _cur_url.StartsWith("http"))
        {
            string tail = _cur_url.Contains("?") ? "&" : "?";
            _cur_url += tail + "_retry=" + _retry;
        }

        // A retry releases the request it replaces.
        Dispose();
        // Headers or a form need the WWW overload that takes post data and headers; with headers
        // alone the data passed is null.
        if (_headers != null || _form != null)
        {
            _www = new WWW(_cur_url, _form != null ? _form.data : null, _headers);
        }
        else
        {
            _www = new WWW(_cur_url);
        }

		_www.threadPriority = _priority;
		
        if (enable_info)
        {
            Log.LogInfo("start WWW, url:{0}", _cur_url);
        }

        return true;
    }

    /// <summary>
    /// Marks the load finished with an error, so HasError turns true and IsDone stops polling.
    /// </summary>
    public void SetError(string err) {
        _is_done = true;
        _error = err;

        string what = string.Format("SetError, url:{0}, error:{1}", _cur_url, err);
        if (enable_error)
        {
            Log.LogError(what);
        }
    }
    
    /// <summary>
    /// Does nothing once the load has finished. A request cleared by Dispose while still polled
    /// ends as an error.
    /// </summary>
    void CheckIsDone()
    {
        if (_is_done) {
            return;
        }

        if (_www == null) {
            SetError("www is null");
            return;
        }

        if (_www.isDone) {
            if (!string.IsNullOrEmpty(_www.error)) {

                string web_error = _www.error;
                if (enable_error)
                {
                    Log.LogWarning("Load Error, url:{0}, error:{1}", _cur_url, web_error);
                }

                // 无需重试的错误码
                bool no_retry = false;
                // 文件HTTP返回码错误，直接返回错误，无需重试
                if (web_error.Contains("EHOSTUNREACH") || web_error.StartsWith("403") 
                    || web_error.StartsWith("Couldn't open file")
                    // unity里div/0的错误发生在域名解析失败时，目前无解，无需重试
                    || web_error.Contains("Host not found") || false)
                {
                    // These errors go straight to SetError without another attempt.
                    no_retry = true;
                }
                
                // 启动新的重试
                if (!no_retry && StartLoad()) {
                    return;
                }

                // Reached when the error is not retryable, or when StartLoad refused because
                // attempts are spent.
                SetError(web_error + ", url:" + _cur_url);
            }
            else {
                _is_done = true;
                _time_end = TimeNow;
                
                if (enable_info)
                {
                    Log.LogInfo("loaded WWW, time:{0}, url:{1}", _time_end - _time_start, _cur_url);
                }
            }
        }
        else {
            // Rising progress restarts the stall clock. Only time_out seconds (default 10) of
            // unscaled time without any rise triggers a new attempt, or the "time out" error once
            // attempts are spent.
            if (_www.progress > _last_prog) {
                _last_prog = _www.progress;
                _last_time = TimeNow;
            }
            else {
                float pass = TimeNow - _last_time;
                if (pass >= time_out) {
                    if (StartLoad()) {
                        return;
                    }

                    string time_out_err = string.Format("time out, start:{0}, last:{1}, now:{2}, pass:{3}",
                        _time_start, _last_time, TimeNow, pass);
                    SetError("time out");
                }
            }
        }
    }

    public bool IsDone {
        get { 
            if (!_is_done) {
                CheckIsDone(); 
            }
            return _is_done;
        }
    }

    /// <summary>
    /// Converts progress into a size using the total given at construction, so progress 0.25 of
    /// 4000 gives 1000. Once done, it reports the full size, even after an error.
    /// </summary>
    public float GetLoaded() {
        if (_is_done) {
            return _total_size;
        }

        if (_www != null) {
            return Mathf.Clamp01(_www.progress) * _total_size;
        }

        return 0;
    }

    public float GetTotal() {
        return _total_size;
    }

    public void Dispose()
    {
        if (_www != null) {
			try {
				_www.Dispose();
			}
			catch(Exception ex) {
				if (!MyExpception.HandleException(ex)) {
					throw;
				}
			}
			finally {
            	_www = null;
			}
        }
    }

    /// <summary>
    /// Ticks are 100 ns, so dividing by 10000, 1000 and 10 yields tens of seconds. The value
    /// therefore changes every 10 seconds, and the modulo keeps it within int range.
    /// </summary>
    public static int GetRandowVersion()
    {
        return (int)((DateTime.Now.Ticks / 10000 / 1000 / 10) % 2147483648L);
    }

    public static string GetVersionedUrl(string basepath, string rel_pathname, string version)
    {
        if (basepath.StartsWith("http")) {
            return basepath + rel_pathname + "." + version + ".VERSION";
        }

        return basepath + rel_pathname;
    }
    
    /// <summary>
    /// Appends the time-based number as a query string to HTTP URLs so that repeated requests
    /// differ; other URLs come back unchanged.
    /// </summary>
    public static string GetVersionedUrl(string url)
    {
        if (url.StartsWith("http")) {
            url = url + "?" + GetRandowVersion();
        }
        
        return url;
    }
}
