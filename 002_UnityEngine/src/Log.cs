using System;
using System.IO;

/// <summary>
/// The project's logger. Lines go to the console and, after EnableLog2File, also to a file.
/// It never goes through UnityEngine.Debug, so MyExpception.OnLogCallback can write here without
/// recursing. fmt is formatted only when args are given, so ready-made text may hold braces.
/// </summary>
public static class Log
{
	#region attributes

	public static bool				Enable							= true;
	public static bool				EnableGameState					= true;
	public static bool				EnableNetLog					= true;

	private static StreamWriter		_file							= null;

	#endregion

	#region functions

	/// <summary>
	/// Appends to dir/game.log from now on. A second call switches to the new folder.
	/// </summary>
	public static void EnableLog2File(string dir)
	{
		if (_file != null) {
			_file.Dispose();
		}
		_file = new StreamWriter(Path.Combine(dir, "game.log"), true);
		_file.AutoFlush = true;
	}

	// Info and GameState follow their switches; errors and warnings are always written.
	public static void LogInfo(string fmt, params object[] args)
	{
		if (Enable) {
			Write("I", fmt, args);
		}
	}

	public static void LogGameState(string fmt, params object[] args)
	{
		if (EnableGameState) {
			Write("S", fmt, args);
		}
	}

	// UI traces follow the Enable switch too.
	public static void LogUI(string fmt, params object[] args)
	{
		if (Enable) {
			Write("U", fmt, args);
		}
	}

	public static void LogWarning(string fmt, params object[] args)
	{
		Write("W", fmt, args);
	}

	public static void LogError(string fmt, params object[] args)
	{
		Write("E", fmt, args);
	}

	private static void Write(string level, string fmt, object[] args)
	{
		string msg = args != null && args.Length > 0 ? string.Format(fmt, args) : fmt;
		string line = DateTime.Now.ToString("HH:mm:ss.fff") + " [" + level + "] " + msg;
		Console.WriteLine(line);
		if (_file != null) {
			_file.WriteLine(line);
		}
	}

	#endregion
}
