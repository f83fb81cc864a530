// Stand-ins for Unity UI's canvas-level classes as the game's fork uses them: CanvasUpdateRegistry (runs UIState's rebuild lists), CanvasScaler, GraphicRaycaster, ICanvasElement, SetPropertyUtility.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface ICanvasElement
	{
		void Rebuild(CanvasUpdate executing);
	}

	public class CanvasUpdateRegistry
	{
		static CanvasUpdateRegistry s_Instance;
		bool m_PerformingLayoutUpdate;

		public static CanvasUpdateRegistry instance
		{
			get { return s_Instance ?? (s_Instance = new CanvasUpdateRegistry()); }
		}

		public static bool IsRebuildingLayout()
		{
			return instance.m_PerformingLayoutUpdate;
		}

		// In Unity this unhooks PerformUpdate from the canvases' pre-render callback. Nothing renders here,
		// so nothing calls PerformUpdate but the game (App.FireLateUpdate2): there is nothing to unhook.
		public void DisableAutoUpdate()
		{
		}

		// Layout roots first, then graphics. Each list is the shared one UIState hands out, so the layout
		// list is finished before the graphic list is asked for.
		public void PerformUpdate()
		{
			m_PerformingLayoutUpdate = true;
			try
			{
				var layout = UIState.GetSortedLayoutRebuildList();
				for (int i = 0; i < layout.Count; i++)
					if (layout[i] != null) layout[i].Rebuild(CanvasUpdate.Layout);
				layout.Clear();
			}
			finally
			{
				m_PerformingLayoutUpdate = false;
			}
			ClipperRegistry.instance.Cull();
			var graphics = UIState.GetGraphicRebuildList();
			for (int i = 0; i < graphics.Count; i++)
				if (graphics[i] != null) graphics[i].Rebuild(CanvasUpdate.PreRender);
			graphics.Clear();
		}
	}

	public static class SetPropertyUtility
	{
		public static bool SetColor(ref Color currentValue, Color newValue)
		{
			return SetStruct(ref currentValue, newValue);
		}

		public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
		{
			if (EqualityComparer<T>.Default.Equals(currentValue, newValue)) return false;
			currentValue = newValue;
			return true;
		}
	}

	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		[SerializeField] Vector2 m_ReferenceResolution;

		public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
	}

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		Canvas m_Canvas;
		int m_Priority = int.MaxValue;
		static readonly List<Graphic> s_Graphics = new List<Graphic>();

		Canvas canvas
		{
			get
			{
				if (m_Canvas == null) m_Canvas = GetComponent<Canvas>();
				return m_Canvas;
			}
		}

		// The panel chain sets it, the top panel lowest (UIChain.UpdateOrders); EventSystem.RaycastAll asks it first.
		public override int priority { get { return m_Priority; } set { m_Priority = value; } }

		public override Camera eventCamera
		{
			get { return canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera; }
		}

		// Every active graphic under this canvas whose rect holds the pointer, topmost (drawn last) first.
		// Never skips a graphic; Default needs something visible (colour alpha above 0); Always always takes it.
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			if (!canvas.enabled) return;
			var cam = eventCamera;
			gameObject.GetComponentsInChildren(false, s_Graphics);
			for (int i = s_Graphics.Count - 1; i >= 0; i--)
			{
				var g = s_Graphics[i];
				if (!g.IsActive() || g.raycastType == RaycastType.Never) continue;
				if (g.raycastType == RaycastType.Default && g.color.a <= 0f) continue;
				Vector2 local;
				var rt = g.rectTransform;
				if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, cam, out local) || !rt.rect.Contains(local))
					continue;
				resultAppendList.Add(new RaycastResult { gameObject = g.gameObject, module = this, depth = i, index = resultAppendList.Count });
			}
			s_Graphics.Clear();
		}
	}
}
