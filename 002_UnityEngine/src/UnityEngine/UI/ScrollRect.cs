/*
 * Runs a scrollable viewport whose content RectTransform is moved by pointer drags, scroll-wheel
 * input, bound scrollbars and programmatic move-to requests. Pointer handlers only record drag
 * state and place content directly; LateUpdate is the per-frame engine that re-measures view and
 * content bounds, starts item snapping or selection-following moves, applies a damped spring
 * toward the target or the nearest in-bounds position, decays inertia, and reports changes. View
 * and content bounds are cached in view-local space by UpdateBounds and are shared by nearly every
 * method, so most entry points refresh layout and bounds before reading them. Settings round-trip
 * through Save and Load in a fixed order.
 */
using System;
using System.IO;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Scroll Rect", 33), SelectionBase, RequireComponent(typeof(RectTransform)), ExecuteInEditMode]
    public class ScrollRect : UIBehaviour, IEventSystemHandler, IBeginDragHandler, IInitializePotentialDragHandler, IDragHandler, IEndDragHandler, IScrollHandler, ICanvasElement
    {
        /// <summary>
        /// How far content may leave the view: Unrestricted never corrects it, Elastic lets it
        /// overshoot during drags and springs it back in LateUpdate, Clamped corrects it on the
        /// same step that moves it.
        /// </summary>
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped,
        }

        /// <summary>
        /// Which point of an item is lined up with the same point of the view when scrolling
        /// settles: minimum corner, maximum corner or center. Zero instead returns content to
        /// anchored position (0,0) and turns off bound correction in CalculateOffset.
        /// </summary>
        public enum ItemSnapType
        {
            None,
            LeftOrBottom,
            Center,
            RightOrTop,
            Zero,
        }

        /// <summary>
        /// How LateUpdate reacts to a change in the content's ToggleGroup: Visible scrolls the
        /// least needed to show the selected toggle, the Center values center it, and
        /// CenterAndAutoSelect also turns on whichever item is nearest the snap point whenever no
        /// selection move is running.
        /// </summary>
        public enum MoveToSelection
        {
            None,
            Visible,
            Center,
            CenterAndAutoSelect,
        }

        /// <summary>
        /// Records which source started the running move-to; None means no move-to is active, and
        /// Selection keeps CenterAndAutoSelect from overriding the move it caused.
        /// </summary>
        public enum MoveToType
        {
            None,
            Default,
            Selection,
            Snap,
        }

        /// <summary>
        /// Supplies target bounds in view space; a handler passed to MoveToTarget is invoked again
        /// every LateUpdate, so the target follows layout changes while the move runs.
        /// </summary>
        public delegate Bounds GetBoundsHandler();

        [SerializeField] private RectTransform m_Content;
        public RectTransform content { get { return m_Content; } set { m_Content = value; } }

        [SerializeField] private bool m_Horizontal = true;
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }

        [SerializeField] private bool m_Vertical = true;
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }

        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }

        [SerializeField] private float m_Elasticity = 0.1f; // Only used for MovementType.Elastic
        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }

        [SerializeField] private bool m_Inertia = true;
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }

        [SerializeField] private float m_DecelerationRate = 0.135f; // Only used when inertia is enabled
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }

        [SerializeField] private float m_ScrollSensitivity = 1.0f;
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }

        [SerializeField] private ItemSnapType m_ItemSnapType;
        public ItemSnapType itemSnapType { get { return m_ItemSnapType; } set { m_ItemSnapType = value; } }

        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        /// <summary>
        /// Moves the SetHorizontalNormalizedPosition listener from the old scrollbar to the new
        /// one, so dragging the bar scrolls the content; the vertical setter does the same for its
        /// axis.
        /// </summary>
        public Scrollbar horizontalScrollbar {  get { return m_HorizontalScrollbar; } set {
                if (m_HorizontalScrollbar)
                    m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
                m_HorizontalScrollbar = value;
                if (m_HorizontalScrollbar)
                    m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
        } }

        [SerializeField] private Scrollbar m_VerticalScrollbar;
        public Scrollbar verticalScrollbar {get { return m_VerticalScrollbar; } set {
                if (m_VerticalScrollbar)
                    m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
                m_VerticalScrollbar = value;
                if (m_VerticalScrollbar)
                    m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
        } }

        /// <summary>
        /// Event raised from LateUpdate with normalizedPosition whenever position or bounds changed
        /// that frame.
        /// </summary>
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> {
            public ScrollRectEvent() {}
        }
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        // The offset from handle position to mouse down position
        private Vector2 m_PointerStartLocalCursor = Vector2.zero;
        /// <summary>
        /// Content anchoredPosition captured at drag start; OnDrag adds the pointer's total travel
        /// to it rather than accumulating per-event deltas, and CorrectScrollPos shifts it together
        /// with the content.
        /// </summary>
        private Vector2 m_ContentStartPosition = Vector2.zero;

        /// <summary>
        /// Read only in OnBeginDrag, so clearing it blocks new drags but does not end one already
        /// in progress.
        /// </summary>
        [NonSerialized]
        public bool EnableDrag = true;
        
        private RectTransform m_ViewRect;
        /// <summary>
        /// Lazily caches this object's own RectTransform, which RequireComponent guarantees exists;
        /// all bounds are expressed in its local space.
        /// </summary>
        internal RectTransform viewRect
        {
            get
            {
                if (m_ViewRect == null)
                {
                    m_ViewRect = (RectTransform)transform;
                }
                return m_ViewRect;
            }
        }

        private Bounds m_ContentBounds;
        private Bounds m_ViewBounds;

        /// <summary>
        /// Content speed in units per second: it feeds the inertia and SmoothDamp steps, is learned
        /// from real movement while dragging, and can be set from outside to fling the content.
        /// </summary>
        private Vector2 m_Velocity;
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        [SerializeField]
        private MoveToSelection m_MoveToSelection;
        public MoveToSelection moveToSelection { get { return m_MoveToSelection; } set { m_MoveToSelection = value; } }

        /// <summary>
        /// Set by the StartMoveTo overloads and reset by StopMoveTo; while not None, LateUpdate
        /// steers the content toward GetMoveToTarget.
        /// </summary>
        private MoveToType m_IsMoveTo;
        /// <summary>
        /// True once a snap or any move-to has been started; it blocks LateUpdate from starting
        /// another snap until OnEndDrag, SetContentDirty or SetNormalizedPosition clears it.
        /// </summary>
        private bool m_HasSnap = false;
        private ToggleGroup _m_ToggleGroup = null;
        /// <summary>
        /// Raised by the toggle group's onChanged or by SetContentDirty and consumed by the next
        /// LateUpdate that is not dragging.
        /// </summary>
        private bool m_ToggleChanged;

        private bool m_Dragging;
        private bool m_IsMoving;
        /// <summary>
        /// Armed by OnBeginDrag and disarmed by CheckReachEdge after it fires, so at most one
        /// ScrollReachEdge event is sent per drag.
        /// </summary>
        private bool m_CheckReachEdge;

        /// <summary>
        /// Snapshot taken by UpdatePrevData; LateUpdate compares against these to decide whether
        /// anything changed and to measure drag speed.
        /// </summary>
        private Vector2 m_PrevPosition = Vector2.zero;
        private Bounds m_PrevContentBounds;
        private Bounds m_PrevViewBounds;

        [NonSerialized]
        private bool m_HasRebuiltLayout = false;

        private bool _debug = false;
        [NonSerialized]
        private UIState _content_state = null;

        /// <summary>
        /// Turns on the per-frame trace in LateUpdate and stack-trace logging in
        /// SetContentAnchoredPosition and CorrectScrollPos.
        /// </summary>
        public bool DebugLateUpdate = false;

        /// <summary>
        /// After canvas layout, re-measures bounds, resizes scrollbars and stores the result as the
        /// previous state, so the next LateUpdate compares against post-layout values and does not
        /// report the layout change itself as a scroll.
        /// </summary>
        public virtual void Rebuild(CanvasUpdate executing)
        {
            if (executing == CanvasUpdate.PostLayout)
            {
                UpdateBounds();
                UpdateScrollbars(Vector2.zero);
                UpdatePrevData();

                m_HasRebuiltLayout = true;
            }
        }

        /// <summary>
        /// Scratch buffer refilled by each GetBounds call instead of allocating four corners per
        /// measurement.
        /// </summary>
        [NonSerialized]
        private readonly Vector3[] m_Corners = new Vector3[4];
        static readonly EditorLogMini s_log = new EditorLogMini(null);

        protected ScrollRect()
        { }

        /// <summary>
        /// Re-attaches the scrollbar listeners that OnDisable removed, then subscribes to a
        /// ToggleGroup on the content if one exists, so selection changes can drive
        /// MoveToSelection.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            _debug = name == "tollgate_scroll";

            if (m_HorizontalScrollbar)
                m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar)
                m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);

            // The group is looked up only when enabling; a ToggleGroup added to the content later
            // is not seen until the next OnEnable.
            if (m_Content != null)
            {
                ToggleGroup tg = m_Content.GetComponent<ToggleGroup>();
                if (tg != null)
                {
                    _m_ToggleGroup = tg;
                    _m_ToggleGroup.onChanged.AddListener(OnToggleChange);
                }
            }

            SetLayoutDirtySelf();
        }

        /// <summary>
        /// Mirrors OnEnable by detaching listeners, and ends any running move-to so a re-enabled
        /// view does not resume an old target.
        /// </summary>
        protected override void OnDisable()
        {
            if (m_HorizontalScrollbar)
                m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar)
                m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
            if (_m_ToggleGroup)
                _m_ToggleGroup.onChanged.RemoveListener(OnToggleChange);

            m_HasRebuiltLayout = false;
            StopMoveTo();

            base.OnDisable();
        }

        private void OnToggleChange()
        {
            m_ToggleChanged = true;
        }

        /// <summary>
        /// Content is required as well, so every input handler that checks this does nothing while
        /// m_Content is unset.
        /// </summary>
        public override bool IsActive()
        {
            return base.IsActive() && m_Content != null;
        }

        /// <summary>
        /// Brings layout up to date before bounds are measured: rebuilds this element through
        /// state, then the content's UIState when it is its own layout root. The content's UIState
        /// is looked up once and cached until Clear.
        /// </summary>
        private void EnsureLayoutHasRebuilt()
        {
            state.RebuildSelfLayout(false);
            if(_content_state == null && content!=null)
            {
                _content_state = content.GetComponent<UIState>();
            }
            if(_content_state!=null && _content_state.IsLayoutRoot)
                _content_state.RebuildSelfLayout(false);
        }

        /// <summary>
        /// Halts both inertia and any move-to; a pending snap is still started by LateUpdate if
        /// m_HasSnap is false.
        /// </summary>
        public virtual void StopMovement()
        {
            m_Velocity = Vector2.zero;
            StopMoveTo();
        }

        /// <summary>
        /// The four edge properties read the cached bounds from the last UpdateBounds; each is true
        /// when 10 units or less of content remain beyond that edge.
        /// </summary>
        public bool IsAtBottom { get { return !IsCanMove(MoveDirection.Down); } }
        public bool IsAtRight { get { return ! IsCanMove(MoveDirection.Right); } }
        public bool IsAtLeft { get { return ! IsCanMove(MoveDirection.Left); } }
        public bool IsAtTop { get { return ! IsCanMove(MoveDirection.Up); } }

        /// <summary>
        /// Measures how much content lies beyond the given view edge; for example content max.y 520
        /// against view max.y 500 gives 20, so Up can move. MoveDirection.None leaves diff at 0 and
        /// returns false.
        /// </summary>
        public bool IsCanMove(MoveDirection dir)
        {
            float diff = 0;
            switch (dir)
            {
                case MoveDirection.Left:
                    diff = m_ViewBounds.min.x - m_ContentBounds.min.x;
                    break;
                case MoveDirection.Down:
                    diff = m_ViewBounds.min.y - m_ContentBounds.min.y;
                    break;
                case MoveDirection.Right:
                    diff = m_ContentBounds.max.x - m_ViewBounds.max.x;
                    break;
                case MoveDirection.Up:
                    diff = m_ContentBounds.max.y - m_ViewBounds.max.y;
                    break;
            }

            return diff > 10;
        }
        
        /// <summary>
        /// Applies wheel input directly to anchoredPosition scaled by scrollSensitivity; no
        /// velocity is set, so nothing coasts afterwards. In Elastic mode an overshoot is pulled
        /// back by the next LateUpdate spring.
        /// </summary>
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive())
                return;

            EnsureLayoutHasRebuilt();
            UpdateBounds();

            Vector2 delta = data.scrollDelta;
            // Down is positive for scroll events, while in UI system up is positive.
            delta.y *= -1;
            // On a single-axis view the dominant wheel axis is routed onto the scrolling axis:
            // with vertical only and a flipped delta of (3,-1), |3| > |1| so y becomes 3 and x is
            // dropped.
            if (vertical && !horizontal)
            {
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                    delta.y = delta.x;
                delta.x = 0;
            }
            if (horizontal && !vertical)
            {
                if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
                    delta.x = delta.y;
                delta.y = 0;
            }

            Vector2 pos = m_Content.anchoredPosition;
            pos += delta * m_ScrollSensitivity;
            // Clamped mode shifts the new position back by the amount it would leave the content
            // outside the view.
            if (m_MovementType == MovementType.Clamped)
                pos += CalculateOffset(pos - m_Content.anchoredPosition);

            SetContentAnchoredPosition(pos);
            UpdateBounds();
        }

        /// <summary>
        /// Pressing on the view stops a coasting or moving-to content right away, before any drag
        /// has started.
        /// </summary>
        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            StopMovement();
        }

        /// <summary>
        /// Starts a drag only for the left button, with EnableDrag set, and when the gesture's
        /// drag_flags include an axis this view scrolls on.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            if (!EnableDrag)
                return;

            if (!IsActive())
                return;

            // When neither enabled axis matches, drag_flags are cleared and m_Dragging stays
            // false, so OnDrag and OnEndDrag ignore the rest of this gesture.
            bool can_drag = m_Horizontal && (eventData.drag_flags & PointerEventData.DragFlags.Horizontal) != 0
                || m_Vertical && (eventData.drag_flags & PointerEventData.DragFlags.Vertical) != 0;
            if(!can_drag)
            {
                eventData.drag_flags = 0;
                return;
            }

            UpdateBounds();

            // Pointer start and content start are captured together; OnDrag measures all later
            // movement against this pair.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
            m_CheckReachEdge = true;
        }

        /// <summary>
        /// Clearing m_HasSnap lets the next LateUpdate compute a snap target, which accounts for
        /// the velocity left over from the drag.
        /// </summary>
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            if (!m_Dragging)
                return;

            m_Dragging = false;
            m_HasSnap = false;
        }

        /// <summary>
        /// Positions content from the drag-start pair, corrects the result toward the bounds, and
        /// in Elastic mode allows a damped overshoot; the result is written at once, while
        /// LateUpdate only measures speed during a drag.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            if (!m_Dragging)
                return;

            if (!IsActive())
                return;

            Vector2 localCursor;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out localCursor))
                return;

            UpdateBounds();
            
            // The total pointer travel since the drag began is added to the starting content
            // position, so rounding never accumulates across events.
            Vector2 pointerDelta = localCursor - m_PointerStartLocalCursor;
            Vector2 position = m_ContentStartPosition + pointerDelta;
            
            // Offset to get content into place in the view.
            Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
            position += offset;
            // The full correction was added above; subtracting RubberDelta puts back a shrinking
            // share of the overshoot, so the content resists more the further it is pulled.
            if (m_MovementType == MovementType.Elastic)
            {
                if (offset.x != 0)
                    position.x = position.x - RubberDelta(offset.x, m_ViewBounds.size.x);
                if (offset.y != 0)
                    position.y = position.y - RubberDelta(offset.y, m_ViewBounds.size.y);
            }

            SetContentAnchoredPosition(position);
        }

        /// <summary>
        /// Maps an overshoot to a smaller displayed overshoot that never reaches viewSize: 100 over
        /// a 500-unit view gives (1 - 1/(1 + 100*0.55/500)) * 500, about 49.6, keeping the sign of
        /// the input.
        /// </summary>
        static float RubberDelta(float overStretching, float viewSize)
        {
            return (1 - (1 / ((Mathf.Abs(overStretching) * 0.55f / viewSize) + 1))) * viewSize * Mathf.Sign(overStretching);
        }

        /// <summary>
        /// Single write path for scrolling: axes that are turned off keep their current value, and
        /// bounds are refreshed only when the position actually changes.
        /// </summary>
        protected virtual void SetContentAnchoredPosition(Vector2 dst_pos)
        {
            DebugMeLog("SetContentAnchoredPosition:{0}", dst_pos);
            Vector2 src_pos = m_Content.anchoredPosition;
            if (!m_Horizontal)
                dst_pos.x = src_pos.x;
            if (!m_Vertical)
                dst_pos.y = src_pos.y;
            if (src_pos != dst_pos)
            {
                m_Content.anchoredPosition = dst_pos;
                if (DebugLateUpdate)
                {
                    int index = m_Horizontal ? 0 : 1;
                    Debug.LogFormat("SetContentAnchoredPosition, {0:f5}=>{1:f5}, result:{2:f5}, stack:\n{3}",
                        src_pos[index], dst_pos[index], m_Content.anchoredPosition[index], MyExpception.GetFramesDesc(0, 10));
                }
                UpdateBounds();
            }
        }

        /// <summary>
        /// Makes the next idle LateUpdate react to the selected toggle again and recompute a snap,
        /// for use after content changes.
        /// </summary>
        public void SetContentDirty()
        {
            m_ToggleChanged = true;
            m_HasSnap = false;
        }

        /// <summary>
        /// Per-frame engine: rebuilds layout and bounds, starts selection or snap moves, works out
        /// the wanted offset, runs the spring and inertia step when not dragging, learns velocity
        /// while dragging, then reports changes or the end of movement.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (!m_Content)
                return;

            EnsureLayoutHasRebuilt();

            UpdateBounds();
            float deltaTime = Time.unscaledDeltaTime;
            // Unscaled time keeps scrolling moving while the game's time scale is paused or
            // slowed.
            Vector2 cur_pos = m_Content.anchoredPosition;

            // 这样子修正可避免浮点运算有微小误差导致的问题
            cur_pos = MathUtils.RoundToInt(cur_pos);

            const float TIME_MS = 0.5f;
            EditorLogMini log = null;
            int axis_index = m_Horizontal ? 0 : 1;
            if (DebugLateUpdate)
                log = s_log;

            bool is_framing = false;
            //处理选中项后，优先级最高
            if (!m_Dragging && m_ToggleChanged && _m_ToggleGroup != null)
            {
                // The change flag is consumed even when moveToSelection is None, so turning the
                // option on later does not replay an old selection.
                m_ToggleChanged = false;
                if (m_MoveToSelection != MoveToSelection.None)
                {
                    Toggle curr = _m_ToggleGroup.GetFirstSelected();
                    if (curr)
                    {
                        log?.Log("[MoveToSelection]{0} {1}, name:{2}", m_MoveToSelection, cur_pos, curr.name);
                        // Visible moves only as far as needed to reveal the toggle; both Center
                        // options center it. The move animates and is tagged Selection.
                        bool center = m_MoveToSelection == MoveToSelection.Center || m_MoveToSelection == MoveToSelection.CenterAndAutoSelect;
                        MoveToTarget(curr.gameObject, center, true, MoveToType.Selection);
                    }
                }
            }

            //处理捕获状态
            if (!m_Dragging && !m_HasSnap && m_ItemSnapType != ItemSnapType.None)
            {
                // Runs once per release or dirty mark, because StartMoveTo sets m_HasSnap; the
                // target already includes where inertia would have stopped.
                Vector2 snap_pos = GetStopSnapPos();

                // 这样子修正可避免浮点运算有微小误差导致的问题
                snap_pos = MathUtils.RoundToInt(snap_pos);

                log?.Log("[START_SNAP]{0} {1}", m_ItemSnapType, snap_pos);
                // The snap is an animated move-to, so the spring below carries the content there,
                // keeping the current velocity as SmoothDamp's starting speed.
                StartMoveTo(snap_pos, true, MoveToType.Snap);
            }


            Vector2 ofs = Vector2.zero;
            if (m_IsMoveTo != MoveToType.None)
            {
                // Re-evaluated every frame, so a handler-based or first/last target tracks layout
                // changes while the move is running.
                Vector2 tar_pos = GetMoveToTarget();

                // 这样子修正可避免浮点运算有微小误差导致的问题
                tar_pos = MathUtils.RoundToInt(tar_pos);

                ofs = tar_pos-cur_pos;
                // Without animation the damp step is given 2 seconds of time instead of one frame,
                // far longer than the default 0.1 elasticity, so the jump to the target is taken
                // much faster than an animated one.
                if (!_move_to_play_anim)
                    deltaTime = (1 / TIME_MS);

                log?.Log("[offset]{0} {1}", m_IsMoveTo, ofs);
            }

            // Keeps the target itself in bounds; with no move-to, ofs is zero and this yields the
            // current out-of-bounds amount, for example 80 when content has been pulled 80 units
            // below its upper limit, which becomes the spring-back distance.
            ofs += CalculateOffset(ofs);

            // 这样子修正可避免浮点运算有微小误差导致的问题
            ofs = MathUtils.RoundToInt(ofs);

            log?.Log("[result offset]{0}", ofs);

            // Optionally apply spring physics if movement is elastic and content has an offset from the view.
            bool need_spring = !m_Dragging && (MathUtils.HasValue(ofs, 0.5f)
                || MathUtils.HasValue(m_Velocity, 0.5f));

            log?.Log(CosmosEnv.DebugCode, "[Scroll]{0} {1} Drag:{2} offset:{3:f5} velocity:{4:f5}", m_IsMoveTo, is_framing, m_Dragging, ofs, m_Velocity);

            // The spring starts from the rounded current position and only runs when not dragging
            // and either offset or velocity exceeds 0.5.
            Vector2 move_pos = cur_pos;
            if (need_spring)
            {
                log?.Log("[SPRING START]");
                log?.Log("[move pos]{0}", move_pos);
                // This is a simple spring implementation, not physics based.
                for (int axis = 0; axis < 2; axis++)
                {
                    if (axis == 0 && !m_Horizontal)
                        continue;
                    if (axis == 1 && !m_Vertical)
                        continue;

                    // Axes are stepped independently; the axis velocity is read here and written
                    // back after the step, so SmoothDamp and inertia both carry speed between
                    // frames.
                    float decaySpeed = m_Velocity[axis];
                    float curPos = move_pos[axis];
                    float diff = ofs[axis];
                    float newPos = curPos;

                    //【处理累加】，如果有不停的滚动依然会粘滞到target
                    log?.Log("[velocity.{0}] diff:{1:f5} decay_speed:{2:f5}", axis_index, diff, decaySpeed);
                    // Any remaining offset takes priority over inertia: the axis damps toward
                    // curPos + diff with m_Elasticity as the smoothing time.
                    if (diff != 0)
                    {
                        float target = curPos + diff;
                        newPos = MathUtils.SmoothDamp(curPos, target, ref decaySpeed, m_Elasticity, float.PositiveInfinity, deltaTime);
                        log?.Log("  SmoothDamp: {0}", newPos);
                    }
                    else if (m_Inertia)
                    {
                        //有惯性
                        decaySpeed *= Mathf.Pow(m_DecelerationRate, deltaTime);
                        // Decay example: a rate of 0.135 over a 1/60 s frame gives a factor of
                        // about 0.967, so 600 units/s becomes about 580 and moves about 9.7 units;
                        // speeds under 1 are zeroed so coasting ends.
                        if (Mathf.Abs(decaySpeed) < 1)
                            decaySpeed = 0;
                        newPos += decaySpeed * deltaTime;
                        log?.Log("  Damp newPos:{0} =>{1} decaySpeed:{2:f5} time:{3:f5} rate:{4:f5} pow:{5}",
                            curPos, newPos, decaySpeed, deltaTime, m_DecelerationRate, Mathf.Pow(m_DecelerationRate, deltaTime));
                    }
                    else
                    {
                        decaySpeed = 0;
                        log?.Log("  No change");
                    }
                    move_pos[axis] = newPos;
                    m_Velocity[axis] = decaySpeed;
                    log?.Log("  [REMAIN]velocity.{0} diff:{1:f5} decay_speed after:{2:f5}", axis_index, diff, decaySpeed);
                }

                log?.Log("[move pos] {0}", move_pos, (m_Velocity.x > 0.01f || m_Velocity.y > 0.01f ? "remain speed" : ""));
                log?.Log("[SPRING END]");
                // Rounded again, so changes under 0.5 of a unit are not written and do not keep
                // the has_change check below alive.
                move_pos = MathUtils.RoundToInt(move_pos);
                if (!MathUtils.IsEqual(cur_pos, move_pos, 0.5f))
                {
                    // 如果移动中有顶到边缘，调整速度
                    if (m_MovementType == MovementType.Clamped)
                    {
                        // In Clamped mode the spring step is corrected once more so it cannot push
                        // content past the bounds.
                        ofs = CalculateOffset(move_pos - cur_pos);
                        move_pos += ofs;
                        move_pos = MathUtils.RoundToInt(move_pos);
                        log?.Log("  [show edge]{0} offset: {1} ofs:{2}", move_pos, cur_pos, ofs);
                    }

                    log?.Log("UpdateSpring pos changed : {0}=>{1} {2:f5}", cur_pos[axis_index], move_pos[axis_index], move_pos[axis_index] - cur_pos[axis_index]);
                    SetContentAnchoredPosition(move_pos);
                }
            }


            // The movement since the last recorded state, used both as the drag speed sample and
            // as the direction for edge detection.
            Vector2 real_speed = move_pos - m_PrevPosition;
            log?.Log(CosmosEnv.DebugCode, "[CalcSpeed]{0}", real_speed);

            if (m_Dragging && m_Inertia)
            {
                // While dragging, velocity eases toward the measured speed with weight deltaTime *
                // 10; at 60 fps that is about one sixth of the gap per frame, smoothing out uneven
                // pointer events before release.
                Vector2 new_velocity = real_speed / deltaTime;
                m_Velocity = Vector3.Lerp(m_Velocity, new_velocity, deltaTime * 10);
                log?.Log("UpdateSpeed velocity changed:{0}=>{1} time:{2} deltatime:{3} speed:{4} lerp_time:{5}",
                    m_Velocity[axis_index], new_velocity[axis_index],
                    Time.deltaTime, deltaTime, real_speed[axis_index],
                    deltaTime * 10);
            }

            // Any view, content or position difference over 0.5 counts as a change, including
            // layout resizes with no scrolling.
            bool has_change = !MathUtils.IsEqual(m_ViewBounds, m_PrevViewBounds, 0.5f)
                || !MathUtils.IsEqual(m_ContentBounds, m_PrevContentBounds, 0.5f)
                || !MathUtils.IsEqual(m_Content.anchoredPosition, m_PrevPosition, 0.5f);

            log?.Log("[has_change]{0} moving:{1}", has_change, m_IsMoving);
            log?.Log("  Dragging:{0}", m_Dragging);
            log?.Log("  ValueHas:{0}", MathUtils.HasValue(ofs, 0.5f) || MathUtils.HasValue(m_Velocity, 0.5f));
            log?.Log("  IsEqual:{0} {1}", !MathUtils.IsEqual(cur_pos, m_Content.anchoredPosition, 0.5f), cur_pos != m_Content.anchoredPosition);

            if (has_change)
            {
                if (!m_IsMoving)
                {
                    m_IsMoving = true;
                    log?.Log("Enter Moving");
                }
                // Scrollbars shrink by the current offset so an overshoot shows as a smaller
                // handle.
                UpdateScrollbars(ofs);
                try
                {
                    // A throwing listener is handed to MyExpception.HandleException so the edge
                    // check and the UpdatePrevData snapshot below still run.
                    m_OnValueChanged.Invoke(normalizedPosition);
                }
                catch(Exception e)
                {
                    MyExpception.HandleException(e);
                }
                // Without UpdatePrevData here the same difference would be reported again every
                // frame.
                CheckReachEdge(real_speed);
                UpdatePrevData();
            }
            else if (m_IsMoving)
            {
                log?.Log("Exit Moving:{0}", m_IsMoveTo);

                // The first quiet frame after movement ends the move-to and broadcasts ScrollStop
                // once.
                m_IsMoving = false;
                StopMoveTo();
                FireBroadcastEvent("ScrollStop", null);
            }
            else if (!need_spring)
            {
                // A move-to whose target is where the content already is has no moving frame to end it.
                StopMoveTo();
            }

            // Skipped during a Selection move so the item being moved to is not overridden by
            // whatever passes through the snap point on the way.
            if (m_MoveToSelection == MoveToSelection.CenterAndAutoSelect && m_IsMoveTo != MoveToType.Selection && _m_ToggleGroup != null)
            {
                Toggle curr = SelectNearestSnapItem();
                log?.Log("[CenterAndAutoSelect]{0} {1}, name:{2}", m_MoveToSelection, cur_pos, curr ? curr.name : "null");
            }

            log?.Flush(CosmosEnv.DebugCode);
        }

        /// <summary>
        /// Turns on the toggle of the item nearest the snap point if it is not already on; returns
        /// it, or null when nothing changed.
        /// </summary>
        Toggle SelectNearestSnapItem()
        {
            RectTransform rc = GetNearestSnapItem();
            if(rc != null)
            {
                Toggle tm = rc.GetComponent<Toggle>();
                if (tm != null)
                {
                    if (!tm.isOn)
                    {
                        // m_ToggleChanged is cleared after setting the value, so this automatic
                        // selection does not start a MoveToSelection move on the next frame.
                        _m_ToggleGroup.SetToggleValue(tm, true, true);
                        m_ToggleChanged = false;
                        return tm;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the cached view bounds, so the result reflects the last UpdateBounds.
        /// </summary>
        public RectTransform GetNearestSnapItem()
        {
            RectTransform rc;
            Vector2 error;
            GetNearestSnapItem(m_ViewBounds, out rc, out error);
            return rc;
        }



        /// <summary>
        /// Only single-axis views fire ScrollReachEdge, at most once per drag, when content moving
        /// toward an edge has come within 10 units of it; the event data carries the edge's
        /// MoveDirection.
        /// </summary>
        private void CheckReachEdge(Vector2 move_offset)
        {
            if (!m_CheckReachEdge)
                return;
             
            MoveDirection dir = MoveDirection.None;
            if (m_Horizontal && !m_Vertical)
            {
                // Content moving left (negative x) exposes its right side, so reaching that limit
                // reports Right.
                if (move_offset.x < 0 && IsAtRight)
                    dir = MoveDirection.Right;
                else if(move_offset.x > 0 && IsAtLeft)
                    dir = MoveDirection.Left;
            }
            else if(!m_Horizontal && m_Vertical)
            {
                if(move_offset.y < 0 && IsAtTop)
                    dir = MoveDirection.Up;
                else if(move_offset.y > 0 && IsAtBottom)
                    dir = MoveDirection.Down;
            }

            if(dir!= MoveDirection.None)
            {
                m_CheckReachEdge = false;
                UIEventData data = GetUIEventData();
                data.data = dir;
                FireBroadcastEvent("ScrollReachEdge", data);
            }
        }

        /// <summary>
        /// Shifts content by an offset together with the drag-start position, so a drag in progress
        /// continues from the corrected place instead of jumping back on its next event.
        /// </summary>
        public void CorrectScrollPos(Vector2 offset)
        {
            if (DebugLateUpdate)
            {
                int axis_index = m_Horizontal ? 0 : 1;
                Vector2 src_pos = m_Content.anchoredPosition;
                Vector2 dst_pos = src_pos + offset;
                Debug.LogFormat("CorrectScrollPos, offset:{0}, pos:{1}-{2}, stack:\n{3}",
            offset[axis_index], src_pos[axis_index], dst_pos[axis_index], MyExpception.GetFramesDesc(0, 10));
            }
            m_Content.anchoredPosition += offset;
            m_ContentStartPosition += offset;
        }

        /// <summary>
        /// Stores the current position and both bounds as the baseline for LateUpdate's change and
        /// speed checks; without content the baseline position is zero.
        /// </summary>
        private void UpdatePrevData()
        {
            if (m_Content == null)
                m_PrevPosition = Vector2.zero;
            else
                m_PrevPosition = m_Content.anchoredPosition;
            m_PrevViewBounds = m_ViewBounds;
            m_PrevContentBounds = m_ContentBounds;
        }

        /// <summary>
        /// Handle size is the visible share of the content: view 500, content 2000 and no offset
        /// gives 0.25; an overshoot of 100 gives 0.2. Setting value can call SetNormalizedPosition
        /// through the listener, which does nothing when the change is 0.01 or less.
        /// </summary>
        private void UpdateScrollbars(Vector2 offset)
        {
            if (m_HorizontalScrollbar)
            {
                m_HorizontalScrollbar.size = Mathf.Clamp01((m_ViewBounds.size.x - Mathf.Abs(offset.x)) / m_ContentBounds.size.x);
                m_HorizontalScrollbar.value = horizontalNormalizedPosition;
            }

            if (m_VerticalScrollbar)
            {
                m_VerticalScrollbar.size = Mathf.Clamp01((m_ViewBounds.size.y - Mathf.Abs(offset.y)) / m_ContentBounds.size.y);
                m_VerticalScrollbar.value = verticalNormalizedPosition;
            }
        }

        /// <summary>
        /// Setting x and y goes through SetNormalizedPosition, which stops move-to and re-arms
        /// snapping.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get
            {
                return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        /// <summary>
        /// 0 when the view's left edge is at the content's left edge and 1 at the right end:
        /// content 1000, view 500, view min 250 past content min gives 250/500 = 0.5. Content no
        /// wider than the view returns only 0 or 1.
        /// </summary>
        public float horizontalNormalizedPosition
        {
            get
            {
                UpdateBounds();
                // UpdateBounds pads content to at least the view size, so equality is the usual
                // short-content case, and this test keeps the division below from dividing by
                // zero.
                if (m_ContentBounds.size.x <= m_ViewBounds.size.x)
                    return (m_ViewBounds.min.x > m_ContentBounds.min.x) ? 1 : 0;
                return (m_ViewBounds.min.x - m_ContentBounds.min.x) / (m_ContentBounds.size.x - m_ViewBounds.size.x);
            }
            set
            {
                SetNormalizedPosition(value, 0);
            }
        }

        public float verticalNormalizedPosition
        {
            get
            {
                UpdateBounds();
                if (m_ContentBounds.size.y <= m_ViewBounds.size.y)
                    return (m_ViewBounds.min.y > m_ContentBounds.min.y) ? 1 : 0;
                return (m_ViewBounds.min.y - m_ContentBounds.min.y) / (m_ContentBounds.size.y - m_ViewBounds.size.y);
            }
            set
            {
                SetNormalizedPosition(value, 1);
            }
        }

        // Set the horizontal or vertical scroll position as a value between 0 and 1, with 0 being at the left or at the bottom.
        private void SetHorizontalNormalizedPosition(float value) { SetNormalizedPosition(value, 0); }
        private void SetVerticalNormalizedPosition(float value) { SetNormalizedPosition(value, 1); }

        /// <summary>
        /// Moves content so the view sits at the given fraction of the hidden length on one axis,
        /// zeroing that axis velocity. Clearing m_HasSnap means a snap type other than None will
        /// realign to the nearest item on the next LateUpdate.
        /// </summary>
        private void SetNormalizedPosition(float value, int axis)
        {
            EnsureLayoutHasRebuilt();
            UpdateBounds();

            StopMoveTo();
            // Stopping the move-to first prevents LateUpdate from pulling the content back to an
            // older target.
            m_HasSnap = false;

            // How much the content is larger than the view.
            float hiddenLength = m_ContentBounds.size[axis] - m_ViewBounds.size[axis];
            // Where the position of the lower left corner of the content bounds should be, in the space of the view.
            float contentBoundsMinPosition = m_ViewBounds.min[axis] - value * hiddenLength;
            // The new content localPosition, in the space of the view.
            float newLocalPosition = m_Content.localPosition[axis] + contentBoundsMinPosition - m_ContentBounds.min[axis];

            // Example: view min 0, content min -300, hidden 500 and value 0.2 puts content min at
            // -100, so localPosition moves by +200; changes of 0.01 or less are ignored.
            Vector3 localPosition = m_Content.localPosition;
            if (Mathf.Abs(localPosition[axis] - newLocalPosition) > 0.01f)
            {
                localPosition[axis] = newLocalPosition;
                m_Content.localPosition = localPosition;
                m_Velocity[axis] = 0;
                UpdateBounds();
            }
        }

        /// <summary>
        /// Measures the view rect and the content's corners in view space, then pads any axis where
        /// content is smaller than the view up to the view's size while keeping the pivot side in
        /// place.
        /// </summary>
        private void UpdateBounds()
        {
            m_ViewBounds = new Bounds(viewRect.rect.center, viewRect.rect.size);

            m_ContentBounds = GetBounds(m_Content);
            if (m_Content == null)
                return;

            // Adjust content so that content bounds bottom (y) and left (x) are never above the content viewport
            // This can happen if sizeDelta.y is very small and the scroll viewport contains multiple content elements
            Vector3 contentSize = m_ContentBounds.size;
            Vector3 contentPos = m_ContentBounds.center;
            Vector3 excess = m_ViewBounds.size - contentSize;
            // Example: view height 500, content 300 and pivot y 1 give excess 200; the center
            // drops 100 and the size becomes 500, so the top edge stays and the padding extends
            // downward.
            if (excess.x > 0)
            {
                contentPos.x -= excess.x * (m_Content.pivot.x - 0.5f);
                contentSize.x = m_ViewBounds.size.x;
            }
            if (excess.y > 0)
            {
                contentPos.y -= excess.y * (m_Content.pivot.y - 0.5f);
                contentSize.y = m_ViewBounds.size.y;
            }

            m_ContentBounds.size = contentSize;
            m_ContentBounds.center = contentPos;
        }

        // Get the bounds of the RectTransform.
        public Bounds GetBounds(RectTransform rt)
        {
            // A null transform yields an empty Bounds at the origin, which UpdateBounds then pads
            // to the view size.
            if (rt == null)
                return new Bounds();

            // Min and max start at the extremes so the first transformed corner replaces them.
            var vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

            // Get world space to bounding-rect local space transform matrix.
            var viewWorldToLocalMatrix = viewRect.worldToLocalMatrix;
            rt.GetWorldCorners(m_Corners);
            for (int j = 0; j < 4; j++)
            {
                Vector3 v = viewWorldToLocalMatrix.MultiplyPoint3x4(m_Corners[j]);
                vMin = Vector3.Min(v, vMin);
                vMax = Vector3.Max(v, vMax);
            }

            // Built from min and max so the box stays axis-aligned in view space even if the
            // content is rotated or scaled.
            var bounds = new Bounds(vMin, Vector3.zero);
            bounds.Encapsulate(vMax);

            return bounds;
        }

        // The view's bounds and the content's (padded to at least the view) in view space, as LateUpdate
        // last measured them, or measured now when update is set.
        public void GetBounds(out Bounds view_bounds, out Bounds content_bounds, bool update)
        {
            if (update)
                UpdateBounds();
            view_bounds = m_ViewBounds;
            content_bounds = m_ContentBounds;
        }

        /// <summary>
        /// Returns the visible area relative to the content: x from the content's left edge and y
        /// from its top edge, so y is negative whenever the view's bottom lies below the content's
        /// top.
        /// </summary>
        public Rect GetViewRectInContent()
        {
            UpdateBounds();

            Vector3 vs = m_ViewBounds.size;
            float x = m_ViewBounds.min.x - m_ContentBounds.min.x;
            float y = m_ViewBounds.min.y - m_ContentBounds.max.y;

            Rect rc = new Rect(x, y, vs.x, vs.y);
            DebugMeLog("GetViewRectInContent, rc:{0}", rc);
            return rc;
        }

        /// <summary>
        /// Extra margins that let content move past its own edges in CalculateOffset.
        /// </summary>
        private RectOffset _ext_range = null;

        /// <summary>
        /// Item bounds in view space, shifted by the layout position error an enabled
        /// DampHorizontalOrVerticalLayoutGroup on the content reports for that item, so snapping
        /// and move-to aim at the item's layout slot.
        /// </summary>
        public Bounds GetItemLayoutBounds(RectTransform rt)
        {
            //rt.rect的宽高会比布局区域更紧凑
            Bounds b = GetBounds(rt);
            DampHorizontalOrVerticalLayoutGroup hvl = m_Content.GetComponent<DampHorizontalOrVerticalLayoutGroup>();
            if (hvl != null && hvl.enabled)
            {
                Vector2 error = hvl.GetLayoutPosError(rt);
                b.center += new Vector3(error.x, error.y, 0);
            }

            return b;

        }

        /// <summary>
        /// Passing null removes the extra margins again.
        /// </summary>
        public void SetExtraRange(RectOffset rc)
        {
            _ext_range = rc;
        }

        /// <summary>
        /// Returns the correction that would keep content covering the view after moving it by
        /// delta; zero when Unrestricted or when snapping to Zero. Example: view x 0..500, content
        /// -300..700 and delta +350 leave content min at 50, so the offset is -50.
        /// </summary>
        private Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted)
                return offset;

            if (m_ItemSnapType == ItemSnapType.Zero)
                return offset;

            Vector2 min = m_ContentBounds.min;
            Vector2 max = m_ContentBounds.max;
            Vector2 vmin = m_ViewBounds.min;
            Vector2 vmax = m_ViewBounds.max;

            // Margins enlarge the content box, so a left margin of 20 lets the content's left edge
            // sit 20 units inside the view before a correction starts.
            if (_ext_range != null)
            {
                min.x -= _ext_range.left;
                min.y -= _ext_range.bottom;
                max.x += _ext_range.right;
                max.y += _ext_range.top;
            }

            // Offset to get content into place in the view.
            if (m_Horizontal)
            {
                min.x += delta.x;
                max.x += delta.x;
                // 防止不能滑动的情况中间量计算偏差
                if (min.x > vmin.x)
                    offset.x = vmin.x - min.x;
                else if (max.x < vmax.x)
                    offset.x = vmax.x - max.x;
            }

            if (m_Vertical)
            {
                min.y += delta.y;
                max.y += delta.y;
                // Vertically the top edge is checked first, so when both edges are inside the view
                // the content is aligned to the top.
                if (max.y < vmax.y)
                    offset.y = vmax.y - max.y;
                else if (min.y > vmin.y)
                    offset.y = vmin.y - min.y;
            }

            return offset;
        }

        /// <summary>
        /// Predicts where inertia would stop by stepping velocity at 30 fps until its magnitude
        /// drops to 1, then corrects that stop so the nearest item's reference point meets the
        /// view's. Inertia off means the prediction is the current position.
        /// </summary>
        private Vector2 GetStopSnapPos()
        {
            if (m_ItemSnapType == ItemSnapType.Zero)
                return Vector2.zero;

            Vector2 target = m_Content.anchoredPosition;
            Vector2 deltaPos = target;
            if (m_Inertia)
            {
                // 模拟最终停止的位置
                Vector2 velocity = m_Velocity;
                // With rate 0.135 each simulated frame keeps about 0.935 of the speed, so the
                // coast covers roughly half the starting velocity: about 516 units for 1000
                // units/s.
                const float FRAME_TIME = 1.0f/30;
                float factor = Mathf.Pow(m_DecelerationRate, FRAME_TIME);
                while (velocity.sqrMagnitude > 1)
                {
                    deltaPos += velocity * FRAME_TIME;
                    velocity *= factor;
                }
            }

            Vector2 dir_offset = deltaPos - target;
            Vector3 move_offset = new Vector3(dir_offset.x, dir_offset.y, 0);
            Vector2 ret_err = Vector2.zero;
            // The view box is moved against the predicted travel, so items are compared with where
            // the view would sit after coasting, while item bounds are still measured at the
            // current position.
            Bounds vb = new Bounds(viewRect.rect.center, viewRect.rect.size);
            vb.center -= move_offset;

            RectTransform rc = null;
            GetNearestSnapItem(vb, out rc, out ret_err);
            // Subtracting the error moves content so the chosen item's reference point lands on
            // the view's.
            return deltaPos - ret_err;
        }

        //取参照值
        private Vector3 GetSnapRefPos(Bounds b)
        {
            // Center and Zero both fall back to the center point.
            switch (m_ItemSnapType)
            {
                case ItemSnapType.LeftOrBottom:
                    return b.min;
                case ItemSnapType.RightOrTop:
                    return b.max;
                default:
                    return b.center;
            }
        }

        //发现最近的捕获项
        //参数view_bounds仅用于计算距离，避免一直用成员变量造成剪裁区域变化时距离也随地计算
        private void GetNearestSnapItem(Bounds view_bounds, out RectTransform out_item, out Vector2 out_error)
        {
            // Compares the given view box's reference point with each active child's by squared 3D
            // distance and keeps the closest; out_error is the vector from view to item, zero when
            // no active child exists.
            Vector3 ref_pos = GetSnapRefPos(view_bounds);
            //可能原位置，所以距离初始值设得大一点
            float dist = float.MaxValue;
            Vector3 tar_pos = ref_pos;
            RectTransform snap_item = null;
            // Children are cast to RectTransform; inactive ones are skipped.
            for (int ix = 0; ix < m_Content.childCount; ++ix)
            {
                var cr = m_Content.GetChild(ix) as RectTransform;
                if (!cr.gameObject.activeInHierarchy)
                    continue;
                Bounds b = GetItemLayoutBounds(cr);
                Vector3 item_ref_pos = GetSnapRefPos(b);
                float curdist = (item_ref_pos - ref_pos).sqrMagnitude;
                if (curdist < dist)
                {
                    dist = curdist;
                    tar_pos = item_ref_pos;
                    snap_item = cr;
                }
            }
            // Content with no children is treated as a single item, so snapping still aligns the
            // content itself.
            if (m_Content.childCount == 0)
            {
                RectTransform cr = m_Content;
                Bounds b = GetItemLayoutBounds(cr);
                Vector3 item_ref_pos = GetSnapRefPos(b);
                float curdist = (item_ref_pos - ref_pos).sqrMagnitude;
                if (curdist < dist)
                {
                    dist = curdist;
                    tar_pos = item_ref_pos;
                    snap_item = cr;
                }
            }
            out_item = snap_item;
            // When two items are equally close, the first child in order is kept because the
            // comparison is strict.
            out_error = tar_pos - ref_pos;
        }

        /// <summary>
        /// Immediate counterpart of MoveToTarget: measures the object's layout bounds after a
        /// rebuild and jumps there on this call.
        /// </summary>
        public void MoveToTargetNow(GameObject go, bool align_center, bool stop_move_to)
        {
            DebugMeLog("MoveToTargetNow, go:{0}, align_center:{1}, stop_move_to:{2}", go, align_center, stop_move_to);

            EnsureLayoutHasRebuilt();
            UpdateBounds();

            RectTransform rc = go.transform as RectTransform;

            Bounds bounds = GetItemLayoutBounds(rc);
            MoveToTargetNow(bounds, align_center, stop_move_to);
        }

        /// <summary>
        /// Scrolls at once by the offset that brings the bounds into view or centers them,
        /// corrected to stay in bounds. An offset of zero, such as an item already fully visible,
        /// leaves the position and any running move-to untouched unless stop_move_to is set.
        /// </summary>
        public void MoveToTargetNow(Bounds bounds, bool align_center, bool stop_move_to)
        {
            EnsureLayoutHasRebuilt();
            UpdateBounds();
            if (stop_move_to)
                StopMoveTo();

            // The offset is worked out from the raw view rect, not from the padded content bounds.
            Vector2 delta = GetMoveToOffset(bounds, align_center);
            if (delta == Vector2.zero)
                return;

            Vector2 pos = m_Content.anchoredPosition;
            // Correction example: if centering would pull content 120 past its top limit, the
            // offset cancels those 120.
            Vector2 ofs = CalculateOffset(delta);
            Vector2 tar_pos = pos + delta + ofs;
            SetContentAnchoredPosition(tar_pos);
        }

        /// <summary>
        /// Animated or stepped move to an object: rebuilds layout, measures its layout bounds in
        /// view space and hands them to the Bounds overload.
        /// </summary>
        public void MoveToTarget(GameObject go, bool align_center, bool play_anim, MoveToType mtt = MoveToType.Default)
        {
            EnsureLayoutHasRebuilt();
            UpdateBounds();

            RectTransform rc = go.transform as RectTransform;

            Bounds bounds = GetItemLayoutBounds(rc);
            MoveToTarget(bounds, align_center, play_anim, mtt);
        }

        /// <summary>
        /// Clears velocity and any running move-to, then targets the position that would bring the
        /// bounds into view; the target is fixed now and LateUpdate applies the bounds correction
        /// each frame. A zero offset starts nothing.
        /// </summary>
        public void MoveToTarget(Bounds bounds, bool align_center, bool play_anim, MoveToType mtt = MoveToType.Default)
        {
            EnsureLayoutHasRebuilt();
            UpdateBounds();
            StopMovement();

            Vector2 delta = GetMoveToOffset(bounds, align_center);
            if (delta == Vector2.zero)
                return;

            Vector2 pos = m_Content.anchoredPosition;
            // Starting a move-to also sets m_HasSnap, so no snap replaces this move until the next
            // release or dirty mark.
            StartMoveTo(pos + delta, play_anim, mtt);
        }

        private GetBoundsHandler _move_to_bounds;
        /// <summary>
        /// Unlike the Bounds overload, no offset is computed now; the handler is polled in every
        /// LateUpdate until the move ends.
        /// </summary>
        public void MoveToTarget(GetBoundsHandler handler, bool align_center, bool play_anim)
        {
            EnsureLayoutHasRebuilt();
            UpdateBounds();
            StopMovement();

            StartMoveTo(handler, align_center, play_anim, MoveToType.Default);
        }

        //0 not, 1 first, 2 last
        private int _move_to_first_last;
        private bool _move_to_align_center;
        private bool _move_to_play_anim;

        /// <summary>
        /// Both methods start a Default move-to to a fixed end position computed by GetFirstLastPos
        /// each frame; play_anim chooses between the animated and the faster damped step.
        /// </summary>
        public void MoveToFirst(bool play_anim)
        {
            EnsureLayoutHasRebuilt();
            UpdateBounds();

            StartMoveTo(1, play_anim, MoveToType.Default);
        }

        public void MoveToLast(bool play_anim)
        {
            EnsureLayoutHasRebuilt();
            UpdateBounds();

            StartMoveTo(2, play_anim, MoveToType.Default);
        }

        /// <summary>
        /// Resets the target sources only while a move-to is active; every StartMoveTo overload
        /// calls it first, so targets of different kinds never linger together.
        /// </summary>
        public void StopMoveTo()
        {
            if (m_IsMoveTo == MoveToType.None)
                return;

            m_IsMoveTo = MoveToType.None;
            _move_to_bounds = null;
            _move_to_first_last = 0;
            _move_to_align_center = false;
            _move_to_play_anim = false;
        }

        /// <summary>
        /// Each overload stores one kind of target; GetMoveToTarget checks handler, then
        /// first/last, then this fixed position.
        /// </summary>
        private void StartMoveTo(Vector2 pos, bool play_anim, MoveToType mtt)
        {
            StopMoveTo();
            _move_to_pos = pos;
            _move_to_play_anim = play_anim;
            m_IsMoveTo = mtt;
            // Setting m_HasSnap keeps LateUpdate from starting a snap over the requested move.
            m_HasSnap = true;
        }

        private void StartMoveTo(GetBoundsHandler handler, bool align_center, bool play_anim, MoveToType mtt)
        {
            StopMoveTo();
            _move_to_bounds = handler;
            _move_to_align_center = align_center;
            _move_to_play_anim = play_anim;
            m_IsMoveTo = mtt;
            m_HasSnap = true;
        }

        private void StartMoveTo(int first_last, bool play_anim, MoveToType mtt)
        {
            StopMoveTo();
            _move_to_first_last = first_last;
            _move_to_play_anim = play_anim;
            m_IsMoveTo = mtt;
            m_HasSnap = true;
        }

        /// <summary>
        /// Reports whether LateUpdate is currently steering toward a move-to target.
        /// </summary>
        public bool IsMoveTo { get { return m_IsMoveTo != MoveToType.None; } }

        private Vector2 _move_to_pos;
        /// <summary>
        /// Resolves the current target as an anchoredPosition, choosing the handler first, then the
        /// first/last code, then the stored position.
        /// </summary>
        private Vector2 GetMoveToTarget()
        {
            if (_move_to_bounds != null)
            {
                Bounds new_bounds = _move_to_bounds();
                return GetMoveToPos(new_bounds, _move_to_align_center);
            }
            if (_move_to_first_last != 0)
            {
                return GetFirstLastPos(_move_to_first_last);
            }
            return _move_to_pos;
        }

        /// <summary>
        /// First is anchored position (0,0); last offsets content by its hidden length, negative on
        /// x and positive on y: content 1200x1000 in a 500x500 view gives (-700, 500). Padded
        /// bounds make short axes 0.
        /// </summary>
        private Vector2 GetFirstLastPos(int first_last)
        {
            if (first_last == 1)
                return Vector2.zero;
            float h = m_ViewBounds.size.x-m_ContentBounds.size.x;
            float v = m_ContentBounds.size.y-m_ViewBounds.size.y;
            return new Vector2(h, v);
        }

        /// <summary>
        /// Centering returns view center minus target center. Otherwise each axis moves only as far
        /// as needed to bring the target inside the view, giving its low edge priority when the
        /// target is larger than the view.
        /// </summary>
        private Vector2 GetMoveToOffset(Bounds target_bounds, bool align_center)
        {
            Bounds vb = new Bounds(viewRect.rect.center, viewRect.rect.size);
            if (align_center)
            {
                return vb.center - target_bounds.center;
            }

            var min = vb.min;
            var max = vb.max;

            var target_min = target_bounds.min;
            var target_max = target_bounds.max;
            Vector2 delta = Vector2.zero;
            // Example: view x 0..500 and target 520..600 fail the first test, so delta.x = 500 -
            // 600 = -100, shifting content left until the target's right edge meets the view's.
            if (target_min.x < min.x)
            {
                delta.x = min.x - target_min.x;
            }
            else if (target_max.x > max.x)
            {
                delta.x = max.x - target_max.x;
            }

            if (target_min.y < min.y)
            {
                delta.y = min.y - target_min.y;
            }
            else if (target_max.y > max.y)
            {
                delta.y = max.y - target_max.y;
            }

            return delta;
        }

        /// <summary>
        /// Turns target bounds into an anchoredPosition target; used each frame for handler-based
        /// moves.
        /// </summary>
        private Vector2 GetMoveToPos(Bounds bounds, bool align_center)
        {
            Vector2 delta = GetMoveToOffset(bounds, align_center);

            Vector2 pos = m_Content.anchoredPosition;
            return pos + delta;
        }

        /// <summary>
        /// Rebuilds layout, then asks ugui_ext.Contains whether the target's RectTransform lies
        /// within the one from state, passing error_rate along.
        /// </summary>
        public bool IsTargetVisible(GameObject go, float error_rate)
        {
            EnsureLayoutHasRebuilt();

            RectTransform a = state.rectTransform;
            RectTransform b = go.transform as RectTransform;
            return ugui_ext.Contains(a, b, error_rate);
        }


        /// <summary>
        /// Writes content reference and settings in a fixed order that Load reads back field by
        /// field; enums go out as single bytes. Scrollbars, listeners and runtime state are not
        /// written.
        /// </summary>
        public override void Save(IResourceSaverEx saver, BinaryWriter bw)
        {
            base.Save(saver, bw);

            saver.WriteComponent(m_Content);

            bw.Write(m_Horizontal);
            bw.Write(m_Vertical);
            bw.Write((byte)m_MovementType);
            bw.Write(m_Elasticity);
            bw.Write(m_Inertia);
            bw.Write(m_DecelerationRate);
            bw.Write(m_ScrollSensitivity);
            bw.Write((byte)m_ItemSnapType);
            bw.Write((byte)m_MoveToSelection);
        }

        /// <summary>
        /// Must read exactly the order Save wrote; a changed or added field needs the same change
        /// in both methods or every later read shifts.
        /// </summary>
        public override void Load(IResourceLoaderEx loader, BinaryReader br)
        {
            base.Load(loader, br);

            m_Content = loader.ReadComponent() as RectTransform;

            m_Horizontal = br.ReadBoolean();
            m_Vertical = br.ReadBoolean();
            m_MovementType = (MovementType)br.ReadByte();
            m_Elasticity = br.ReadSingle();
            m_Inertia = br.ReadBoolean();
            m_DecelerationRate = br.ReadSingle();
            m_ScrollSensitivity = br.ReadSingle();
            m_ItemSnapType = (ItemSnapType)br.ReadByte();
            m_MoveToSelection = (MoveToSelection)br.ReadByte();
        }

        /// <summary>
        /// Returns runtime state to its initial values so the component can be reused. The toggle
        /// group listener is removed here because the cached reference is dropped below.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            m_IsMoveTo = MoveToType.None;
            m_HasSnap = false;

            // OnDisable can no longer reach the group once it is dropped here.
            if (_m_ToggleGroup)
                _m_ToggleGroup.onChanged.RemoveListener(OnToggleChange);
            _m_ToggleGroup = null;
            m_ToggleChanged = false;
            m_Dragging = false;
            m_IsMoving = false;
            m_CheckReachEdge = false;

            m_HasRebuiltLayout = false;

            _content_state = null;

            _move_to_bounds = null;
            _move_to_first_last = 0;

            _move_to_align_center = false;
            _move_to_play_anim = false;

            // Every listener of onValueChanged is removed, including any added by other
            // components.
            onValueChanged.RemoveAllListeners();
        }

    }
}
