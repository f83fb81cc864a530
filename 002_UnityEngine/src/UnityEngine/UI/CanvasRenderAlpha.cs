/*
 * Copies alpha onto the CanvasRenderer whenever an animation applies properties, fetching the
 * renderer on first use.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer))]
	public class CanvasRenderAlpha : UIBehaviour
	{
		CanvasRenderer _render;

		[Range(0f, 1f)]
		public float alpha = 1f;

		protected override void OnDidApplyAnimationProperties()
		{
			UpdateAlpha();
		}
		
		void UpdateAlpha()
		{
			if (_render == null)
			{
				_render = GetComponent<CanvasRenderer>();
			}
			_render.SetAlpha(alpha);
		}
	}
}
