/*
 * Drives startup loading as a chain of coroutines on one Task. StartGetPlatformInfo fetches the
 * platform list, and one platform is either entered directly or picked from an on-screen button
 * list. Its config is then loaded and the app version checked, and the GameBase assembly is taken
 * from a resolved type, a local file, a cached archive or a download, loaded from bytes, and its
 * BaseMain type started. Progress and failures go to App.DefaultLoadingMessage. Network failures
 * show a retry prompt that restarts from StartGetPlatformInfo and queue an error report posted to
 * the platform's report URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Net;
using UnityEngine;

// 资源加载控制
public class GameLoaderControl
{
    /// <summary>
    /// Holds the chosen platform; set by _EnterPlatform and read for res_ip by the later downloads.
    /// </summary>
    public GameLoaderModel model = new GameLoaderModel();

    /// <summary>
    /// Runs the whole loading chain; StartGetPlatformInfo restarts it from the beginning.
    /// </summary>
    Task _task = new Task(true);


    public GameLoaderControl()
    {

    }

    /// <summary>
    /// Null after a passing check, otherwise the formatted mismatch text that _EnterPlatform shows
    /// before stopping.
    /// </summary>
    public String CheckVersionError
    {
        get;
        private set;
    }
    public IEnumerator CheckVersion()
    {
        CheckVersionError = null;
        Log.LogGameState("CheckVersion, ly_name:{0}, local_version:{1}", BuilderConfig.ly_name, BuilderConfig.local_version);
        VersionNum local_ver = new VersionNum(BuilderConfig.local_version);
        
        Dictionary<string, string> config_dict = MM.game_loader.model.platform.config;
        string app_id_and_os_name = BuilderConfig.GetAppId() + "-" + BuilderConfig.os_name;

        // The per-channel entry is looked up under three keys in order: channel id,
        // version-plus-channel string, then "<app id>-<os name>". The first hit wins and the
        // oldest_version fallback below is skipped.
        string ly_config_str;
        if (config_dict.TryGetValue(BuilderConfig.ly_name_id, out ly_config_str)
            || config_dict.TryGetValue(BuilderConfig.GetVersionAndLianYun(), out ly_config_str)
            || config_dict.TryGetValue(app_id_and_os_name, out ly_config_str)
            )
        {
            // The entry is a URL-query style string; version, title, desc and url each stay null
            // when absent.
            Dictionary<string, string> ly_config = TextParser.ParseUrl(ly_config_str);
            string version_str;            
            ly_config.TryGetValue("version", out version_str);
            string title_str;
            ly_config.TryGetValue("title", out title_str);
            string desc_str;
            ly_config.TryGetValue("desc", out desc_str);
            string url_str;
            ly_config.TryGetValue("url", out url_str);
            Log.LogGameState(" check ly-config, version:{0}, title:{1}, desc:{2}, url:{3}", version_str, title_str, desc_str, url_str);

            // 如果平台设置了强制更新环境的版本，则提示
            if (!string.IsNullOrEmpty(version_str))
            {
                VersionNum remote_ver = new VersionNum(version_str);
                // Any major or minor difference, older or newer, counts as a mismatch here, unlike
                // the fallback, which rejects only an older local version.
                if (!local_ver.IsMajorMinorEqual(remote_ver))
                {
                    CheckVersionError = string.Format(LocalLang.GetLang("err_version_imcompare"), local_ver, remote_ver);
                    ShowDownload(version_str, url_str, title_str, desc_str);
                    yield break;
                }
            }
                
        }
        else
        {
            // Without a per-channel entry, only a local major.minor below oldest_version is
            // rejected, and the download then offers default_version instead.
            string version_str = ConfigFileUtils.GetOldestVersion(config_dict, "oldest_version");
            if (!string.IsNullOrEmpty(version_str))
            {
                VersionNum remote_ver = new VersionNum(version_str);
                if (local_ver.IsMajorMinorLess(remote_ver))
                {
                    version_str = ConfigFileUtils.GetOldestVersion(config_dict, "default_version");

                    CheckVersionError = string.Format(LocalLang.GetLang("err_version_imcompare"), local_ver, remote_ver);
                    ShowDownload(version_str);
                }
            }
        }

    }

    public void ShowDownload(string ver, string url = null, string title = null, string desc = null)
    {
        // The editor never shows the download dialog, though the caller still sets
        // CheckVersionError.
        if (UnityEngine.Application.isEditor)
        {
            return;
        }
        

        // Without a url, the package name comes from the version. A "./" url is resolved under the
        // app folder: "./x.apk" becomes res_url + "app/x.apk" because Substring(1) keeps the
        // slash.
        if (url == null)
        {
            url = Config.res_url + "app/" + BuilderConfig.GetAppBinName(ver);
        }
        else if (url.StartsWith("./"))
        {
            url = Config.res_url + "app" + url.Substring(1);
        }

        if (title == null)
        {
            title = LocalLang.GetLang("txt_new_app_title");
        }
        if (desc == null)
        {
            desc = LocalLang.GetLang("txt_new_app_desc");
        }
        string ok_btn = LocalLang.GetLang("btn_download");
        string exit_btn = LocalLang.GetLang("btn_exit");
        // The dialog call carries only texts and the "download_app" tag, so the link is handed
        // over through DefaultSdk.DownloadAppUrl.
        DefaultSdk.DownloadAppUrl = url;
        App.sdk.CallSDKFunc("ShowDialog", "false", title, desc, ok_btn, exit_btn, string.Empty, "download_app");
    }

    // 获取资源服务器的地址
    public void StartGetPlatformInfo()
    {
        _task.Start(_StartPlatform());       
    }

    void SetLoadingStatus(string msg)
    {
        App.DefaultLoadingMessage = msg;
    }

    static string FillUrlParams(string url)
    {
        string os;
        if (Application.isEditor)
        {
            os = "editor";
        }
        else
        {
            os = BuilderConfig.os_name;
        }
        string params_str = string.Format("os_name={0}&ly_name={1}&version={2}&lang={3}", os, BuilderConfig.ly_name, BuilderConfig.local_version, BuilderConfig.lang_id);
        string splitter = url.IndexOf("?") >= 0 ? "&" : "?";
        string url2 = url + splitter + params_str;
        Log.LogInfo("FillUrlParams, url2:{0}", url2);
        return url2;
    }

    /// <summary>
    /// Resolves the host of an absolute URL, or the whole string otherwise, and returns its first
    /// address for error reports. Any failure returns the exception message in place of an IP, so
    /// callers always get printable text.
    /// </summary>
    static string GetIPByUrl(string url)
    {
        string ip = string.Empty;
        try
        {            
            Uri uri;
            string host = Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.Host : url;
            IPHostEntry hostInfo = Dns.GetHostEntry(host);
            IPAddress[] addresses =  hostInfo.AddressList;
            if (addresses != null)
            {
                ip = addresses[0].ToString();        
            }            
        }
        catch (Exception e)
        {
            ip = e.Message;
        }
        return ip;
    }

    // 请求版本信息
    IEnumerator _StartPlatform()
    {
        SetLoadingStatus(LocalLang.stat_get_platform_info);
        PlatformSimpleInfo sinfo = App.sdk.GetPlatformInfo ();

        Log.LogInfo("_GetPlatformInfo, url:" + sinfo.url);
        // When sinfo.url2 is set, the primary url gets one retry instead of two.
        WWWLoaderEx loader = new WWWLoaderEx(FillUrlParams(sinfo.url), sinfo.url2, null);
        loader.max_retry = 2;
        loader.time_out = 5;
        if (!string.IsNullOrEmpty(sinfo.url2))
        {
            loader.max_retry = 1;            
        }
        // Polled once per frame until the loader completes or fails.
        while (!loader.IsDone)
        {
            yield return null;
        }

        if (loader.HasError)
        {
            // The user message carries only the client time, while the report adds the loader
            // error and resolved IP. The retry prompt restarts the whole chain.
            string ip = GetIPByUrl(sinfo.url);
            String client_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            String error_info = LocalLang.stat_get_platform_info_failed + " " + loader.Error + " IP:" + ip;
            App.DefaultErrorMessage = LocalLang.GetLang("stat_check_net_failed", client_time);
            AppLoader.ShowLoadError(StartGetPlatformInfo);
            ReportNetError(error_info, client_time);
            loader.Dispose();
            yield break;
        }

        List<PlatformInfo> list = new List<PlatformInfo>();
        // A body that is not a JSON array (an error page) gives no platforms.
        ArrayList arr = MiniJSON.JsonDecode(loader.Text) as ArrayList ?? new ArrayList();
        loader.Dispose();
        // Each JSON object is copied onto PlatformInfo fields by reflection, then its version
        // fields are reduced to a plain version by ConvertVersion.
        foreach(Hashtable ht in arr)
        {
            PlatformInfo info = new PlatformInfo();
            ReflectionUtils.FromHashtable(ht, info);

            // 简化处理：要么是自升级包有更新，要么是代码或者资源有更新
            info.oldest_version = VersionConfigUtils.ConvertVersion(info.oldest_version);
            info.default_version = VersionConfigUtils.ConvertVersion(info.default_version);

            list.Add(info);
        }

        // No entries stops the chain with only a status line; exactly one skips the chooser.
        if (list.Count == 0)
        {
            SetLoadingStatus("no platform valid!");
        }
        else if (list.Count == 1)
        {
            yield return Task.Call(_EnterPlatform(list[0]));
        }
        else
        {
            yield return Task.Call(_SelectPlatform(list));
        }
    }

    /// <summary>
    /// Hooks an immediate-mode GUI callback into App.OnGUIEvent2 and polls each frame until a
    /// button sets sel. The callback is removed before continuing, so the list disappears once a
    /// platform is chosen.
    /// </summary>
    IEnumerator _SelectPlatform(List<PlatformInfo> list)
    {
        Log.LogInfo("_SelectPlatform, count:{0}", list.Count);
        SetLoadingStatus(LocalLang.stat_select_platform);
        PlatformInfo sel = null;
        int length = list.Count;

        // 画  button list
        int btn_width = GUIScale.Scale(200);
        int btn_height =GUIScale.Scale(50);
        int btn_gap = GUIScale.Scale(10);
        int btn_add = btn_height + btn_gap;
	    // The list box is nine rows tall and centered on screen.
	    Rect btn_list_rc = new Rect(0, 0, btn_width, btn_add * 9);
	    btn_list_rc.x = (Screen.width - btn_list_rc.width) / 2;
	    btn_list_rc.y = (Screen.height - btn_list_rc.height) / 2;

        // 画 toggle list
        int tgl_count = 10;
        int tgl_width = GUIScale.Scale(80);
        int tgl_height = GUIScale.Scale(30);
        int tgl_gap = GUIScale.Scale(10);
        int tgl_add = tgl_width + tgl_gap;
        int tgl_total_width = tgl_count * tgl_add - tgl_add;
        Rect tgl_list_rc = new Rect(0, 0, tgl_total_width, tgl_height);
        tgl_list_rc.x = (Screen.width - tgl_list_rc.width) / 2;
        tgl_list_rc.y = Screen.height - GUIScale.Scale(30);

        Action draw_fn = () =>
            {
                Rect rc = new Rect(btn_list_rc.x, btn_list_rc.y, btn_width, btn_height);
                for (int i = 0; i < length; ++i)
		        {
			        PlatformInfo d = list[i];
			        // A click sets sel and stops drawing the remaining buttons for that frame; the
			        // coroutine sees sel on its next poll.
			        if (GUI.Button(rc, d.name))
			        {
				        sel = d;
				        break;
			        }
			
			        rc.y += btn_add;
			
			        // Columns wrap after i == 8 and i == 18, so the first column holds nine
			        // platforms, the second ten and the third the rest, each restarting at the
			        // list top.
			        if (i >= 8) {
				        if ( i == 8) rc.x += btn_width + 20;
				        if ( i == 18) rc.x += btn_width + 20;
				        if ( i == 8 || i == 18) rc.y = btn_list_rc.y;
			        }
		        }

                rc = new Rect(tgl_list_rc.x, tgl_list_rc.y, tgl_width, tgl_height);
                // GUI.Toggle returns the new state, so clicking an unchecked option selects it
                // while clicking the checked one changes nothing; exactly one quality option stays
                // selected.
                if ( GUI.Toggle(rc, App.config.tex_quality2 == 1, "高画质"))
                {
                    App.config.tex_quality2 = 1;
                }
                rc.x +=  tgl_add;
                if (GUI.Toggle(rc, App.config.tex_quality2 == 2, "低画质"))
                {
                    App.config.tex_quality2 = 2;
                }
                rc.x += tgl_add;
                // This toggle can only set "cn", and the chosen lang_id is saved to MyPlayerPrefs
                // after a platform is picked.
                if ( GUI.Toggle(rc, BuilderConfig.lang_id == "cn", "简体"))
                {
                    BuilderConfig.lang_id = "cn";
                }

            };
        App.OnGUIEvent2 += draw_fn;

        while (sel == null)
        {
            yield return null;
        }

        App.OnGUIEvent2 -= draw_fn;

        // save lang setting
        MyPlayerPrefs.SetString("lang_id", BuilderConfig.lang_id);

        yield return Task.Call(_EnterPlatform(sel));
    }

    IEnumerator _EnterPlatform(PlatformInfo pi)
    {
        Log.LogInfo("_EnterPlatform");

        SetLoadingStatus(LocalLang.stat_load_gamebase);

        // Set before the config load because _LoadPlatformConfig downloads through
        // model.platform.res_ip. Config.res_url is later used by ShowDownload for package links.
        model.platform = pi;
        Config.res_url = pi.res_url;

        // App.is_test_169 is set only when res_url contains both substrings; it silences the
        // missing config_str log in _LoadPlatformConfig.
        if (!string.IsNullOrEmpty(pi.res_url) && pi.res_url.Contains("192.168") && pi.res_url.Contains("169"))
        {
            App.is_test_169 = true;
        }

        if (App.config.use_local_res)
        {
            AppLoader.LoadLocalConfig();
        }

        yield return Task.Call(_LoadPlatformConfig(pi));

        // A null config means _LoadPlatformConfig failed; its message is shown and the retry
        // prompt restarts from StartGetPlatformInfo.
        if ( pi.config == null )
        {
            SetLoadingStatus(LoadPlatformConfigError);
            AppLoader.ShowLoadError(StartGetPlatformInfo);
            yield break;
        }
        
        // check first
        if ( !Application.isEditor )
        {
            // The version check is skipped in the editor; a non-null CheckVersionError halts
            // loading with that text as the status.
            yield return Task.Call(CheckVersion());
            // start other
            if (CheckVersionError != null)
            {
                SetLoadingStatus(CheckVersionError);
                yield break;

            }
        }
        

        // 然后是自动更新和下载GameBase
		VersionNum local_ver = new VersionNum(BuilderConfig.local_version);
        VersionNum remote_ver = new VersionNum(pi.oldest_version);
        Log.LogInfo("Check version, local:{0}, remote:{1}", local_ver, remote_ver);

        // read local version.
        string local_path = App.GetLocalSavePath (null, false);
        // Also published as AppLoader.local_version_info; its recorded dll version decides whether
        // the cached archive may be reused.
        LocalIniFile local_vi = AppLoader.local_version_info = new LocalIniFile ();
        string local_fname = Path.Combine (local_path, "version.txt");
        Log.LogInfo("load local version:{0}", local_fname);
        local_vi.Load(local_fname);


        RemoteIniFile remote_vi = AppLoader.remote_version_info = new RemoteIniFile();        
        remote_vi.Load(Config.ShareAssetPath, pi.config);

        string dat_name = "GameBase.dll.gz";

		string base_type_name = "BaseMain";
        string dll_name = "GameBase.dll";

        // If BaseMain already resolves, no assembly is loaded and that type is started directly.
        Type base_type = Type.GetType(base_type_name);
        if (base_type == null)
        {
            string symbol_name = dll_name + ".mdb";

            DataFile df = new DataFile();
            Action on_init_ok = null;
            string save_dll_version = null;

            // Sources are tried in order, and the first hit sets loaded. The editor option reads a
            // working-directory dll with optional .mdb symbols, then a dll in the local save path
            // is tried (setting App.is_dbg_base), and last the compressed GameBase.dll.gz.
            bool loaded = false;

            //　编辑器里使用不同的Base版本            
            if (!loaded && Application.isEditor  && App.config.use_local_dll_base	
                &&	File.Exists(dll_name))
			{
                Log.LogInfo("load editor dll: {0}", dll_name);
				byte[] bytes = File.ReadAllBytes(dll_name); 
				df.AddData(dll_name, bytes);
                if (File.Exists(symbol_name))
                {
                    Log.LogInfo("load editor symbol: {0}", symbol_name);
                    bytes = File.ReadAllBytes(symbol_name);
                    df.AddData(symbol_name, bytes);
                }

				loaded = true;
			}

            // 正式版的情况，读取纪录在案的　profile 下载后的 gamebase
            if ( !loaded )
            {
                string fname = Path.Combine (App.GetLocalSavePath(), dll_name);
                if ( File.Exists (fname) )
                {
                    Log.LogInfo("load local-profile dll: {0}", fname);                    
                    byte[] bytes = File.ReadAllBytes (fname);
                    df.AddData (dll_name, bytes);
                    loaded = true;
                    App.is_dbg_base = true;
                }
            }
            
            // 来压缩包中读取GameBase.dll
            if ( !loaded )
            {
                byte[] bytes = null;
                string remote_version_num = remote_vi.GetDllVer();
                string local_version_num = local_vi.GetDllVer();
                // The cached archive is reused only when the locally recorded dll version is
                // non-null and equals the remote one; otherwise a versioned URL is downloaded.
                string local_dat_fname = Path.Combine(local_path, dat_name);

                Log.LogInfo("use www, remote_version:{0}, local_version:{1}, dat_fname:{2}", remote_version_num, local_version_num, dat_name);
                // 从本地读取
	            if (File.Exists(local_dat_fname) && local_version_num != null && local_version_num == remote_version_num) 
                {
                    Log.LogInfo("load local dat:{0}", local_dat_fname);
                    bytes = File.ReadAllBytes(local_dat_fname);
		        }
                else
                {
                    string remote_path = Config.ShareAssetbundlesUrl;
                    string rel_pathname = "share_data/plugins/" + dat_name;
                    string url = WWWLoaderEx.GetVersionedUrl(remote_path, rel_pathname, remote_version_num);

                    WWWLoaderEx www = new WWWLoaderEx(url, 0, model.platform.res_ip);
                    www.max_retry = 2;
                    www.time_out = 5;
                    Log.LogInfo("load remote dat:{0}", url);

                    while (!www.IsDone)
                    {
                        yield return null;
                    }
                    
                    if (www.HasError)
                    {
                        // Handled as for the platform list: a user message with the client time, a
                        // report with path and IP, and a retry prompt.
                        string ip = GetIPByUrl(url);
                        string client_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        App.DefaultErrorMessage = LocalLang.GetLang("stat_check_net_failed", client_time);
                        String error_info = "load www failed:" + rel_pathname + " IP:" + ip;
                         AppLoader.ShowLoadError(StartGetPlatformInfo);
                         ReportNetError(error_info, client_time);
                        www.Dispose();
                        yield break;
                    }

                    bytes = www.Bytes;
                    www.Dispose();

                    // Writing the archive and its version is deferred to on_init_ok, which runs
                    // only after the assembly and BaseMain load, so a download that fails to load
                    // is not cached.
                    on_init_ok = () =>
                        {
                            Log.LogInfo("save lcoal dat, fname:{0}", local_dat_fname);
                            ZipUtils.DecompressFast(bytes);
                            File.WriteAllBytes(local_dat_fname, bytes);

                            local_vi.SetDllVer(remote_version_num);
                        };
                }

                try
                {
                    // Both decompression steps must succeed; any exception stops loading with a
                    // status line.
                    bytes = ZipUtils.DecompressFast(bytes);
                    df.AddData(dll_name, ZipUtils.Decompress(bytes));
                }
                catch (Exception)
                {
                    SetLoadingStatus("Decompress GameBase Failed!");
                    yield break;
                }

                // Recorded for both the cached and the downloaded archive, and written back only
                // after the type loads.
                save_dll_version = remote_version_num;
                loaded = true;
            }

			Log.LogInfo("load assembly");
            SetLoadingStatus(LocalLang.GetLang("stat_init_gamebase"));

            try
            {
                // The recorded dll version is set to "0" before loading and restored below only on
                // success, so a failed load leaves "0" recorded. A write failure stops here with
                // an IO error message.
                local_vi.SetDllVer("0");
            }
            catch (Exception e)
            {
                HandleIOError(local_vi.Pathname, false, e);                
                yield break;
            }

            Assembly asm = null;
            try
            {
                byte[] bytes_asm = df.GetData(dll_name);
                byte[] bytes_symbol = df.GetData(symbol_name);
                asm = Assembly.Load(bytes_asm, bytes_symbol);                
                base_type = asm.GetType(base_type_name);
            }
            catch (Exception e)
            {                
                Log.LogError(e.Message);
            }


            // Load exceptions are only logged; a missing type after any failure halts with a
            // status line.
            if (base_type == null)
            {
                SetLoadingStatus("Cant load type:" + base_type_name);
                yield break;
            }
            
            if ( save_dll_version != null )
            {
                local_vi.SetDllVer(save_dll_version);
            }

            if ( on_init_ok != null )
            {
                on_init_ok();
                on_init_ok = null;
            }

        }

        yield return Task.Call(_StartGameBase(base_type));
    }

    IEnumerator _StartGameBase(Type base_type)
    {      
        SetLoadingStatus(LocalLang.GetLang("stat_run_gamebase"));

        Log.LogInfo("start gamebase");

        try
        {
            // A type not implementing IGamePlugin yields null, and the Start call then throws.
            // Like any exception from Start, it is logged and shown as the status.
            IGamePlugin gamebase = Activator.CreateInstance (base_type) as IGamePlugin;
            gamebase.Start ();
        }
        catch (Exception e)
        {
            Log.LogError(e.ToString());
            SetLoadingStatus("运行 GameBase 失败:" + e.Message);
        }        

        yield break;
    }

    void HandleIOError(string fname, bool is_read, Exception e)
    {
        string txt = LocalLang.GetLang("err_io", fname, e.Message);
        SetLoadingStatus(txt);
    }

    public IEnumerator _LoadPlatformConfig(PlatformInfo pi)
    {
        // Cleared first so that the caller can detect failure by pi.config being null.
        pi.config = null;
        pi.config_time = 0;        
        LoadPlatformConfigError = null;
        string config_str = pi.config_str;
        
        // With Config.use_local_res_url, config_str is ignored and the server config is always
        // fetched.
        if (Config.use_local_res_url)
        {
            config_str = null;
        }

        if (string.IsNullOrEmpty(config_str))
        {
            if ( !App.is_test_169 )
            {
                Log.LogError("平台信息中缺少 config_str 字段");
            }
			
            string cfg_url = Config.ServerVersionConfigUrl;
            cfg_url = WWWLoader.GetVersionedUrl(cfg_url);
            WWWLoaderEx loader = new WWWLoaderEx(cfg_url, 0, model.platform.res_ip);
            loader.max_retry = 3;
            Log.LogInfo("load config, url:{0}", cfg_url);
            while (!loader.IsDone)
            {
                yield return null;
            }
            // This prompt has no retry callback; _EnterPlatform then sees the null config and
            // shows a second prompt that can restart the chain.
            if (loader.HasError)
            {
                LoadPlatformConfigError = "cant load config_str: " + loader.Error;
                App.DefaultErrorMessage = LoadPlatformConfigError;
                AppLoader.ShowLoadError(null);
                loader.Dispose();
                yield break;
            }

            config_str = loader.Text;
            loader.Dispose();
        }

        // Parsed as INI key/value pairs; config_time records the load moment in seconds since
        // startup.
        Dictionary<string, string> config = TextParser.ParseIni(config_str);
        Log.LogInfo("_LoadPlatformConfig, count:{0}, text:\n{1}", config.Count, config_str);
        pi.config = config;
        pi.config_time = Time.realtimeSinceStartup;
    }

    public String LoadPlatformConfigError
    {
        get;
        private set;
    }

    /// <summary>
    /// One queued error report: target URL, form fields, and a callback run only after a successful
    /// send.
    /// </summary>
    class ReportInfo
    {
        public string url;
        public Hashtable data;
        public Action callback;
    }

    private Queue<ReportInfo> _rep_list;
    private Task _rep_task;

    /// <summary>
    /// Reports are skipped in the editor and when the SDK platform info has no report_url.
    /// Otherwise they are queued, and the single sender coroutine is started if it is not already
    /// running.
    /// </summary>
    public void ReportNetError(string msg, string time, Action callback = null)
    {
        if (UnityEngine.Application.isEditor)
            return;

        if (_rep_list == null)
        {
            _rep_list = new Queue<ReportInfo>();
        }

        if (_rep_task == null)
        {
            _rep_task = new Task(true);
        }


        Hashtable ht = new Hashtable();
        ht.Add("phase_idx", 24);
        ht.Add("phase", "ErrorInfo");
        ht.Add("type", "Error");
        ht.Add("guid", SystemInfo.deviceUniqueIdentifier);
        ht.Add("content", msg);
        ht.Add("client_time", time);

        var report_url = string.Empty;
        var plat_info = App.sdk.GetPlatformInfo();
        if (plat_info != null)
        {
            report_url = plat_info.report_url;
        }
        if (string.IsNullOrEmpty(report_url))
        {
            return;
        }
        ReportInfo info = new ReportInfo()
        {
            url = report_url,
            data = ht,
            callback = callback,
        };

        _rep_list.Enqueue(info);

        if (!_rep_task.IsRunning)
        {
            _rep_task.Start(_SendReports());
        }
    }

    /// <summary>
    /// Sends queued reports one after another as form posts, leaving null values out of the form. A
    /// failed send stops the loop and leaves later reports queued until the next ReportNetError
    /// starts it again.
    /// </summary>
    IEnumerator _SendReports()
    {
        while (_rep_list.Count > 0)
        {
            ReportInfo info = _rep_list.Dequeue();
            WWWForm form = new WWWForm();

            foreach (DictionaryEntry e in info.data)
            {
                if (e.Value != null)
                    form.AddField(e.Key.ToString(), e.Value.ToString());
            }

            WWWLoaderEx loader = new WWWLoaderEx(info.url, null, form);

            while (!loader.IsDone) yield return null;
            loader.Dispose();

            if (loader.HasError)
            {
                Log.LogError("send report failed!");
                yield break;
            }

            if (info.callback != null)
            {
                info.callback();
            }


            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("SendReport:");
            foreach (DictionaryEntry e in info.data)
            {
                sb.AppendFormat("{0}={1}, ", e.Key, e.Value);
            }

            Log.LogInfo(sb.ToString());
        }
    }
}
