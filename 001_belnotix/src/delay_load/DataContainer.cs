/*
 * Serializable record of a type string, JSON text, parallel name, index and object arrays, and an
 * unsaved runtime object.
 */
using UnityEngine;

namespace delay_load {
	[System.Serializable]
	public class DataContainer {
		public string type;
		public string json_str;
		public string[] name_arr;
		public int[] idx_arr;
		public Object[] obj_arr;
		/// <summary>
		/// Unity does not serialize this field, so it holds a value only while the program runs.
		/// </summary>
		[System.NonSerialized]
		public System.Object runtime_obj;
	}
}
