// Stand-in for Unity's Application, Screen, SleepTimeout, Time, SystemInfo and Debug: host-set values, a real clock, console logging.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static string persistentDataPath { get; private set; }
		// The StreamingAssets folder beside the Resources folder, as in a Unity project's Assets.
		public static string streamingAssetsPath { get { return System.IO.Path.GetFullPath(System.IO.Path.Combine(Resources.Root, "..", "StreamingAssets")); } }
		public static bool isEditor { get; private set; }
		/// <summary>
		/// Always true here, while Unity gives false in the Editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;

		internal static void Reset(string dataPath, bool editor)
		{
			persistentDataPath = dataPath;
			isEditor = editor;
			targetFrameRate = -1;
			logMessageReceived = null;
		}
		internal static void Raise(string condition, string stackTrace, LogType type)
		{
			var h = logMessageReceived;
			if (h != null) h(condition, stackTrace, type);
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
		public static int sleepTimeout { get; set; }
		/// <summary>
		/// The fullscreen argument is ignored, whereas Unity applies it along with the size.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Time
	{
		static Stopwatch s_Clock = Stopwatch.StartNew();
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }

		internal static void Advance(float dt)
		{
			frameCount++;
			// There is no timeScale here, so scaled and unscaled time advance by the same dt,
			// whereas Unity scales deltaTime and time.
			deltaTime = unscaledDeltaTime = dt;
			time += dt;
			unscaledTime += dt;
		}
		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
			frameCount = 0;
			s_Clock.Restart();
		}
	}

	public static partial class SystemInfo
	{
		// Stable per machine: a hash of the machine name.
		public static string deviceUniqueIdentifier
		{
			get
			{
				var hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}

	// Prints to stdout, then raises Application.logMessageReceived.
	public static class Debug
	{
		static void Write(string msg, LogType type)
		{
			Console.WriteLine(msg);
			string stack = type == LogType.Log || type == LogType.Warning ? "" : new StackTrace(2, true).ToString();
			Application.Raise(msg, stack, type);
		}
		public static void Log(object message) { Write(message == null ? "Null" : message.ToString(), LogType.Log); }
		public static void LogFormat(string format, params object[] args) { Write(string.Format(format, args), LogType.Log); }
		public static void LogWarning(object message) { Write(message == null ? "Null" : message.ToString(), LogType.Warning); }
		public static void LogErrorFormat(string format, params object[] args) { Write(string.Format(format, args), LogType.Error); }
		public static void LogException(Exception exception)
		{
			string msg = exception.GetType().Name + ": " + exception.Message;
			Console.WriteLine(msg);
			Application.Raise(msg, exception.StackTrace ?? "", LogType.Exception);
		}
	}
}
