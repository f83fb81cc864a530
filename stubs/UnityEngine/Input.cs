// Stand-in for Unity's keyboard Input: the keys the host holds down (EngineHost.HoldKey).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { A }

	public static class Input
	{
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
	}

	public static partial class EngineHost
	{
		public static void HoldKey(KeyCode key, bool down) { if (down) Input.held.Add(key); else Input.held.Remove(key); }
	}
}
