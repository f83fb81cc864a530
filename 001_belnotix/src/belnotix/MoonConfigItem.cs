/*
 * Serializable day-and-order setting that CopyFrom overwrites field by field from a seed item.
 */
using UnityEngine;
using System;

namespace belnotix
{
	[Serializable]
	public class MoonConfigItem
	{
		[Range(1,31)]
		public int day;
		public int tex_order_by=0;

		public void CopyFrom(MoonConfigItem seed)
		{
			day = seed.day;
			tex_order_by = seed.tex_order_by;
		}
	}
}
