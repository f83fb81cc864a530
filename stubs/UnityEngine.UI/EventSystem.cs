// Stand-ins for Unity's EventSystem, the input modules and RaycasterManager; EventSystem.Click is the host's way to press a UI object (there is no mouse here).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public static class RaycasterManager
	{
		static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();

		public static void AddRaycaster(BaseRaycaster baseRaycaster)
		{
			if (!s_Raycasters.Contains(baseRaycaster)) s_Raycasters.Add(baseRaycaster);
		}

		public static void RemoveRaycasters(BaseRaycaster baseRaycaster)
		{
			s_Raycasters.Remove(baseRaycaster);
		}

		public static List<BaseRaycaster> GetRaycasters()
		{
			return s_Raycasters;
		}
	}

	public abstract class BaseInputModule : UIBehaviour
	{
	}

	public abstract class PointerInputModule : BaseInputModule
	{
		// The game's hook: told the object a pointer went down on, before the object gets the event.
		public static event System.Action<GameObject> OnPointerDownEvent;

		internal static void FirePointerDown(GameObject go)
		{
			if (OnPointerDownEvent != null) OnPointerDownEvent(go);
		}
	}

	public class StandaloneInputModule : PointerInputModule
	{
	}

	public class TouchInputModule : PointerInputModule
	{
	}

	public class EventSystem : UIBehaviour
	{
		[SerializeField] int m_DragThreshold = 5;

		public static EventSystem current { get; set; }

		public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

		protected override void OnEnable()
		{
			base.OnEnable();
			if (current == null) current = this;
		}

		protected override void OnDisable()
		{
			if (current == this) current = null;
			base.OnDisable();
		}

		// A left click on target, delivered as the event system would: pointer down to the first down handler
		// from target up its parents (or, without one, the click handler becomes the press object), pointer up
		// to the press object, pointer click to the first click handler from target up.
		public void Click(GameObject target)
		{
			PointerInputModule.FirePointerDown(target);
			var raycaster = target.GetComponentInParentEx<BaseRaycaster>();
			var data = new PointerEventData(this)
			{
				button = PointerEventData.InputButton.Left,
				pointerPressRaycast = new RaycastResult { gameObject = target, module = raycaster },
			};
			data.position = ScreenCentre(target.transform as RectTransform, data.pressEventCamera);
			var press = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
			if (press == null) press = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			data.pointerPress = press;
			ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.Execute(ExecuteEvents.GetEventHandler<IPointerClickHandler>(target), data, ExecuteEvents.pointerClickHandler);
		}

		static readonly Vector3[] s_Corners = new Vector3[4];

		static Vector2 ScreenCentre(RectTransform rt, Camera cam)
		{
			if (rt == null) return Vector2.zero;
			rt.GetWorldCorners(s_Corners);
			return RectTransformUtility.WorldToScreenPoint(cam, (s_Corners[0] + s_Corners[2]) * 0.5f);
		}
	}
}
