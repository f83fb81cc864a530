using System;

/// <summary>
/// Scales pixel sizes designed for OriScreenWidth x OriScreenHeight to the current screen; the
/// factor keeps the whole design on screen (the smaller of the two axis ratios).
/// </summary>
public static class GUIScale
{
	public static int				OriScreenWidth					= 1280;
	public static int				OriScreenHeight					= 720;

	private static float			_scale							= 1;

	public static void UpdateScale(int w, int h)
	{
		_scale = Math.Min((float)w / OriScreenWidth, (float)h / OriScreenHeight);
	}

	public static int Scale(int v)
	{
		return (int)Math.Round(v * _scale);
	}
}
