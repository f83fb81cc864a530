/*
 * Caps the screen width at MAX_SCREEN_WIDTH and scales the height to keep the aspect ratio, so
 * 2560x1440 becomes 1920x1080. Narrower screens are left untouched, and any exception is ignored.
 */
using UnityEngine;

public static class ScreenUtils
{
	public static int MAX_SCREEN_WIDTH = 1920;
	
	static int _now_width = 0;
	static int _now_height = 0;

	public static void OptimizeResolution()
	{
		try
		{
			int w = MAX_SCREEN_WIDTH;
			if(w >= Screen.width)
				return;
			
			float times = (float)w/Screen.width;
			if(times>1)
			{
				times = 1;
			}
			
			int h = Mathf.RoundToInt(Screen.height*times);
			
			_now_width = w; 
			_now_height = h;
			
            Screen.SetResolution(w, h, true);

			Log.LogInfo("[ScreenUtils.OptimizeResolution] screen:{0},{1}, ori:{2},{3}", w,h, Screen.width, Screen.height);
		}
		catch(System.Exception)
		{
		}
	}	
}
