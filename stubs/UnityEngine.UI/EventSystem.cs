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
		[SerializeField] int m_DragThreshold;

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

		// The hits of every live raycaster at the pointer, the first one the pointer meets first: by raycaster priority
		// (lower first), then nearer, then drawn later (higher depth), then the order they were found.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			var raycasters = RaycasterManager.GetRaycasters();
			raycasters.RemoveAll(r => r == null);
			foreach (var r in raycasters.ToArray())
				if (r.IsActive()) r.Raycast(eventData, raycastResults);
			raycastResults.Sort((a, b) =>
			{
				int c = a.module.priority.CompareTo(b.module.priority);
				if (c == 0) c = a.distance.CompareTo(b.distance);
				if (c == 0) c = b.depth.CompareTo(a.depth);
				return c != 0 ? c : a.index.CompareTo(b.index);
			});
		}

		// A left click at a screen point, delivered as the event system would to the first object the raycast meets
		// (nothing when that object's raycaster can't take input, e.g. a modal panel still fading in): the game's
		// pointer-down hook, pointer down to the first down handler from it up its parents (or, without one, the click
		// handler becomes the press object), pointer up to the press object, pointer click to the first click handler.
		// Returns the object hit, or null.
		public GameObject Click(Vector2 screenPosition)
		{
			var data = new PointerEventData(this) { button = PointerEventData.InputButton.Left, position = screenPosition };
			var hits = new List<RaycastResult>();
			RaycastAll(data, hits);
			if (hits.Count == 0 || !hits[0].module.can_input) return null;
			var target = hits[0].gameObject;
			data.pointerPressRaycast = hits[0];
			PointerInputModule.FirePointerDown(target);
			var press = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
			if (press == null) press = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.Execute(ExecuteEvents.GetEventHandler<IPointerClickHandler>(target), data, ExecuteEvents.pointerClickHandler);
			return target;
		}

		// The host's click on an object: a click at the centre of its rect, which reaches whatever lies on top there.
		public GameObject Click(GameObject target)
		{
			var raycaster = target.GetComponentInParentEx<BaseRaycaster>();
			return Click(ScreenCentre(target.transform as RectTransform, raycaster != null ? raycaster.eventCamera : null));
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
