/*
 * Pools render textures after release, keyed by size, depth and format, so a later request of the
 * same shape reuses one instead of allocating. A released texture waits three seconds. Update must
 * be called regularly: at most once per second of game time it destroys the textures whose wait
 * has run out.
 */
using UnityEngine;
using System.Collections.Generic;


public static class RenderTextureCache
{
	const float DELAY_DESTROY = 3;
	
	class Info
	{
		public string key;
		public RenderTexture rt;
		public float expire;
	}
	
	static List<Info> _infos = new List<Info>();
	static float _time_update = 0;
	
	static string GetKey(int width, int height, int depth, RenderTextureFormat format)
	{
		// For example, 512, 512, 24 and ARGB32 give "512_512_24_ARGB32".
		return string.Format("{0}_{1}_{2}_{3}", width, height, depth, format);
	}

	static RenderTexture FindTemporary(string key)
	{
		foreach (Info info in _infos)
		{
			if (info.key == key)
			{
				// Removing the match hands the texture back to the caller, and the method returns
				// at once, so the list is not enumerated after the change.
				_infos.Remove(info);
				return info.rt;
			}
		}
		
		return null;
	}
	
	public static void Update()
	{
		if (Time.time < _time_update)
		{
			return;
		}
		
		// Throttles the expiry scan to once per second of Time.time.
		_time_update = Time.time + 1;
		
		// The index moves on only when nothing is removed, because a removal shifts later entries
		// down.
		for (int i = 0; i < _infos.Count; )
		{
			Info info = _infos[i];
			if (Time.time >= info.expire)
			{
				_infos.Remove(info);
				info.rt.DiscardContents();
				GameObject.Destroy(info.rt);
			}
			else
			{
				++i;
			}
		}
	}
	
	public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format)
	{
		string key = GetKey(width, height, depth, format);
		RenderTexture rt = FindTemporary(key);
		if (rt == null)
		{
			rt = new RenderTexture(width, height, depth, format);
		}

		return rt;
	}
	
	public static void ReleaseTemporary(RenderTexture rt)
	{
		if (rt == null)
		{
			return;
		}
		
		Info info = new Info();
		info.key = GetKey(rt.width, rt.height, rt.depth, rt.format);
		info.rt = rt;
		info.expire = Time.time + DELAY_DESTROY;
		
		_infos.Add(info);
	}
}
