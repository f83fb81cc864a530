/*
 * Static hub that a single MonoBehaviour drives through Unity's callbacks. InitEngine sets up file
 * logging, resolution, frame rate, saved preferences, config and the full-screen panel. After
 * that, each callback reaches a Fire* method, which does its own bookkeeping and then raises the
 * matching public event. Every Fire* method passes exceptions to MyExpception.HandleException and
 * rethrows only when that returns false. InitEngine must run before any Fire* method, because they
 * read the config, skin and panel it assigns.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class App
{
	#region attributes

	/// <summary>
	/// MyUpdate increments this once per FireUpdate, and MyFixedUpdate increments FixedUpdateCount
	/// once per FireFixedUpdate.
	/// </summary>
	public static int				UpdateCount						= 0;
	public static int				FixedUpdateCount				= 0;
	/// <summary>
	/// IsPause, IsFocus and IsQuit are written by the Fire* handlers before their events are
	/// raised, so subscribers already see the new value.
	/// </summary>
	public static bool				IsPause							= false;
	public static bool				IsFocus;
	public static bool				IsQuit							= false;

	public static bool				NeedDrawVersion					= true;
	public static bool				is_test_169						= false;
	public static bool				is_dbg_base						= false;

	/// <summary>
	/// Each event is null-checked before it is raised, so having no subscribers is a no-op.
	/// LateUpdateEvent2 runs before the canvas rebuild in FireLateUpdate2, and LateUpdateEvent3
	/// runs after it.
	/// </summary>
	public static event				Action UpdateEvent, LateUpdateEvent, LateUpdateEvent2, LateUpdateEvent3, FixedUpdateEvent;

	public static event				Action OnGUIEvent;
	public static event				Action OnGUIEvent2;

	public static event				Action OnAppQuitEvent;
	public static event				Action<bool> OnApplicationFocusEvent;
	public static event				Action<bool> OnApplicationPauseEvent;

	public static string 			DefaultErrorMessage;
	public static string 			DefaultLoadingMessage;
	/// <summary>
	/// While this is true, DrawSystemUI draws the loading text on every GUI pass. Once it is false,
	/// the full-screen panel is hidden if it is still visible.
	/// </summary>
	public static bool 				DefaultLoadingEnabled			= true;
	public static MonoBehaviour		main							= null;
	public static GUISkin			skin							= null;
	public static Config			config							= null;
	public static DefaultSdk		sdk								= null;
	public static FullScreenPanel	full_screen_panel				= null;
	public static bool 				is_debug						= false;
	public static bool 				is_editor						= false;
	public static bool 				is_profile						= false;

	#endregion

	#region MonoBehaviour Functions

	/// <summary>
	/// The log directory is set up before the first LogInfo, so that line already goes to file.
	/// Main must carry a Config component, because config.LoadConfig and UpdateConfig dereference
	/// config without a check.
	/// </summary>
	internal static void InitEngine(MonoBehaviour main, GUISkin skin)
	{
		ScreenUtils.OptimizeResolution();

		string log_dir = GetLocalSavePath("logs");
		Log.EnableLog2File(log_dir);

        Log.LogInfo("InitEngine, IsPause:{0}, IsFocus:{1}", IsPause, IsFocus );

		App.main = main;
		App.skin = skin;

		if (main.useGUILayout) {
			main.useGUILayout = false;
		}
		// Keeping the host GameObject across scene loads keeps the Fire* callbacks running.
		UnityEngine.Object.DontDestroyOnLoad( main.gameObject );
		// FrameTime.StartFrame also receives this rate on every update.
		UnityEngine.Application.targetFrameRate = 30;

        UnityEngine.Application.logMessageReceived += MyExpception.OnLogCallback;

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		GUIScale.UpdateScale( Screen.width, Screen.height );
		// Calling GetLocalSavePath without a directory name creates nothing, so prefs.ini sits
		// directly in persistentDataPath.
		string prefs_path = Path.Combine( GetLocalSavePath(), "prefs.ini" );
		MyPlayerPrefs.Load( prefs_path );

		config = main.GetComponent<Config>();
		sdk = main.GetComponent<DefaultSdk>();

		mygui2.UIChain.Init();
		// With auto update off, canvases are rebuilt only by the explicit PerformUpdate call in
		// FireLateUpdate2.
		CanvasUpdateRegistry.instance.DisableAutoUpdate();

		AppTime.Update();

		// The panel is created once and reused if InitEngine runs again.
		if (full_screen_panel == null) {
			full_screen_panel = new FullScreenPanel();
		}
		full_screen_panel.Show();

		LocalLang.Load();

		config.LoadConfig();
		UpdateConfig();
	}

	public static void HideFullPanel()
	{
		if (full_screen_panel != null) {
			full_screen_panel.Hide();
		}
	}

	/// <summary>
	/// Example: GetLocalSavePath("logs", true) combines persistentDataPath with "logs", creates
	/// that folder if it is missing, and appends '/'. Only '/' is treated as a trailing separator.
	/// </summary>
	public static string GetLocalSavePath(string dir_name = null, bool end_with_separator_char = false)
	{
		string path = Application.persistentDataPath ;
		if( string.IsNullOrEmpty(dir_name) == false ) {
			path = Path.Combine(path, dir_name);
			if (Directory.Exists(path) == false) {
				Directory.CreateDirectory(path);
			}
		}

		bool has = path.EndsWith("/");

		if (end_with_separator_char && has == false) {
			path = path + '/';
		} else if (end_with_separator_char == false && has) {
			// TrimEnd removes every trailing '/', not just one.
			path = path.TrimEnd('/');
		}
		return path;
	}

	/// <summary>
	/// This runs in InitEngine and again every frame from MyUpdate, so a change to the config's log
	/// flags takes effect on the next frame.
	/// </summary>
	public static void UpdateConfig()
	{
		Log.Enable = config.log_enable;
		Log.EnableGameState = config.game_state_log_enable;
		Log.EnableNetLog = config.net_log_enable;

        WWWLoader.EnableLog = config.www_log_enable;
        WWWLoaderEx.EnableInfo = config.www_log_enable;
	}

	/// <summary>
	/// If HandleException returns true, the exception is swallowed and the rest of this frame's
	/// handlers are skipped. Otherwise the bare throw rethrows it with its stack intact.
	/// </summary>
	internal static void FireUpdate()
	{
        try
        {
            MyUpdate();
            if (UpdateEvent != null)
            {
                UpdateEvent();
            }
        }
        catch (Exception e)
        {
            if (MyExpception.HandleException(e))
                return;
            throw;
        }
    }

	internal static void FireFixedUpdate()
	{
        try
        {
            MyFixedUpdate();
            if (FixedUpdateEvent != null)
            {
                FixedUpdateEvent();
            }
        }
        catch (Exception e)
        {
            if (MyExpception.HandleException(e))
                return;
            throw;
        }
    }
	
	internal static void FireLateUpdate()
	{
        try
        {
            if (LateUpdateEvent != null)
            {
                LateUpdateEvent();
            }
        }
        catch (Exception e)
        {
            if (MyExpception.HandleException(e))
                return;
            throw;
        }
    }

	internal static void FireLateUpdate2() {
        try
        {
            if (LateUpdateEvent2 != null)
            {
                LateUpdateEvent2();
            }
            // The canvas rebuild sits between the two late events, so LateUpdateEvent2 changes are
            // rebuilt this frame and LateUpdateEvent3 sees the rebuilt layout.
            CanvasUpdateRegistry.instance.PerformUpdate();
            if (LateUpdateEvent3 != null)
            {
                LateUpdateEvent3();
            }
        }
        catch (Exception e)
        {
            if (MyExpception.HandleException(e))
                return;
            throw;
        }
    }

	internal static void FireOnGUI()
	{
        try
        {
            // Setting the skin at the start of every pass makes all OnGUIEvent handlers draw with
            // the skin passed to InitEngine.
            UnityEngine.GUI.skin = skin;
            if (OnGUIEvent != null)
            {
                OnGUIEvent();
            }
            // System UI is drawn after OnGUIEvent and before OnGUIEvent2, so the second group
            // draws over the loading text and version label.
            DrawSystemUI();
            if (OnGUIEvent2 != null)
            {
                OnGUIEvent2();
            }
        }
        catch (Exception e)
        {
            if (MyExpception.HandleException(e))
                return;
            throw;
        }
    }

	internal static void FireOnApplicationQuit()
	{
		try
		{
			Log.LogInfo("FireOnApplicationQuit");
			IsQuit = true;
			if (OnAppQuitEvent != null)
			{
				OnAppQuitEvent();
			}
		}
		catch (Exception e)
		{
			if (MyExpception.HandleException(e))
				return;
			throw;
		}
	}

	internal static void FireOnApplicationFocus(bool has_focus)
	{
		try
		{
			Log.LogInfo("FireOnApplicationFocus, flag:{0}", has_focus);
			IsFocus = has_focus;
			if (OnApplicationFocusEvent != null)
			{
				OnApplicationFocusEvent(has_focus);
			}
		}
		catch (Exception e)
		{
			if (MyExpception.HandleException(e))
				return;
			throw;
		}
	}

	internal static void FireOnApplicationPause(bool paused)
	{
		try
		{
			Log.LogInfo("FireOnApplicationPause, flag:{0}", paused);
			IsPause = paused;
			if( OnApplicationPauseEvent != null )
			{
				OnApplicationPauseEvent(paused);
			}
		}
		catch (Exception e)
		{
			if (MyExpception.HandleException(e))
				return;
			throw;
		}
	}

	#endregion

	#region private functions

	private static void MyUpdate() 
	{
		UpdateCount++;

		AppTime.Update();
        FrameTime.StartFrame(Application.targetFrameRate);
        MyPlayerPrefs.Save();
        // Tasks receive game time in whole milliseconds. For example, a Time.time of 12.3456 s is
        // truncated to 12345.
        Task.UpdateAll( ( int )(Time.time * 1000) );

		UpdateConfig();
	}

	private static void MyFixedUpdate()
	{
		FixedUpdateCount++;
	}

	/// <summary>
	/// The styles are built lazily on the first draw. Their font size comes from GUIScale.Scale(24)
	/// at that moment and is never recomputed.
	/// </summary>
	private static GUIStyle _loading_style, _loading_shadow_style;
	private static Texture2D _loading_tex;
	private static Texture2D _loading_role;
	private static void	DrawSystemUI() {
		if( App.DefaultLoadingEnabled )
		{
			string str = LocalLang.txt_health_game;
			if( string.IsNullOrEmpty( DefaultLoadingMessage ) == false )
			{
				// Example: with DefaultLoadingMessage "Loading", the label reads "Loading", a
				// newline, then the health text.
				str = DefaultLoadingMessage + "\n" + str;
			}
			if( _loading_style == null )
			{
				_loading_style = new GUIStyle( );
				_loading_style.normal.textColor = Color.white;
				_loading_style.alignment = TextAnchor.LowerCenter;
				_loading_style.fontSize = GUIScale.Scale( 24 );
				_loading_style.wordWrap = true;
				// The shadow is a black copy offset by (1,1). It is drawn first so the white text
				// sits on top of it.
				_loading_shadow_style = new GUIStyle( _loading_style );
				_loading_shadow_style.normal.textColor = Color.black;
				_loading_shadow_style.contentOffset = new Vector2( 1,1 );
			}
			// The rectangle covers the whole screen minus a scaled 20-pixel bottom margin, and
			// LowerCenter anchors the text to its bottom edge.
			UnityEngine.Rect rc = new Rect( 0, 0, Screen.width, Screen.height - GUIScale.Scale(20) );
			GUI.Label( rc, str, _loading_shadow_style );
			GUI.Label( rc, str, _loading_style );
		}else if( full_screen_panel != null && full_screen_panel.Visible ){
			full_screen_panel.Hide();
		}

		if (NeedDrawVersion)
		{
			DrawVersion();
		}
	}

	/// <summary>
	/// A font size of -1 forces a measurement on the first draw. After that, the rectangle is
	/// recomputed only when the label font size changes, so a new screen height or text length
	/// alone keeps the old position.
	/// </summary>
	private static int			_ver_fs							= -1;
	private static Rect			_ver_rc;
	private static void DrawVersion()
	{
		string str = BuilderConfig.GetVersionAndLianYunShort();
		GUIStyle style = skin.label;
		if (_ver_fs != style.fontSize) {
			Vector2 sz = style.CalcSize(new GUIContent(str));
			_ver_fs = style.fontSize;
			_ver_rc = new Rect(0, Screen.height - sz.y, sz.x, sz.y);
		}
		GUI.Label(_ver_rc, str);
	}

	#endregion
}
