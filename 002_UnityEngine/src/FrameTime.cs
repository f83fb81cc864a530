using System.Diagnostics;

/// <summary>
/// Marks the start of each frame and its time budget (1000 / target fps ms; 0 when the rate is
/// unlimited, i.e. not above 0).
/// </summary>
public static class FrameTime
{
	private static Stopwatch		_clock							= Stopwatch.StartNew();
	private static long				_frame_start_ms;
	private static int				_budget_ms;

	public static void StartFrame(int target_fps)
	{
		_frame_start_ms = _clock.ElapsedMilliseconds;
		_budget_ms = target_fps > 0 ? 1000 / target_fps : 0;
	}
}
