// Stand-ins for Unity UI's LayoutGroup, LayoutElement and Mask as the game's fork uses them: each registers itself on its UIState, which drives the layout.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// Base of the game's layout groups: UIState asks it for the content size and to place the children.
	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField] protected RectOffset m_Padding = new RectOffset();

		public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }

		// Asks for a layout pass of this group's layout root.
		public void SetDirty() { SetLayoutDirty(); }

		protected override void OnInitState() { state.group = this; }
		protected override void OnEnable() { base.OnEnable(); SetLayoutDirty(); }
		protected override void OnDisable() { SetLayoutDirty(); base.OnDisable(); }

		// Size along the axis (0 x, 1 y) the children need, and the flexible share; a negative size means none.
		public abstract void CalculateLayout(int axis, out float size, out float flexible);
		public abstract void SetChildrenLayout(int axis);
	}

	// Overrides the size UIState computed for its element: a value below 0 keeps what was computed.
	public class LayoutElement : UIBehaviour
	{
		[SerializeField] float m_MinWidth = -1, m_MinHeight = -1;
		[SerializeField] float m_PreferredWidth = -1, m_PreferredHeight = -1;
		[SerializeField] float m_FlexibleWidth = -1, m_FlexibleHeight = -1;

		protected override void OnInitState() { state.element = this; }
		protected override void OnEnable() { base.OnEnable(); SetLayoutDirty(); }
		protected override void OnDisable() { SetLayoutDirty(); base.OnDisable(); }

		public float GetFlexibleWidth(float flexible) { return m_FlexibleWidth >= 0 ? m_FlexibleWidth : flexible; }
		public float GetFlexibleHeight(float flexible) { return m_FlexibleHeight >= 0 ? m_FlexibleHeight : flexible; }
		public float GetBestWidth(float best) { return Best(best, m_PreferredWidth, m_MinWidth); }
		public float GetBestHeight(float best) { return Best(best, m_PreferredHeight, m_MinHeight); }

		static float Best(float best, float preferred, float min)
		{
			if (preferred >= 0) best = preferred;
			return min >= 0 && best < min ? min : best;
		}
	}

	public class Mask : UIBehaviour, IMask
	{
		protected override void OnInitState() { state.mask = this; }

		public virtual bool MaskEnabled() { return IsActive(); }
	}
}
