/*
 * Tracks layout and graphic dirtiness for a UI hierarchy and runs a two-axis layout pass from each
 * layout root. SetLayoutDirty climbs to the layout root and queues it in a static list. The canvas
 * update side drains that list through GetSortedLayoutRebuildList and calls Rebuild, which
 * computes sizes bottom-up and then applies them top-down, width before height. Dirtiness is a
 * generation number compared with a static counter, so draining a list clears every flag at once.
 * Parent, canvas, mask depth and layout root are cached lazily and dropped by Reset when the
 * parent changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems {
    
    
    /// <summary>
    /// 需要更新某个元素时，有2步
    /// SetLayoutDirty 置脏
    /// Layout: CalculateSelfLayoutX, SetLayoutX
    /// PreRender: Rebuild
    /// </summary>
    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class UIState : MonoBehaviour, IFastComp, IPropertiesOwner {
        /// <summary>
        /// Cleared by ClearTmpGo and Clear.
        /// </summary>
        [NonSerialized]
        public object data;

        [NonSerialized]
        public object tips;

        [NonSerialized]
        public string creator;

        [NonSerialized]
        public string proto_id;

        public static int TraceCreate;

        [NonSerialized]
        public bool is_debug;

        [SerializeField]
        bool m_IgnoreLayout;

        [SerializeField]
        UseContentSize m_UseContentSize;

        [SerializeField]
        KeepSide m_KeepSide;

        /// <summary>
        /// Set by CheckInit. Load and Clear reset it so that the next CheckInit repeats the setup.
        /// Hierarchy callbacks and Rebuild do nothing while it is false.
        /// </summary>
        [NonSerialized]
        bool _has_init;

        [NonSerialized]
        bool _enabled;

        [NonSerialized]
        List<UIBehaviour> _bhv_list;

        [NonSerialized]
        protected Transform _transform;

        [NonSerialized]
        protected RectTransform _rect_transform;

        [NonSerialized]
        protected Canvas _canvas;

        [NonSerialized]
        public Graphic graphic;

        [NonSerialized]
        public LayoutCalculate calculate;

        [NonSerialized]
        public LayoutElement element;

        [NonSerialized]
        public LayoutGroup group;

        [NonSerialized]
        public Mask mask;

        [NonSerialized]
        public Toggle toggle;

        [NonSerialized]
        UIState _parent;

        [NonSerialized]
        Canvas _first_canvas;

        [NonSerialized]
        UIState _layout_root;

        [NonSerialized]
        bool _is_layout_root;

        /// <summary>
        /// Equals s_layout_rebuild_count while this object is marked in the current batch. 0 or any
        /// older value reads as clean, since the static counter starts at 1 and only grows.
        /// </summary>
        [NonSerialized]
        public int _layout_rebuild_count;

        [NonSerialized]
        public int _graphic_reguild_count;

        /// <summary>
        /// Cached direct children that take part in this object's group layout, or null when there
        /// is no enabled group. It is refreshed when _children_layout_count falls behind
        /// s_children_layout_count.
        /// </summary>
        [NonSerialized]
        List<UIState> _children_layout;

        [NonSerialized]
        int _children_layout_count;

        [NonSerialized]
        bool _sort_by_name;

        /// <summary>
        /// Preferred size per axis (x is width, y is height), written by CalculateSelfLayout and
        /// applied by SetLayout.
        /// </summary>
        [NonSerialized]
        Vector2 _best_size;

        [NonSerialized]
        Vector2 _flexible_size;

        /// <summary>
        /// Temporary objects that ClearTmpGo destroys.
        /// </summary>
        [NonSerialized]
        List<GameObject> _tmp_go_list;

        [NonSerialized]
        public string proto_key;

        [NonSerialized]
        public object proto_cache;

        /// <summary>
        /// Snapshot of the components, taken on first access to comps; components added later are
        /// not in it.
        /// </summary>
        [NonSerialized]
        Component[] _comps;

        [NonSerialized]
        Transform _trans;

        /// <summary>
        /// Incremented by each Load.
        /// </summary>
        [NonSerialized]
        int _id_count;

        /// <summary>
        /// -1 means not yet computed; otherwise it holds the number of enabled masks on this object
        /// and its ancestors.
        /// </summary>
        [NonSerialized]
        int _mask_depth_for_child = -1;

        /// <summary>
        /// Layout roots queued since the last drain. Each appears at most once per batch because of
        /// the generation check in SetLayoutDirtySelf.
        /// </summary>
        static List<UIState> s_layout_rebuild_list = new List<UIState>();

        static List<UIState> s_graphic_rebuild_list = new List<UIState>();

        static List<UIState> s_ret_list = new List<UIState>();

        /// <summary>
        /// Batch generation numbers start at 1, so an instance counter of 0 reads as clean.
        /// </summary>
        public static int s_layout_rebuild_count = 1;

        public static int s_children_layout_count = 1;

        public static int s_graphic_rebuild_count = 1;
        /// <summary>
        /// Outside editor builds, calls are removed along with the evaluation of their arguments.
        /// In the editor it logs only when is_debug is set.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void Trace(string fmt, params object[] args) {
            if (!is_debug) {
                return;
            }

            var msg = string.Format(fmt, args);
            global::Log.LogInfo("UIState, fc:{0}, name:{1}, msg:{2}, stack:{3}", Time.frameCount, name, msg, MyExpception.GetFramesDesc(1, 20));
        }

        public bool ignoreLayout {
            get {
                return m_IgnoreLayout;
            }

            // SetStruct returns true only when the value actually changed, so assigning the same
            // value does not queue a relayout.
            set {
                if (SetPropertyUtility.SetStruct(ref m_IgnoreLayout, value)) {
                    SetLayoutDirty();
                }
            }
        }

        public UseContentSize useContentSize {
            get {
                return m_UseContentSize;
            }

            set {
                if (SetPropertyUtility.SetStruct(ref m_UseContentSize, value)) {
                    SetLayoutDirty();
                }
            }
        }

        public KeepSide keepSide {
            get {
                return m_KeepSide;
            }

            set {
                if (SetPropertyUtility.SetStruct(ref m_KeepSide, value)) {
                    SetLayoutDirty();
                }
            }
        }

        public Canvas canvas {
            get {
                return _canvas;
            }
        }

        /// <summary>
        /// Initialises on first enable, then queues the layout root so that it lays out again with
        /// this object counted.
        /// </summary>
        void OnEnable() {
            _enabled = true;
            CheckInit();
            SetLayoutDirty();
        }

        /// <summary>
        /// Queues a relayout so the root lays out again without this object; Rebuild itself skips
        /// disabled objects.
        /// </summary>
        void OnDisable() {
            _enabled = false;
            SetLayoutDirty();
        }

        /// <summary>
        /// Runs once until Load or Clear clears _has_init. It caches the transforms, creates the
        /// behaviour list, lets each UIBehaviour on the object attach itself through InitState, and
        /// records a Canvas on the same object. transform and rectTransform return null until this
        /// has run.
        /// </summary>
        public void CheckInit() {
            if (_has_init) {
                return;
            }
            _has_init = true;
            _transform = base.transform;
            _rect_transform = _transform as RectTransform;
            _bhv_list = new List<UIBehaviour>();

            foreach (var c in comps) {
                var bhv = c as UIBehaviour;
                if (bhv != null) {
                    bhv.InitState(this);
                }
                if (c is Canvas) {
                    _canvas = c as Canvas;
                }
            }
        }

        public bool HasInit {
            get {
                return _has_init;
            }
        }

        public Transform transform {
            get {
                return _transform;
            }
        }

        public RectTransform rectTransform {
            get {
                return _rect_transform;
            }
        }

        /// <summary>
        /// Needs CheckInit to have run first, since _bhv_list is created there.
        /// </summary>
        public void AddBehaviour(UIBehaviour bhv) {
            _bhv_list.Add(bhv);
        }

        void OnBeforeTransformParentChanged() {
            if (!_has_init) {
                return;
            }
            foreach (var bhv in _bhv_list) {
                bhv._OnBeforeTransformParentChanged();
            }
        }

        void OnTransformParentChanged() {
            if (!_has_init) {
                return;
            }
            // Reset runs before the behaviours are notified, so any parent, canvas or layout root
            // they read is recomputed for the new parent.
            Reset();
            foreach (var bhv in _bhv_list) {
                bhv._OnTransformParentChanged();
            }
        }

        /// <summary>
        /// Drops every value derived from the hierarchy so the lazy getters recompute it. It also
        /// zeroes the dirty counters, which reads as clean for both layout and graphics.
        /// </summary>
        public void Reset() {
            _parent = null;
            _first_canvas = null;
            _mask_depth_for_child = -1;
            _layout_root = null;
            _is_layout_root = false;
            if (graphic != null) {
                graphic.ClearCanvas();//会置脏
            }
            _layout_rebuild_count = 0;
            _graphic_reguild_count = 0;
            _children_layout_count = 0;
            is_debug = false;
        }

        /// <summary>
        /// Finds the parent object's UIState and adds one to the parent GameObject when it has
        /// none, so walking upward gives every ancestor a state. The result is null only at a root
        /// transform and is cached until Reset.
        /// </summary>
        public UIState parent {
            get {
                if (_parent == null) {
                    var p = this.transform.parent;
                    if (p != null) {
                        _parent = p.GetComponent<UIState>();
                        if (_parent == null) {
                            _parent = p.gameObject.AddComponent<UIState>();//自动补充一个parent的state
                        }
                        _parent.CheckInit();
                    } else {
                        _parent = null;
                    }
                }
                return _parent;
            }
        }

        /// <summary>
        /// Nearest Canvas on this object or any ancestor, cached until Reset; null when there is
        /// none.
        /// </summary>
        public Canvas firstCanvas {
            get {
                if (_first_canvas == null) {
                    _first_canvas = canvas;
                    if (_first_canvas == null && parent != null) {
                        _first_canvas = parent.firstCanvas;
                    }	
                }
                return _first_canvas;
            }
        }

        /// <summary>
        /// Counts enabled masks strictly above this object. Example: the grandparent has an enabled
        /// mask and the parent has none, so parent.maskDepthForChild is 1 and this returns 1.
        /// </summary>
        public int maskDepth {
            get {
                return parent != null ? parent.maskDepthForChild : 0;
            }
        }

        int maskDepthForChild {
            get {
                if (_mask_depth_for_child < 0) {
                    _mask_depth_for_child = parent != null ? parent.maskDepthForChild : 0;
                    if (mask != null && mask.MaskEnabled()) {//mask是渲染时需要相应的，这与stencil相关。layout时，mask只需要确认，是否有Mask的组件控时候
                        _mask_depth_for_child += 1;
                    }
                }
                return _mask_depth_for_child;
            }
        }

        //测试用
        public List<UIState> GetLayoutTree() {
            return new List<UIState>();
        }

        /// <summary>
        /// Cached until Reset. It sets _is_layout_root as a side effect, so IsLayoutRoot only
        /// reflects the hierarchy after this getter has been read, for instance through
        /// SetLayoutDirty.
        /// </summary>
        public UIState layoutRoot {
            get {
                if (_layout_root == null) {
                    _layout_root = GetLayoutRoot();
                    _is_layout_root = _layout_root == this;
                }
                return _layout_root;
            }
        }

        //忽略自身的参与layout
        //被别人布局
        //布局于别人
        UIState GetLayoutRoot() {
            // An object that ignores layout is its own root even under a group. Otherwise the walk
            // climbs while the parent has an enabled LayoutGroup. With nested groups A over B over
            // C, the root of C is A when A's parent has no enabled group.
            if (m_IgnoreLayout) {
                return this;
            }
            if (parent == null || !parent.hasLayoutControl) {
                return this;
            }
            return parent.layoutRoot;
        }

        public bool IsLayoutRoot {
            get {
                return _is_layout_root;
            }
        }

        bool hasLayoutControl {
            get {
                return group != null && group.enabled;
            }
        }

        /// <summary>
        /// Swaps the pending list with the shared s_ret_list and clears the new pending list. Both
        /// generation counters then advance, so every object reads as clean and child caches
        /// rebuild on next use. The returned list is s_ret_list itself, which the next call of this
        /// method or of GetGraphicRebuildList swaps back and clears, so the caller must finish with
        /// it before either call.
        /// </summary>
        public static List<UIState> GetSortedLayoutRebuildList() {
            Swap(ref s_ret_list, ref s_layout_rebuild_list);
            s_layout_rebuild_list.Clear();
            ++s_layout_rebuild_count;
            ++s_children_layout_count;
            return s_ret_list;
        }

        /// <summary>
        /// Uses the same swap-and-advance as the layout getter, with the same limit on how long the
        /// returned list stays valid.
        /// </summary>
        public static List<UIState> GetGraphicRebuildList() {
            Swap(ref s_ret_list, ref s_graphic_rebuild_list);
            s_graphic_rebuild_list.Clear();
            ++s_graphic_rebuild_count;
            return s_ret_list;
        }

        static void Swap(ref List<UIState> a, ref List<UIState> b) {
            var t = a;
            a = b;
            b = t;
        }

        /// <summary>
        /// Example with s_layout_rebuild_count at 5. The first call on a child queues the root
        /// through SetLayoutDirtySelf (root count becomes 5) and stamps the child with 5. Further
        /// calls on that child or on the root in this batch do nothing. The child then reports
        /// IsLayoutDirty even though only the root is in the list.
        /// </summary>
        public void SetLayoutDirty() {
            if (_layout_rebuild_count != s_layout_rebuild_count) {
                layoutRoot.SetLayoutDirtySelf();
                _layout_rebuild_count = s_layout_rebuild_count;
            }
        }

        void SetLayoutDirtySelf() {
            if (_layout_rebuild_count != s_layout_rebuild_count) {
                _layout_rebuild_count = s_layout_rebuild_count;
                s_layout_rebuild_list.Add(this);
            }
        }

        /// <summary>
        /// Queues this object at most once per graphic batch; GetGraphicRebuildList drains the
        /// list.
        /// </summary>
        public void SetGraphicDrity() {
            if (_graphic_reguild_count != s_graphic_rebuild_count) {
                _graphic_reguild_count = s_graphic_rebuild_count;
                s_graphic_rebuild_list.Add(this);
            }
        }

        public bool IsLayoutDirty {
            get {
                return _layout_rebuild_count == s_layout_rebuild_count;
            }
        }

        public bool IsGraphicDirty {
            get {
                return _graphic_reguild_count == s_graphic_rebuild_count;
            }
        }

        [System.Diagnostics.Conditional("EDIT_MODE")]
        void AssertNotInLayoutRebuild() {
            if (CanvasUpdateRegistry.IsRebuildingLayout()) {
                throw new System.Exception("ValidNotInLayoutRebuild");
            }
        }

        /// <summary>
        /// Axis 0 is width and axis 1 is height; the Vector2 indexer throws for any other index.
        /// </summary>
        public float GetBestSize(int axis) {
            return _best_size[axis];
        }

        public void SetBestSize(int axis, float value) {
            _best_size[axis] = value;
        }

        public Vector2 GetBestSize() {
            return _best_size;
        }

        public void SetBestSize(Vector2 size) {
            _best_size = size;
        }

        public float GetFlexibleSize(int axis) {
            return _flexible_size[axis];
        }

        public bool SortByName {
            get {
                return _sort_by_name;
            }
            set {
                _sort_by_name = value;
            }
        }

        /// <summary>
        /// Rebuilds the cached child list at most once per children generation, which advances on
        /// each layout batch and on RebuildSelfLayout. Within one generation, hierarchy changes are
        /// not seen.
        /// </summary>
        public List<UIState> GetChildrenLayout() {
            if (_children_layout_count != s_children_layout_count) {
                _children_layout_count = s_children_layout_count;
                CacheChildrenLayout();
            }
            return _children_layout;
        }

        /// <summary>
        /// Collects direct children in sibling order that have a UIState, do not ignore layout and
        /// are activeSelf (their own flag, whatever their parents' state). Children without a
        /// UIState are skipped, not given one. The result is null without an enabled group.
        /// </summary>
        void CacheChildrenLayout() {
            if (group == null || !group.enabled) {
                _children_layout = null;
                return;
            }

            if (_children_layout == null) {
                _children_layout = new List<UIState>();
            } else {
                _children_layout.Clear();
            }

            var t = transform;
            for (var i = 0; i < t.childCount; ++i) {
                var state = t.GetChild(i).GetComponent<UIState>();
                if (state != null) {
                    if (!state.m_IgnoreLayout && state.gameObject.activeSelf) {
                        _children_layout.Add(state);
                    }
                }
            }
            // string.Compare here is culture-sensitive, not ordinal.
            if (_sort_by_name) {
                _children_layout.Sort((a, b) => {
                        return string.Compare(a.name, b.name);
                    });
            }
        }

        /// <summary>
        /// Only the layout root runs the layout pass, so a subtree is laid out once per batch.
        /// Width is calculated and applied before height is calculated, so the height pass sees
        /// widths already set on the rect transforms. Other stages do nothing for layout, and
        /// PreRender rebuilds an active graphic.
        /// </summary>
        public void Rebuild(CanvasUpdate executing) {
            if (!_has_init || !_enabled) {
                return;
            }
            switch (executing) {
            case CanvasUpdate.Layout:
                if (!IsLayoutRoot) {
                    break;
                }
                CalculateLayout(0);
                SetLayout(0);
                CalculateLayout(1);
                SetLayout(1);
                break;
            case CanvasUpdate.PreRender:
                if (graphic && graphic.IsActive()) {
                    graphic.Rebuild(executing);
                }
                break;
            }
        }

        /// <summary>
        /// Works in post-order: every child's best size is computed before this object's group
        /// measures the children. Ignored or inactive children are neither computed nor counted.
        /// </summary>
        void CalculateLayout(int axis) {
            var children_layout = GetChildrenLayout();
            if (children_layout != null) {
                for (var i = 0; i < children_layout.Count; ++i) {
                    children_layout[i].CalculateLayout(axis);
                }
                if (calculate != null && calculate.enabled) {
                    calculate.CalculateChildrenLayout(axis);
                }
            }

            CalculateSelfLayout(axis);
        }

        /// <summary>
        /// Picks one axis's best size. When that axis's flag is set in useContentSize, FromParent
        /// takes the parent's rect size minus its group padding. Otherwise it takes the group's
        /// preferred size, then the enabled graphic's best size, then 0. Without the flag, the
        /// current rect size is kept. Example: FromParent, parent width 300 and padding 10 left and
        /// 20 right give 270.
        /// </summary>
        internal void CalculateSelfLayout(int axis) {
            float best_size;
            float flexible = 0f;
            string type;
            // Stays -1 when there is no enabled group, so the graphic or 0 is used instead.
            float pre_size = -1f;
            if (group != null && group.enabled) {
                group.CalculateLayout(axis, out pre_size, out flexible);
            }

            var method = axis == 0 ? UseContentSize.Width : UseContentSize.Height;
            if ((m_UseContentSize & method) != 0) {
                if ((m_UseContentSize & UseContentSize.FromParent) != 0) {
                    var parent = this.parent;
                    if (parent != null) {
                        best_size = parent.rectTransform.rect.size[axis];
                        type = "parent";
                        var group = parent.group; 
                        if (group != null && group.enabled) {
                            var padding = group.padding;
                            if (axis == 0) {
                                best_size -= padding.left + padding.right;
                            } else {
                                best_size -= padding.top + padding.bottom;
                            }
                        }
                    } else {
                        best_size = 0f;
                        type = "empty";
                    }
                } else {
                    if (pre_size >= 0f) {
                        best_size = pre_size;
                        type = "group";
                    } else if (graphic != null && graphic.enabled) {
                        best_size = graphic.GetBestSize(axis);
                        type = "graphic";
                    } else {
                        best_size = 0f;
                        type = "empty";
                    }
                }
            } else {
                best_size = _rect_transform.rect.size[axis];
                type = "current";
            }

            // An enabled LayoutElement has the last word. A positive flexible size first clears
            // the best size, so the element's best size is worked out from 0 rather than from the
            // content.
            if (element != null && element.enabled) {
                if (axis == 0) {
                    //约束条件优先，先看最小宽高是多少
                    flexible = element.GetFlexibleWidth(flexible);
                    if (flexible > 0) {
                        best_size = 0;
                    }
                    best_size = element.GetBestWidth(best_size);
                } else {
                    flexible = element.GetFlexibleHeight(flexible);
                    if (flexible > 0) {
                        best_size = 0;
                    }
                    best_size = element.GetBestHeight(best_size);
                }
            }
            _best_size[axis] = best_size;
            _flexible_size[axis] = flexible;

            // Runs after both sizes for this axis are stored, so the calculator sees this object's
            // final values.
            if (calculate != null && calculate.enabled) {
                calculate.CalculateSelfLayout(axis);
            }
        }

        /// <summary>
        /// Works in pre-order: sets this rect's size along the axis with the current anchors, then
        /// lets its group place the children.
        /// </summary>
        void SetLayout(int axis) {
            if (axis == 0) {
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _best_size.x);
            } else {
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _best_size.y);
            }
            SetChildrenLayout(axis);
        }

        /// <summary>
        /// Recurses through SetChildrenLayout, not SetLayout, so below the root a child's rect is
        /// not sized from its _best_size here. Only enabled groups lay out their children, and the
        /// recursion stops at objects without one.
        /// </summary>
        void SetChildrenLayout(int axis) {
            if (group && group.enabled) {
                group.SetChildrenLayout(axis);
                var children_layout = GetChildrenLayout();
                if (children_layout != null) {
                    for (var i = 0; i < children_layout.Count; ++i) {
                        children_layout[i].SetChildrenLayout(axis);
                    }
                }
            }
        }

        /// <summary>
        /// Lays out this subtree at once, treating it as a layout root, when it is dirty or forced.
        /// Stamping 0 makes it read as clean. Removing it from the pending list keeps the batch
        /// from laying it out again. Advancing the children generation refreshes the cached child
        /// lists. The finally block restores the real root flag even if a rebuild throws.
        /// </summary>
        public void RebuildSelfLayout(bool force_rebuild) {
            if (!force_rebuild && !IsLayoutDirty) {
                return;
            }
            var saved = _is_layout_root;
            _is_layout_root = true;
            try {
                var state = this;
                state._layout_rebuild_count = 0;//预估了, 在下一帧也不可能被重建，因为被隔离了
                s_layout_rebuild_list.Remove(state);
                ++s_children_layout_count;

                state.Rebuild(CanvasUpdate.Prelayout);
                state.Rebuild(CanvasUpdate.Layout);
                state.Rebuild(CanvasUpdate.PostLayout);
            } finally {
                _is_layout_root = saved;
            }
        }

        /// <summary>
        /// Dictionary.Add throws when the key is already present; only m_IgnoreLayout is stored.
        /// </summary>
        public void SaveProperties(Dictionary<string,object> ht) {
            ht.Add("m_IgnoreLayout", m_IgnoreLayout);
        }

        /// <summary>
        /// Throws when the key is missing and does not mark layout dirty.
        /// </summary>
        public void LoadProperties(Dictionary<string,object> ht) {
            m_IgnoreLayout = (bool)ht["m_IgnoreLayout"];
        }

        /// <summary>
        /// Climbs canvas by canvas. If the nearest canvas is not a root canvas, it continues from
        /// the UIState on that canvas's parent transform. It returns null when no canvas is found
        /// or when a parent has no UIState.
        /// </summary>
        public Canvas FindRootCanvas() {
            var state = this;
            for (;;) {
                var canvas = state.firstCanvas;
                if (canvas == null) {
                    break;
                }
                if (canvas.isRootCanvas) {
                    return canvas;
                }
                state = canvas.transform.parent.GetComponent<UIState>();
                if (state == null) {
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// Logs the layout tree below this object with two spaces of indent per level; only
        /// children returned by GetChildrenLayout appear.
        /// </summary>
        public void DumpLayout() {
            var sb = new System.Text.StringBuilder();
            sb.AppendFormat("DumpLayout, name:{0}, root:{1}\n", name, layoutRoot);
            DumpLayout(sb, string.Empty);
            global::Log.LogInfo(sb.ToString());
        }

        void DumpLayout(System.Text.StringBuilder sb, string prefix) {
            sb.AppendFormat("{0}name:{1}\n", prefix, name);
            var children_layout = GetChildrenLayout();
            if (children_layout != null) {
                prefix += "  ";
                foreach (var c in GetChildrenLayout()) {
                    c.DumpLayout(sb, prefix);
                }
            }
        }

        public void AddTmpGo(GameObject go) {
            if (_tmp_go_list == null) {
                _tmp_go_list = new List<GameObject>();
            }
            _tmp_go_list.Add(go);
        }

        /// <summary>
        /// Destroys the temporary objects immediately, drops data and tips, then lets Reset clear
        /// the cached hierarchy state.
        /// </summary>
        public void ClearTmpGo() {
            data = null;
            tips = null;
            if (_tmp_go_list != null) {
                for (var i = 0; i < _tmp_go_list.Count; ++i) {
                    var go = _tmp_go_list[i];
                    if (go != null) {
                        DestroyImmediate(go);
                    }
                }
                _tmp_go_list.Clear();
            }
            Reset();
        }

        static List<UIState> s_state_list = new List<UIState>();
        /// <summary>
        /// Includes inactive objects. The static buffer is filled by GetComponentsInChildren and
        /// cleared after use.
        /// </summary>
        public static void ClearTmpGo(GameObject go) {
            go.GetComponentsInChildren(true, s_state_list);
            for (var i = 0; i < s_state_list.Count; ++i) {
                var state = s_state_list[i];
                state.ClearTmpGo();
            }
            s_state_list.Clear();
        }
        
        public int id_count {
            get {
                return _id_count;
            }
        }

        public Component[] comps {
            get {
                if (_comps == null) {
                    _comps = GetComponents<Component>();
                }
                return _comps;
            }
        }

        /// <summary>
        /// Taken from the first entry of the cached component array.
        /// </summary>
        public Transform t {
            get {
                if (_trans == null) {
                    _trans = comps[0] as Transform;
                }
                return _trans;
            }
        }

        /// <summary>
        /// The write order, bool then byte then byte, must match Load.
        /// </summary>
        public void Save(global::IResourceSaverEx saver, System.IO.BinaryWriter bw) {
            bw.Write(m_IgnoreLayout);
            bw.Write((byte)m_UseContentSize);
            bw.Write((byte)m_KeepSide);
        }

        /// <summary>
        /// Reads in Save's order. Reset and clearing _has_init then force CheckInit to run again,
        /// and _id_count counts the loads.
        /// </summary>
        public void Load(global::IResourceLoaderEx loader, System.IO.BinaryReader br) {
            m_IgnoreLayout = br.ReadBoolean();
            m_UseContentSize = (UseContentSize)br.ReadByte();
            m_KeepSide = (KeepSide)br.ReadByte();
            Reset();
            _has_init = false;
            ++_id_count;
        }

        public void PostLoad() {
        }

        /// <summary>
        /// Drops cached hierarchy data, user data and the sort flag, and requires CheckInit to run
        /// again.
        /// </summary>
        public void Clear() {
            Reset();
            data = null;
            tips = null;
            _has_init = false;
            _sort_by_name = false;
        }
    }
}
