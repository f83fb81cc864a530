// Stand-in for Unity UI's HorizontalOrVerticalLayoutGroup as the game's fork has it: one class for both directions (IsHorz),
// children one after another along that axis, with hooks around the pass (OnPrepCalculateLayout, PrepLayout, PostLayout)
// and an overridable placing of each child (SetChildAlongAxis by index).
namespace UnityEngine.UI
{
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField] protected float m_Spacing = 0;

		public float spacing { get { return m_Spacing; } set { m_Spacing = value; SetDirty(); } }
		public virtual bool IsHorz { get { return true; } }

		// Along the group's axis: padding, the children's best sizes and the spacing between them; across: padding and the largest child.
		public override void CalculateLayout(int axis, out float size, out float flexible)
		{
			OnPrepCalculateLayout(axis);
			var children = state.GetChildrenLayout();
			bool along = (axis == 0) == IsHorz;
			size = 0;
			for (int i = 0; i < children.Count; i++)
			{
				float s = children[i].GetBestSize(axis);
				size = along ? size + s : Mathf.Max(size, s);
			}
			if (along && children.Count > 1) size += m_Spacing * (children.Count - 1);
			size += axis == 0 ? padding.left + padding.right : padding.top + padding.bottom;
			flexible = 0;
		}

		// Each child gets its best size, from the top-left inside the padding; x first (after PrepLayout), then y (then PostLayout).
		public override void SetChildrenLayout(int axis)
		{
			if (axis == 0) PrepLayout();
			var children = state.GetChildrenLayout();
			bool along = (axis == 0) == IsHorz;
			float pos = axis == 0 ? padding.left : padding.top;
			for (int i = 0; i < children.Count; i++)
			{
				float s = children[i].GetBestSize(axis);
				SetChildAlongAxis(i, children[i].rectTransform, axis, pos, s);
				if (along) pos += s + m_Spacing;
			}
			if (axis == 1) PostLayout();
		}

		protected virtual void OnPrepCalculateLayout(int axis) { }
		protected virtual void PrepLayout() { }
		protected virtual void PostLayout() { }

		// Anchors the child at the parent's top-left on that axis; pos is the distance of its near edge from there.
		protected virtual void SetChildAlongAxis(int index, RectTransform rect, int axis, float pos, float size)
		{
			var a = rect.anchorMin; a[axis] = 1 - axis; rect.anchorMin = a;
			a = rect.anchorMax; a[axis] = 1 - axis; rect.anchorMax = a;
			rect.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
			var p = rect.anchoredPosition;
			p[axis] = axis == 0 ? pos + size * rect.pivot.x : -pos - size * (1 - rect.pivot.y);
			rect.anchoredPosition = p;
		}

		protected virtual void SetChildAlongAxis_SizeOnly(int index, RectTransform rect, int axis, float size)
		{
			rect.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
		}
	}
}
