/*
 * Implements an on/off UI control that fades up to three graphics to alpha 1 when on and 0 when
 * off, and can belong to a ToggleGroup. Clicks, submits and MakeClick all go through
 * InternalToggle, which calls Set. If there is a group, Set hands the change to it. Otherwise Set
 * runs a cancelable PreChange broadcast for clicks, then SetDirect stores the value, plays the
 * effect and raises events. Save and Load write and read the graphics, a flag for whether the
 * group sits in a parent, and the on state, in the same order.
 */
using System;
using System.IO;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [AddComponentMenu("UI/Toggle", 35)]
    public class Toggle : Selectable, IEventSystemHandler, IPointerClickHandler, ISubmitHandler, ICanvasElement
    {
        /// <summary>
        /// Faded by PlayEffect; any of the three may be unset, and unset ones are skipped.
        /// </summary>
        public Graphic graphic;
        public Graphic graphic2;
        public Graphic graphic3;

        public enum ToggleTransition
        {
            None,
            Fade
        }

        /// <summary>
        /// Raised after each fade request with the new state and the duration in seconds, so other
        /// visuals can follow the same transition.
        /// </summary>
        public event Action<bool, float> OnPlayEffectEvent;

        [SerializeField]
        ToggleGroup m_Group;
        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                // Unregisters from the old group, stores the new one and registers only if active;
                // the graphics then snap to the current state.
                SetToggleGroup(value, true);
                PlayEffect(true);
            }
        }

        /// <summary>
        /// Allow for delegate-based subscriptions, allowing for multiple receivers.
        /// </summary>
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [Tooltip("Is the toggle currently on or off?")]
        [FormerlySerializedAs("m_IsActive")]
        [SerializeField]
        bool m_IsOn;

        /// <summary>
        /// Only matters for clicks: None makes a click change instant, while changes from code are
        /// instant either way.
        /// </summary>
        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        public ToggleEvent onValueChanged = new ToggleEvent();

        protected Toggle() { }

        protected override void OnInitState()
        {
            state.toggle = this;
        }

        public virtual void Rebuild(CanvasUpdate executing)
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Passes false so m_Group is kept; this only re-registers with the serialized group
            // now that the toggle is active.
            SetToggleGroup(m_Group, false);
            PlayEffect(true);
        }

        protected override void OnDisable()
        {
            // Unregisters without clearing m_Group, so a later OnEnable can register with the same
            // group again.
            SetToggleGroup(null, false);
            base.OnDisable();
        }

        void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            // Sometimes IsActive returns false in OnDisable so don't check for it.
            // Rather remove the toggle too often than too little.
            if (m_Group != null)
                m_Group.UnregisterToggle(this);

            // At runtime the group variable should be set but not when calling this method from OnEnable or OnDisable.
            // That's why we use the setMemberValue bool to decide if the actual variable should be set or not.
            if (setMemberValue)
                m_Group = newGroup;

            // Only register to the new group if this Toggle is active.
            if (m_Group != null && IsActive())
                m_Group.RegisterToggle(this);
        }

        /// <summary>
        /// Is the toggle currently on or off?
        /// </summary>
        public bool isOn
        {
            get { return m_IsOn; }
            // Changes from code go through Set with is_click false, so no PreChange broadcast runs
            // and the visual change is instant.
            set { Set(value, false); }
        }

        internal void ClearSelection() {
            // Turns the toggle off without raising onValueChanged or Change, only snapping the
            // graphics.
            m_IsOn = false;
            PlayEffect(true);
        }

        void Set(bool value, bool is_click)
        {
            if (m_IsOn == value)
                return;

            // if we are in a group, do group logic
            if (m_Group != null)
            {
                // With a group, the group decides the outcome; this path neither fires PreChange
                // nor calls SetDirect itself.
                m_Group.SetToggleValue(this, value, is_click);
            }
            else
            {
                // For a click, a PreChange listener can cancel, and the value stays as it was.
                if (!FirePreChange(this, is_click))
                    return;

                SetDirect(value, is_click);
            }
        }

        bool FirePreChange(Toggle toggle, bool is_click)
        {
            if (is_click)
            {
                var ui_event = GetUIEventData();
                ui_event.item = toggle;
                FireBroadcastEvent("PreChange", ui_event);
                if (ui_event.canceled)
                    return false;
            }

            return true;
        }

        internal void SetDirect(bool value, bool is_click)
        {
            if (m_IsOn == value)
                return;

            m_IsOn = value;
            // Example: a click with Fade gives instant false, so PlayEffect fades over 0.1s while
            // playing; a change from code gives instant true and duration 0.
            bool instant = !is_click || toggleTransition == ToggleTransition.None;

            PlayEffect(instant);
            onValueChanged.Invoke(m_IsOn);
            // Grouped toggles don't broadcast Change here.
            if (is_click && m_Group == null)
                FireBroadcastEvent("Change", null);
        }

        void PlayEffect(bool instant)
        {
            float duration = 0;
            // Outside play mode the fade is always immediate.
            if (!instant && Application.isPlaying)
                duration = 0.1f;

            float alpha = m_IsOn ? 1f : 0f;
            if (graphic) graphic.CrossFadeAlpha(alpha, duration, true);
            if (graphic2) graphic2.CrossFadeAlpha(alpha, duration, true);
            if (graphic3) graphic3.CrossFadeAlpha(alpha, duration, true);
            if (OnPlayEffectEvent != null)
                OnPlayEffectEvent(m_IsOn, duration);
        }

        #region start initialize graphic

        protected override void Start()
        {
            PlayEffect(true);
        }

        #endregion end initialize graphic

        void InternalToggle(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;

            // prevent `isOn` being set back to false when ToggleGroup.allowSwitchOff == false
            if (!(m_IsOn && m_Group && !m_Group.allowSwitchOff && m_Group.GetSelectedItemCount() == 1))
            {
                Set(!m_IsOn, true);
                // Listeners reached through Set may deactivate this object, and in that case
                // FireClick is skipped.
                if (!IsActive())
                    return;
            }

            FireClick(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Only the left button toggles; other buttons are ignored entirely.
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            InternalToggle(eventData);
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            InternalToggle(null);
        }

        public override void MakeClick()
        {
            InternalToggle(null);
        }

        public 
        override void Save(IResourceSaverEx saver, BinaryWriter bw)
        {
            // The group must be on the first parent that holds a ToggleGroup.
            bool is_group_in_parent = false;
            // The group is saved only as a flag. It counts only if the nearest ToggleGroup above
            // this object is m_Group; otherwise an error is logged and false is written, so Load
            // leaves the group null.
            if (m_Group != null)
            {
                ToggleGroup group_in_parent = ugui_ext.GetComponentInParentEx<ToggleGroup>(this.gameObject);
                if (group_in_parent == m_Group)
                {
                    is_group_in_parent = true;
                }
                else
                {
                    Debug.LogErrorFormat(
                        "Toggle.group 必须位于第一个父节点上! toggle:{0}"
                        , ugui_ext.GetPath(this.gameObject));
                }
            }

            // The order here must match Load: base data, three graphics, the group flag, then the
            // on state.
            base.Save(saver, bw);
            saver.WriteComponent(graphic);
            saver.WriteComponent(graphic2);
            saver.WriteComponent(graphic3);

            bw.Write(is_group_in_parent);
            bw.Write(m_IsOn);
        }

        public 
        override void Load(IResourceLoaderEx loader, BinaryReader br)
        {
            base.Load(loader, br);
            graphic = loader.ReadComponent() as Graphic;
            graphic2 = loader.ReadComponent() as Graphic;
            graphic3 = loader.ReadComponent() as Graphic;

            {
                bool is_group_in_parent = br.ReadBoolean();
                // The group is found again from the hierarchy, not stored. It is assigned
                // directly, so no registration happens here.
                m_Group = is_group_in_parent ? ugui_ext.GetComponentInParentEx<ToggleGroup>(gameObject) : null ;
            }

            // Read straight into the field, with no PlayEffect or events; the graphics update only
            // when something later calls PlayEffect, such as OnEnable or Start.
            m_IsOn = br.ReadBoolean();

        }

        public
        override void Clear()
        {
            base.Clear();
            // Removes the runtime listeners added to onValueChanged.
            onValueChanged.RemoveAllListeners();
        }
    }
}
