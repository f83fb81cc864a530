// Stand-in for Unity UI's Selectable as the game's fork has it: pointer state, colour tint on targetGraphic, FireClick broadcasting "Click".
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct SpriteState
	{
		public Sprite highlightedSprite;
		public Sprite pressedSprite;
		public Sprite disabledSprite;
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		/// <summary>
		/// Unity's Transition also has SpriteSwap and Animation; this stub keeps only None and
		/// ColorTint, so spriteState is stored but never shown.
		/// </summary>
		public enum Transition { None, ColorTint }

		protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

		[SerializeField] Transition m_Transition = Transition.ColorTint;
		[SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] SpriteState m_SpriteState;
		[SerializeField] bool m_Interactable = true;
		[SerializeField] Graphic m_TargetGraphic;

		bool isPointerInside, isPointerDown;

		protected Selectable() { }

		public Transition transition { get { return m_Transition; } set { m_Transition = value; } }
		public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
		public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; } }
		public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; EvaluateAndTransition(); } }

		// Not interactable when switched off, or when a CanvasGroup above says so (a shown-only copy, ugui_ext.CreateCopy).
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			// Every CanvasGroup up to the root counts here, while Unity stops climbing at a group
			// with ignoreParentGroups set.
			for (var t = transform; t != null; t = t.parent)
			{
				var cg = t.GetComponent<CanvasGroup>();
				if (cg != null && !cg.interactable) return false;
			}
			return true;
		}

		// The settings file: after the base byte, the tint's pressed colour (ColorBlock.Save).
		public override void Save(IResourceSaverEx saver, System.IO.BinaryWriter bw) { base.Save(saver, bw); m_Colors.Save(bw); }
		public override void Load(IResourceLoaderEx loader, System.IO.BinaryReader br) { base.Load(loader, br); m_Colors.Load(br); }

		// A click made by code; Button and Toggle say what a click does.
		public virtual void MakeClick() { }

		protected void FireClick(PointerEventData eventData)
		{
			var data = GetUIEventData();
			data.item = this;
			data.pointerEventData = eventData;
			FireBroadcastEvent("Click", data);
		}

		protected SelectionState currentSelectionState
		{
			get
			{
				if (!IsInteractable()) return SelectionState.Disabled;
				if (isPointerDown) return SelectionState.Pressed;
				return isPointerInside ? SelectionState.Highlighted : SelectionState.Normal;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			DoStateTransition(currentSelectionState, true);
		}

		protected override void OnDisable()
		{
			isPointerInside = isPointerDown = false;
			DoStateTransition(SelectionState.Normal, true);
			base.OnDisable();
		}

		// Only the colour tint is played: the state's colour times the multiplier goes to targetGraphic.
		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			if (m_Transition != Transition.ColorTint || m_TargetGraphic == null) return;
			Color c;
			switch (state)
			{
				case SelectionState.Highlighted: c = m_Colors.highlightedColor; break;
				case SelectionState.Pressed: c = m_Colors.pressedColor; break;
				case SelectionState.Disabled: c = m_Colors.disabledColor; break;
				default: c = m_Colors.normalColor; break;
			}
			m_TargetGraphic.CrossFadeColor(c * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true);
		}

		void EvaluateAndTransition()
		{
			if (IsActive()) DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			// Unity's OnPointerDown also gives the object selection through the EventSystem when
			// it is interactable; this stub only records the press.
			if (eventData.button != PointerEventData.InputButton.Left) return;
			isPointerDown = true;
			EvaluateAndTransition();
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			isPointerDown = false;
			EvaluateAndTransition();
		}

		public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; EvaluateAndTransition(); }
		public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; EvaluateAndTransition(); }
	}
}
