/*
 * Copies Unity's Time values into static fields once per Update call, so readers see that
 * snapshot; LogFormat prefixes editor log lines with the cached time and App.UpdateCount.
 */
using System.Diagnostics;
using UnityEngine;

public static class AppTime
{
	public static float time;
	public static float deltaTime;
	public static float realtimeSinceStartup;
	public static float unscaledTime;
	public static float unscaledDeltaTime;

	public static void Update()
	{
		time = Time.time;
		deltaTime = Time.deltaTime;
		realtimeSinceStartup = Time.realtimeSinceStartup;
		unscaledTime = Time.unscaledTime;
		unscaledDeltaTime = Time.unscaledDeltaTime;
	}

	/// <summary>
	/// Calls to this method, along with their argument evaluation, are compiled out unless
	/// UNITY_EDITOR is defined.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public static void LogFormat(string fmt, params object[] args)
	{
		string msg = string.Format(fmt, args);
		msg = string.Format("{0:f3}/{1} {2}", time, App.UpdateCount, msg);
		UnityEngine.Debug.Log(msg);
	}

}
