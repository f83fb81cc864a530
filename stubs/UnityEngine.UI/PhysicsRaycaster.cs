// Stand-in for Unity's PhysicsRaycaster as the game's Physics2DRaycaster derives from it: the camera on the same object and the layer mask it raycasts with.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	[RequireComponent(typeof(Camera))]
	public class PhysicsRaycaster : BaseRaycaster
	{
		[SerializeField] protected int m_EventMask = -1;

		Camera m_EventCamera;

		protected PhysicsRaycaster() { }

		public override Camera eventCamera
		{
			get
			{
				if (m_EventCamera == null) m_EventCamera = GetComponent<Camera>();
				return m_EventCamera;
			}
		}

		// The layers both the camera draws and the raycaster listens to.
		public int finalEventMask
		{
			get { return eventCamera != null ? eventCamera.cullingMask & m_EventMask : -1; }
		}

		// The 3D physics is not here; Physics2DRaycaster overrides this.
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
	}
}
