/// <summary>
/// Environment switches. DebugCode turns on the debug logs of the UI code (ScrollRect's EditorLogMini).
/// </summary>
public static class CosmosEnv
{
	public static bool DebugCode = false;
}
