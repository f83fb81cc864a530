// Stand-in for Unity's Transform/RectTransform hierarchy (parent, siblings, paths, translation-only positions, rotations, rect from anchors) and RectTransformUtility.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, System.Collections.IEnumerable
	{
		[NonSerialized] internal Transform m_Parent;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;

		public Transform parent { get { return m_Parent; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		// foreach over a transform walks its direct children.
		public System.Collections.IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public virtual Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		// Turns by angle degrees around axis in the transform's own frame (Space.Self, the one space the game asks for).
		public void Rotate(Vector3 axis, float angle, Space relativeTo) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.localToWorld.MultiplyPoint3x4(localPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}
		// Rotations compose down the hierarchy; they do not move the children's positions.
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		internal Matrix4x4 localToWorld
		{
			get { var m = Matrix4x4.Translate(localPosition); return m_Parent == null ? m : m_Parent.localToWorld * m; }
		}
		public Matrix4x4 worldToLocalMatrix
		{
			get { var m = Matrix4x4.Translate(localPosition * -1); return m_Parent == null ? m : m * m_Parent.worldToLocalMatrix; }
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_Parent) return;
			var go = gameObject;
			var world = position;
			Scene.SendTree(go, "OnBeforeTransformParentChanged");
			if (m_Parent != null) m_Parent.children.Remove(this); else Scene.roots.Remove(go);
			m_Parent = parent;
			if (parent != null) parent.children.Add(this); else if (go.inScene) Scene.roots.Add(go);
			if (worldPositionStays) position = world;
			Scene.Refresh(go);
			Scene.SendTree(go, "OnTransformParentChanged");
		}

		// Kept as set; positions and rects here do not scale with it.
		internal Vector3 m_LocalScale = new Vector3(1, 1, 1);
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }

		public int GetSiblingIndex() { return m_Parent != null ? m_Parent.children.IndexOf(this) : Scene.roots.IndexOf(gameObject); }
		public void SetSiblingIndex(int index)
		{
			if (m_Parent == null)
			{
				Scene.roots.Remove(gameObject);
				Scene.roots.Insert(Math.Max(0, Math.Min(index, Scene.roots.Count)), gameObject);
				return;
			}
			var list = m_Parent.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		// "a/b" path below this transform, inactive children included; null when missing.
		public Transform FindChild(string name)
		{
			Transform cur = this;
			foreach (var part in name.Split('/'))
			{
				Transform next = null;
				foreach (var c in cur.children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}

		// Adding a RectTransform to an object with a plain Transform replaces it in place.
		internal void ReplaceWithRect()
		{
			var go = gameObject;
			var rt = new RectTransform { gameObject = go, m_Parent = m_Parent, children = children };
			rt.m_LocalRotation = m_LocalRotation;
			rt.localPosition = m_LocalPosition;
			if (m_Parent != null) m_Parent.children[m_Parent.children.IndexOf(this)] = rt;
			foreach (var c in children) c.m_Parent = rt;
			go.comps[0] = rt;
			children = new List<Transform>();
			destroyed = true;
		}
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }

		internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);
		internal Vector2 m_AnchoredPosition, m_SizeDelta = new Vector2(100, 100);

		public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
		public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

		public Vector2 offsetMin
		{
			get { return m_AnchoredPosition - Mul(m_SizeDelta, m_Pivot); }
			set { var max = offsetMax; m_SizeDelta = max - value; m_AnchoredPosition = value + Mul(m_SizeDelta, m_Pivot); }
		}
		public Vector2 offsetMax
		{
			get { return m_AnchoredPosition + Mul(m_SizeDelta, Vector2.one - m_Pivot); }
			set { var min = offsetMin; m_SizeDelta = value - min; m_AnchoredPosition = min + Mul(m_SizeDelta, m_Pivot); }
		}

		static Vector2 Mul(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }

		// A root screen-space canvas covers the screen; anything else is sized from its parent's rect and its anchors.
		bool IsScreenCanvas
		{
			get { var c = gameObject.GetComponent<Canvas>(); return c != null && c.isRootCanvas && c.renderMode != RenderMode.WorldSpace; }
		}
		Rect ParentRect
		{
			get { var p = m_Parent as RectTransform; return p != null ? p.rect : new Rect(0, 0, Screen.width, Screen.height); }
		}
		public Rect rect
		{
			get
			{
				Vector2 size = IsScreenCanvas ? new Vector2(Screen.width, Screen.height)
					: Mul(ParentRect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		// The point of the parent rect the anchoredPosition is measured from.
		Vector2 AnchorReference
		{
			get
			{
				var pr = ParentRect;
				var a = m_AnchorMin + Mul(m_AnchorMax - m_AnchorMin, m_Pivot);
				return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
			}
		}
		public override Vector3 localPosition
		{
			get { var p = AnchorReference + m_AnchoredPosition; return new Vector3(p.x, p.y, m_LocalPosition.z); }
			set { m_AnchoredPosition = (Vector2)value - AnchorReference; m_LocalPosition.z = value.z; }
		}

		public enum Edge { Left, Right, Top }

		// Anchors both ends on that edge of the parent, then sets the size and the distance from the edge.
		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int i = edge == Edge.Left || edge == Edge.Right ? 0 : 1;
			bool far = edge == Edge.Right || edge == Edge.Top;
			m_AnchorMin[i] = m_AnchorMax[i] = far ? 1 : 0;
			m_SizeDelta[i] = size;
			m_AnchoredPosition[i] = far ? -inset - size * (1 - m_Pivot[i]) : inset + size * m_Pivot[i];
		}

		public Vector3 anchoredPosition3D
		{
			get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z); }
			set { m_AnchoredPosition = value; m_LocalPosition.z = value.z; }
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			var sd = m_SizeDelta;
			sd[i] = size - ParentRect.size[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
			m_SizeDelta = sd;
		}

		// Bottom-left, top-left, top-right, bottom-right, in world space.
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			var r = rect;
			var m = localToWorld;
			fourCornersArray[0] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0));
			fourCornersArray[1] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax, 0));
			fourCornersArray[2] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0));
			fourCornersArray[3] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin, 0));
		}
	}

	public static class RectTransformUtility
	{
		// Screen pixels are world units here (a root screen canvas spans (0,0)-(width,height)), so the camera is not needed.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = rect.worldToLocalMatrix.MultiplyPoint3x4(screenPoint);
			return true;
		}
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return worldPoint; }
	}
}
