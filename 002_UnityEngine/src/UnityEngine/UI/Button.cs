/*
 * Extends Selectable with an optional unscaled-time delay before click listeners run, a separate
 * onRepeat event fired by OnPointerRepeat, and saving of the state sprites. Pointer clicks, submit
 * and MakeClick all go through Press, which checks that the button is usable and then calls
 * ClickInvoke at once or from the WaitInvoke coroutine. Clear removes the listeners from both
 * events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
	/// <summary>
	/// Button that's meant to work with mouse or touch-based devices.
	/// </summary>

	[AddComponentMenu("UI/Button", 30)]
	public class Button : Selectable, IEventSystemHandler, IPointerClickHandler, IPointerRepeatHandler, ISubmitHandler, IPropertiesOwner
	{
		[Serializable]
		/// <summary>
		/// Function definition for a button click event.
		/// </summary>
		public class ButtonClickedEvent : UnityEvent
		{}

		// Event delegates triggered on click.
		[FormerlySerializedAs("onClick")]
		[SerializeField]
		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		[FormerlySerializedAs("onRepeat")]
		[SerializeField]
		private ButtonClickedEvent m_OnRepeat = new ButtonClickedEvent();

        /// <summary>
        /// 延时触发
        /// </summary>
        private float m_delayInvokeTime = 0;
        private float _time_next_press;

        /// <summary>
        /// 延时触发
        /// </summary>
        public float DelayInvokeTime
        {
            // Seconds of unscaled time to wait; 0 makes clicks run within the same call.
            set
            {
                m_delayInvokeTime = value;
            }
        }

        protected Button()
		{}

		/// <summary>
		/// Gets or sets the onClick property.
		/// </summary>
		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

        /// <summary>
        /// 循环执行,每帧执行一次
        /// </summary>
		public ButtonClickedEvent onRepeat
		{
			get { return m_OnRepeat; }
			set { m_OnRepeat = value; }
		}

        public override void MakeClick()
        {
            Press(null);
        }

        /// <summary>
        /// eventData is null when reached from MakeClick or OnSubmit, and that null is passed on to
        /// FireClick.
        /// </summary>
        private void Press(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;

            if (m_delayInvokeTime == 0)
            {
                ClickInvoke(eventData);
            }
            else
            {
                // Each press starts its own coroutine, so two presses inside the delay give two
                // invocations.
                StartCoroutine(WaitInvoke(eventData));
            }
        }

        private void ClickInvoke(PointerEventData eventData)
        {
            m_OnClick.Invoke();
            FireClick(eventData);
        }

        private IEnumerator WaitInvoke(PointerEventData eventData)
        {
            // Unscaled time keeps the delay running while timeScale is 0.
            float time_end = Time.unscaledTime + m_delayInvokeTime;
            while (Time.unscaledTime < time_end)
            {
                yield return null;
            }
            ClickInvoke(eventData);
        }

        /// <summary>
        /// Runs onRepeat and broadcasts the Repeat event, without the click delay.
        /// </summary>
        private void Repeat()
        {
            if (!IsActive() || !IsInteractable())
                return;

            m_OnRepeat.Invoke();
            FireBroadcastEvent("Repeat", null);
        }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Only the left button counts; right and middle clicks are ignored.
			if (eventData.button != PointerEventData.InputButton.Left)
				return;

            Press(eventData);
		}

        public void OnPointerRepeat(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            Repeat();
        }

		public virtual void OnSubmit(BaseEventData eventData)
		{
			Press( null );

			// if we get set disabled during the press
			// don't run the coroutine.
			if (!IsActive() || !IsInteractable())
				return;

            // Shows the pressed look, and OnFinishSubmit returns to the current state after the
            // colour fade time.
            DoStateTransition(SelectionState.Pressed, false);
            StartCoroutine(OnFinishSubmit());
		}

        private IEnumerator OnFinishSubmit()
        {
            var fadeTime = colors.fadeDuration;
            var elapsedTime = 0f;

            while (elapsedTime < fadeTime)
            {
                elapsedTime += Time.unscaledDeltaTime;
                yield return null;
            }

            DoStateTransition(currentSelectionState, false);
        }

        #region 属性保存

        /// <summary>
        /// Written only when the Image reports overridden sprites; Dictionary.Add throws if a key
        /// is already present.
        /// </summary>
        public void SaveProperties(Dictionary<string, object> ht)
        {
            var img = GetComponent<Image>();
            if(img && img.IsSpriteOverride)
            {
                var sprites = spriteState;
                ht.Add("pressedSprite", sprites.pressedSprite);
                ht.Add("highlightedSprite", sprites.highlightedSprite);
                ht.Add("disabledSprite", sprites.disabledSprite);
            }
        }

        public void LoadProperties(Dictionary<string, object> ht)
        {
            // Any non-empty dictionary must hold all three keys that SaveProperties writes;
            // SpriteState is a struct, so the modified copy is assigned back.
            if(ht.Count > 0)
            {
                var sprites = spriteState;
                sprites.pressedSprite = (Sprite)ht["pressedSprite"];
                sprites.highlightedSprite = (Sprite)ht["highlightedSprite"];
                sprites.disabledSprite = (Sprite)ht["disabledSprite"];
                spriteState = sprites;
            }
        }

        #endregion


        public override void Clear()
        {
            base.Clear();

            // RemoveAllListeners drops the runtime listeners from both events.
            onClick.RemoveAllListeners();
            onRepeat.RemoveAllListeners();
        }

    }
}
