// Stand-ins for Unity's EventSystems event data and delivery: IEventSystemHandler, BaseEventData, PointerEventData, RaycastResult, ExecuteEvents.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}

		// The base keeps nothing per event; UIEventData clears its own fields.
		public virtual void Reset() { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public BaseRaycaster module;
		public int depth;
		public int index;
		public float distance;
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public InputButton button { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public bool eligibleForClick { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public Vector3 worldPosition { get; set; }
		public Vector3 worldNormal { get; set; }
		// What an input module fills in for a drag and a wheel turn: the axes the drag moved along, the wheel's turn.
		[Flags] public enum DragFlags { Horizontal = 1, Vertical = 2 }
		public DragFlags drag_flags { get; set; }
		public Vector2 scrollDelta { get; set; }

		// The camera of the raycaster that found the pressed object (null for an overlay canvas).
		public Camera pressEventCamera
		{
			get { return pointerPressRaycast.module != null ? pointerPressRaycast.module.eventCamera : null; }
		}
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T>(T handler, BaseEventData eventData);

		static T Validate<T>(BaseEventData data) where T : class
		{
			var d = data as T;
			if (d == null) throw new ArgumentException("Invalid type: " + data.GetType() + " passed to event expecting " + typeof(T));
			return d;
		}

		public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown(Validate<PointerEventData>(d));
		public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp(Validate<PointerEventData>(d));
		public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick(Validate<PointerEventData>(d));
		public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter(Validate<PointerEventData>(d));
		public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag(Validate<PointerEventData>(d));
		public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag(Validate<PointerEventData>(d));
		public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag(Validate<PointerEventData>(d));
		public static readonly EventFunction<IDropHandler> dropHandler = (h, d) => h.OnDrop(Validate<PointerEventData>(d));
		public static readonly EventFunction<ISubmitHandler> submitHandler = (h, d) => h.OnSubmit(d);

		static bool IsHandler<T>(Component c) where T : IEventSystemHandler
		{
			var b = c as Behaviour;
			return c is T && (b == null || b.isActiveAndEnabled);
		}

		// Calls the T handlers among the enabled components of target; an exception in one is logged and the others still run.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null) return false;
			var handlers = new List<Component>();
			foreach (var c in target.GetComponents<Component>())
				if (IsHandler<T>(c)) handlers.Add(c);
			foreach (var c in handlers)
			{
				try { functor((T)(object)c, eventData); }
				catch (Exception e) { Debug.LogException(e); }
			}
			return handlers.Count > 0;
		}

		// From root up its parents, the first object that handles T gets the event; it is returned (null if none).
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			var go = GetEventHandler<T>(root);
			if (go != null) Execute(go, eventData, callbackFunction);
			return go;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
		{
			foreach (var c in go.GetComponents<Component>())
				if (IsHandler<T>(c)) return true;
			return false;
		}

		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (var t = root != null ? root.transform : null; t != null; t = t.parent)
				if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
			return null;
		}
	}
}
