using UnityEngine;
using System;


namespace solbemex
{
	[Serializable]
	public class ItemInfo
	{
		public String name; // ex: "creature"
		public Mesh mesh = null; // ex  creature.fbx
		public NodeInfo[] node_list = null;

		/// <summary>
		/// Unity skips this field when saving, so it is null after loading.
		/// </summary>
		[NonSerialized]
		public object ext = null; // Don't remove. It is used in runtime.
	}

}
