// Stand-ins for Unity UI's MaskableGraphic, RectMask2D and IndexedSet: a RectMask2D registers with the game's ClipperRegistry and, on Cull, culls the maskable graphics below it that lie outside the intersection of its own and its parent masks' rects.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI.Collections;

namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
	}

	public class RectMask2D : UIBehaviour, IClipper
	{
		readonly List<RectMask2D> m_Masks = new List<RectMask2D>();

		// The mask's rect in the space of the root canvas (world space when there is no canvas).
		public Rect canvasRect { get { return CanvasRect(transform as RectTransform); } }

		protected override void OnEnable()
		{
			base.OnEnable();
			ClipperRegistry.Register(this);
		}

		protected override void OnDisable()
		{
			ClipperRegistry.Unregister(this);
			base.OnDisable();
		}

		public void PerformClipping()
		{
			m_Masks.Clear();
			for (var t = transform; t != null; t = t.parent)
			{
				var m = t.GetComponent<RectMask2D>();
				if (m != null && m.IsActive()) m_Masks.Add(m);
			}
			bool valid;
			var clip = Clipping.FindCullAndClipWorldRect(m_Masks, out valid);
			foreach (var g in GetComponentsInChildren<MaskableGraphic>())
			{
				var cr = g.canvasRenderer;
				var r = CanvasRect(g.rectTransform);
				cr.cull = !valid || r.xMax <= clip.xMin || r.xMin >= clip.xMax || r.yMax <= clip.yMin || r.yMin >= clip.yMax;
				if (valid) cr.EnableRectClipping(clip);
			}
		}

		static Rect CanvasRect(RectTransform rt)
		{
			var corners = new Vector3[4];
			rt.GetWorldCorners(corners);
			Transform root = null;
			for (var t = rt.parent; t != null; t = t.parent)
				if (t.GetComponent<Canvas>() != null) root = t;
			if (root != null)
				for (int i = 0; i < 4; i++) corners[i] = root.worldToLocalMatrix.MultiplyPoint3x4(corners[i]);
			return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
		}
	}
}

namespace UnityEngine.UI.Collections
{
	// A list without duplicates, with constant-time lookup of what it holds.
	public class IndexedSet<T>
	{
		readonly List<T> m_List = new List<T>();
		readonly HashSet<T> m_Set = new HashSet<T>();

		public int Count { get { return m_List.Count; } }
		public T this[int index] { get { return m_List[index]; } }

		public bool AddUnique(T item)
		{
			if (!m_Set.Add(item)) return false;
			m_List.Add(item);
			return true;
		}

		public bool Remove(T item)
		{
			return m_Set.Remove(item) && m_List.Remove(item);
		}
	}
}
