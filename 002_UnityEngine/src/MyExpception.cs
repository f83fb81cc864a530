using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Central exception sink. HandleException returns true for "handled, don't rethrow".
/// </summary>
public static class MyExpception
{
	public static bool HandleException(Exception e)
	{
		Log.LogError(e.ToString());
		return true;
	}

	/// <summary>
	/// Hooked to Application.logMessageReceived. Unity errors, exceptions and failed asserts go to
	/// the log file through Log; it must never call Debug.*, which would call back here.
	/// </summary>
	public static void OnLogCallback(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) {
			Log.LogError("Unity {0}: {1}\n{2}", type, condition, stackTrace);
		}
	}

	/// <summary>
	/// The caller's stack, skip frames above it left out, at most count frames, one per line.
	/// </summary>
	public static string GetFramesDesc(int skip, int count)
	{
		StackTrace st = new StackTrace(skip + 1, false);
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < st.FrameCount && i < count; i++) {
			MethodBase m = st.GetFrame(i).GetMethod();
			if (m != null) {
				sb.Append(m.DeclaringType != null ? m.DeclaringType.Name : "?").Append('.').Append(m.Name).Append('\n');
			}
		}
		return sb.ToString();
	}
}
