/*
 * Holds three camera and alpha pairs, then raises a shared static event each time this object's
 * camera finishes rendering.
 */
using UnityEngine;

namespace scenario {
	[ExecuteInEditMode]
	[RequireComponent (typeof(Camera))]
	public class CameraAlphaEffect : MonoBehaviour {
		public Camera camera_1;
		[Range(0f, 1f)]
		public float alpha_1;

		public Camera camera_2;
		[Range(0f, 1f)]
		public float alpha_2;

		public Camera camera_3;
		[Range(0f, 1f)]
		public float alpha_3;

		public static event System.Action<CameraAlphaEffect> OnPostRenderEvent;

		void OnEnable() {
		}

		/// <summary>
		/// Passes itself to subscribers so they can read its camera and alpha fields; nothing is
		/// raised when there are no subscribers.
		/// </summary>
		void OnPostRender() {
			if (OnPostRenderEvent != null) {
				OnPostRenderEvent(this);
			}
		}
	}
}
