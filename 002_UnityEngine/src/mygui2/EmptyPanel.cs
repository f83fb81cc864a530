/*
 * Provides an IPanel whose every property reports null, zero, false or a fixed enum value, and
 * whose click and back handlers do nothing. PanelInfoBehaviour attaches a PanelInfo to a
 * GameObject, at most one per object.
 */
using UnityEngine;

namespace mygui2
{
	class EmptyPanel : IPanel
	{
		public EmptyPanel()
		{
		}
		public PanelInfo info { get { return null; } }
		public int depth { get { return 0; } }
		public int thickness { get { return 0; } }
		public bool ignore_hide_ui { get { return false; } }
		public bool mouseEnabled { get { return false; } }

		public bool useNewResolution { get { return false; } }
		public ShowMode showMode { get { return ShowMode.Effect; } }
		public HideFlag hideFlag	{ get { return HideFlag.None; } }

		public float hideAlpha { get { return 0f; } }
		public float selfAlpha { get { return 0f; } }

		public void OnClickBelow(string btn_id)
		{
		}

		public bool OnPressBack()
		{
			return false;
		}
	}

	[DisallowMultipleComponent]
	public class PanelInfoBehaviour : MonoBehaviour
	{
		public PanelInfo info;
	}
}
