/*
 * Gathers every collider touching this object's trigger during the latest physics step, and runs
 * in edit mode as well as play mode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace scenario {
	[ExecuteInEditMode]
	public class BoxBehaviour : MonoBehaviour {
		bool _has_update = false;

		List<Collider> _list = new List<Collider>();

		public List<Collider> GetCurrentList() {
			return _list;
		}

		public bool HasUpdate { get { return _has_update; } }

		/// <summary>
		/// Unity calls FixedUpdate before the physics step's trigger callbacks, so the list is
		/// emptied and then refilled with this step's overlaps.
		/// </summary>
		void FixedUpdate() {
			_list.Clear();
			_has_update = true;
		}
		void OnTriggerStay(Collider other) {
			_list.Add(other);
		}
	}
}
