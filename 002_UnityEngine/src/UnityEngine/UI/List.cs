/*
 * Shows one item GameObject per data element under this transform, in one of two modes. In the
 * static mode every element gets its own child, and all children are rebuilt on each update. In
 * the dynamic mode only the elements inside the parent ScrollRect's view get live items, and
 * layout padding stands in for the rest. UpdateItems is the entry point: it runs CheckInit once,
 * stores a type-erased update handler that later appends, removals and scroll events reuse, and
 * sends the data to the static or dynamic path. Items come from the loader's item creator when
 * Load has run, or otherwise from the shared item_cache pool cloning the first child. Selection
 * goes through a ToggleGroup; dynamic lists mirror it in a data list because their toggles get
 * recycled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine.UI
{
    /// <summary>
    /// Component whose child transforms are its items; in the template path child 0 is the hidden
    /// template, and the other children are items built from it.
    /// </summary>
    [AddComponentMenu("UI/Extend/List")]
    public class List : UIBehaviour
    {
        // 是否使用动态列表
        [SerializeField]
        private bool m_IsDynamic; // 默认值是不使用!

    /// <summary>
    /// When true and nothing is selected, _DynRestoreSelection selects the first data element if
    /// the group asks for a default; Clear sets it back to true.
    /// </summary>
    [NonSerialized]
    public bool selectDefault = true;
    /// <summary>
    /// Prototype id passed to the item creator in fast mode, also used as the prefix of item names;
    /// Save writes it and Load reads it back.
    /// </summary>
    [HideInInspector]
    public string item_proto_id;
    [HideInInspector]
    public string list_uni_id;
    /// <summary>
    /// Size of the first child, captured in Save and read in Load; GetItemDefaultSize returns it in
    /// fast mode.
    /// </summary>
    private Vector2 _item0_size;

    /// <summary>
    /// Static pool shared by every List, used only when _is_fast_ui is false; Alloc makes items
    /// from the template and Free takes them back.
    /// </summary>
    public static IItemCache item_cache;
    /// <summary>
    /// Chooses between the item creator path and the template/pool path for allocating, freeing and
    /// sizing items; Load sets it to true.
    /// </summary>
    private bool _is_fast_ui = true;

    /// <summary>
    /// Set by the first CheckInit so initialisation runs once; Load clears it so the next use
    /// re-initialises with the loaded group, and the isDynamic setter refuses changes once it is
    /// set.
    /// </summary>
    private bool _has_init = false;
    private IItemCreator _item_creator;

    // static list
    private GameObject _item0;
    /// <summary>
    /// Running counter appended to item names, e.g. "proto 0", "proto 1"; it is reset only in the
    /// template path of CheckInit.
    /// </summary>
    private int _alloc_count;
    /// <summary>
    /// Lazily measured template size for the template path; null until GetItemDefaultSize first
    /// measures it.
    /// </summary>
    private Vector2? _size0;

    private bool _has_toggle;
    private ToggleGroup _group;
    private ScrollRect _sr;
    /// <summary>
    /// Null until UpdateItems runs; RepaintItems, AppendItem(s) and RemoveItem(object) depend on it
    /// to fill items.
    /// </summary>
    private Action<GameObject, object> _update_handler;
    /// <summary>
    /// Last data_type seen while fly animation was enabled; a different value triggers the
    /// fly-out/fly-in pair.
    /// </summary>
    private int _data_type;

    /// <summary>
    /// Set on the copy that PlayFlyOut creates, so that copy can be told apart from the real list;
    /// Clear resets it.
    /// </summary>
    [NonSerialized]
    public bool is_clone;
    private HorizontalOrVerticalLayoutGroup _layout_group;
    /// <summary>
    /// Layout padding as it was at dynamic init; every padding computation starts from a clone of
    /// it, so extensions never pile up.
    /// </summary>
    private RectOffset _raw_padding;
    private ScrollRect _scroll_rect;
    /// <summary>
    /// Dynamic mode only: _data_list is the full ordered data, _sel_list holds selected data in
    /// insertion order, and _item_list holds the live items in display order.
    /// </summary>
    private List<object> _data_list;
    private List<object> _sel_list; // 被选择的列表
    private List<DynItem> _item_list; // id=>idx 列表
    /// <summary>
    /// Static, so it is shared by all lists; it buffers editor trace lines between StartTrace/Trace
    /// and EndTrace.
    /// </summary>
    private static List<string> _trace_list;
    /// <summary>
    /// Target of a pending dynamic scroll-to and its cached rect; _DynGetMoveToBounds looks the
    /// rect up again whenever it is null.
    /// </summary>
    private object _move_to_data;
    private RectTransform _move_to_rt;

    /// <summary>
    /// Global switch; when false, UpdateItems never plays the fly animation and leaves _data_type
    /// alone.
    /// </summary>
    static public bool enable_fly_anim = false;

    /// <summary>
    /// Lazy initialiser; repeated calls return at once. In fast mode it only resolves the toggle
    /// group and ScrollRect from the parents. In template mode it derives the toggle setup from the
    /// template's Toggle. In both modes it then runs _DynInit when the list is dynamic, after
    /// _group is known, because _DynInit changes the group's save mode.
    /// </summary>
    private void CheckInit()
    {
        if (_has_init)
        {
            return;
        }
        _has_init = true;

        if (_is_fast_ui)
        {
            if (_has_toggle)
            {
                // The group that Load read is kept.
                if (_group == null)
                    _group = GetComponentInParent<ToggleGroup>();
                _sr = GetComponentInParent<ScrollRect>();
            }
            else
            {
                _group = null;
                _sr = GetComponentInParent<ScrollRect>();
            }
        }
        else
        {
            // The template stays as hidden child 0, which is why _RemoveAll starts at index 1 in
            // this mode.
            _item0 = transform.GetChild(0).gameObject;
            _item0.SetActive(false);

            _alloc_count = 0;
            _size0 = null;

            _has_toggle = false;
            _group = null;
            var toggle = _item0.GetComponent<Toggle>();
            if (toggle != null)
            {
                // The template's toggle selection is cleared here, before any items are made from
                // the template.
                toggle.ClearSelection();
                if (toggle.group != null)
                {
                    _has_toggle = true;
                    _group = toggle.group;
                }
            }

            _sr = GetComponentInParent<ScrollRect>();
        }

        if (m_IsDynamic)
        {
            _DynInit();
        }
    }

    /// <summary>
    /// Gives the per-item length that _DynGetItemLenSp uses for off-screen estimates. In template
    /// mode the template is briefly activated, its layout rebuilt and its rect measured, then it is
    /// hidden again; the result is cached in _size0.
    /// </summary>
    public Vector2 GetItemDefaultSize()
    {
        if (_is_fast_ui)
        {
            return _item0_size;
        }

        if (!_size0.HasValue)
        {
            _item0.SetActive(true);
            _item0.GetComponent<UIState>().RebuildSelfLayout(true);
            _size0 = (_item0.transform as RectTransform).rect.size;
            _item0.SetActive(false);
        }
        return _size0.Value;
    }

    /// <summary>
    /// Gets an item from the creator or the pool, names it with the running counter, joins it to
    /// the list's toggle group unselected, parents it here and activates it.
    /// </summary>
    private GameObject AllocItem()
    {
        GameObject go;
        if (_is_fast_ui)
        {
            go = _item_creator.CreateItem(item_proto_id);
            go.name = item_proto_id + " " + _alloc_count++;
        }
        else
        {
            go = item_cache.Alloc(this, _item0).gameObject;
            go.name = _item0.name + " " + _alloc_count++;
        }

        var st = go.GetComponent<UIState>();
        // FreePos is reset to None, presumably so the parent layout can place pooled items.
        if (st.keepSide == KeepSide.FreePos)
        {
            st.keepSide = KeepSide.None;
        }

        // A missing Toggle is only logged; the item is still returned and used.
        if (_has_toggle)
		{
			var toggle = st.GetComponent<Toggle>();
			if (toggle != null)
			{
				toggle.isOn = false;
				toggle.group = _group;
			}
			else
			{
				Log.LogError("AllocItem, 在 item 上找不到 toggle! proto_id:{0}", item_proto_id);
			}
		}

        // worldPositionStays is false so the item keeps its local layout values; the item lands as
        // the last sibling, and the dynamic path reorders siblings afterwards.
        go.transform.SetParent(transform, false);
		go.SetActive(true);

		return go;
    }

    /// <summary>
    /// Detaches and clears the toggle before the item goes back to the creator or pool, so the
    /// group stops counting it and the next user gets it unselected.
    /// </summary>
    private void DestroyItem(GameObject go)
    {
        if (_has_toggle)
        {
            var toggle = go.GetComponent<Toggle>();
            toggle.group = null;
            toggle.isOn = false;
        }

        if (_is_fast_ui)
        {
            _item_creator.FreeItem(go);
        }
        else
        {
            item_cache.Free(this, go);
        }
    }

    /// <summary>
    /// Fences off mode-specific API: static-only members pass false, dynamic-only members pass
    /// true, and any mismatch with m_IsDynamic throws.
    /// </summary>
    private void ValidateDynamic(bool is_dynamic)
    {
        if (m_IsDynamic && !is_dynamic)
        {
            throw new Exception("不能设置为动态列表");
        }

        if (!m_IsDynamic && is_dynamic)
        {
            throw new Exception("需要设置为动态列表");
        }
    }

    private void ValidateHasToggle()
    {
        if (!_has_toggle)
        {
            throw new Exception("需要在 item 中添加 Toggle 组件");
        }
    }

    // ---------------------------- 属性 --------------------------

    public bool isDynamic
    {
        get { return m_IsDynamic; }
        // Only allowed before CheckInit, because CheckInit decides once whether _DynInit runs and
        // the dynamic lists exist.
        set {
			if (_has_init) {
				throw new Exception ("List 已经初始化, 不能改变是否动态!");
			}
			m_IsDynamic = value;
		}
    }

    /// <summary>
    /// Guards calls that fill items, since those need the handler stored by UpdateItems.
    /// </summary>
    private void ValidateHasUpdateHandler()
    {
        if (_update_handler == null)
        {
            throw new Exception("必须首先调用 UpdateItems");
        }
    }

    // ---------------------------- 公共 --------------------------

    public void RemoveAllItems(bool unsed = false)
    {
        // Before CheckInit the dynamic lists have not been created, so there is nothing to clear.
        if (!_has_init)
        {
            return;
        }

        _RemoveAll(true, true);
    }

    /// <summary>
    /// Frees children from the last one down to begin_idx, so the template at index 0 survives in
    /// template mode. The loop ends only if DestroyItem takes the child out of this transform.
    /// clear_data false keeps data and selection and drops only the live item bookkeeping, which is
    /// how the dynamic path rebuilds its window.
    /// </summary>
    private void _RemoveAll(bool clear_data, bool clear_handler)
    {
        var parent = transform;
        int begin_idx = _is_fast_ui ? 0 : 1;
        while (parent.childCount > begin_idx)
        {
            var go = parent.GetChild(parent.childCount - 1).gameObject;
            DestroyItem(go);
        }

        if (m_IsDynamic)
        {
            _DynOnRemoveAll(clear_data);
        }

        if (clear_handler)
        {
            _update_handler = null;
        }
    }

    /// <summary>
    /// A null list is treated as empty. The typed handler is wrapped so it can be stored and called
    /// with object data; appending data of another type to a dynamic list later would fail on the
    /// cast.
    /// </summary>
    public void UpdateItems<T>(List<T> list, Action<GameObject, T> UpdateUIHandler, int data_type = 0)
    {
        if (list == null)
        {
            list = new List<T>();
        }

        CheckInit();

        _update_handler = (GameObject go, object data) =>
        {
            UpdateUIHandler(go, (T)data);
        };

        // 如果强制刷新,那做个飞出飞入动画
        bool needAnimate = false;
        // Animates only when the global switch is on and data_type differs, e.g. passing 1 after
        // 0; calling again with the same type does not animate.
        if (enable_fly_anim && _data_type != data_type)
        {
            _data_type = data_type;
            needAnimate = true;
        }

        float wait_time = 0.0f;
        if (needAnimate)
        {
          // The copy is made before the data update, so it flies out with the old content while
          // this list is refilled and then flies in after the copy's duration.
          wait_time = PlayFlyOut();
        }

        if (m_IsDynamic)
        {
            this.UpdateDynList(list, UpdateUIHandler);
        }
        else
        {
            this.UpdateStaticList(list, UpdateUIHandler);
        }

        if (needAnimate)
        {
            PlayFlyIn(wait_time);
        }

    }

    /// <summary>
    /// Re-runs the stored handler on every child that has a UIState, using the data kept there,
    /// without rebuilding any item.
    /// </summary>
    public void RepaintItems()
    {
        if (_update_handler == null)
        {
            Log.LogError("RepaintItems, lost handler!");
            return;
        }

        var parent = transform;
        for (int i = 0; i < parent.childCount; ++i)
        {
            var child = parent.GetChild(i);
            var state = child.GetComponent<UIState>();
            if (state != null)
            {
                _update_handler(child.gameObject, state.data);
            }
        }
    }

    /// <summary>
    /// In dynamic mode the change goes into _sel_list and is then pushed to the live toggles, so
    /// data not on screen is applied when it scrolls into view. In static mode only an existing
    /// child's toggle is changed.
    /// </summary>
    public void SelectItemByData(object data, bool bSelect = true, bool clearOthers = true)
    {
        CheckInit();
        ValidateHasToggle();

        if (m_IsDynamic)
        {
            if (clearOthers)
            {
                _sel_list.Clear();
            }
            _DynSaveSelection(data, bSelect);
            _DynRestoreSelection();
        }
        else
        {
            if (clearOthers)
            {
                _group.SetAllTogglesOff();
            }

            var go = _StaticFindItemByData (data);
			if (go != null)
			{
				go.GetComponent<Toggle> ().isOn = bSelect;
			}
        }
    }

    /// <summary>
    /// Dynamic mode copies the whole data list into the selection, including elements without live
    /// items.
    /// </summary>
    public void SelectAll()
    {
        CheckInit();
        ValidateHasToggle();

        if (m_IsDynamic)
        {
            _sel_list.Clear();
            _sel_list.AddRange(_data_list);
            _DynRestoreSelection();
        }
        else
        {
            _group.SetAllTogglesOn();
        }
    }

    public void SelectNothing()
    {
        CheckInit();
        ValidateHasToggle();

        if (m_IsDynamic)
        {
            _sel_list.Clear();
            _DynRestoreSelection();
        }
        else
        {
            _group.SetAllTogglesOff();
        }
    }

    /// <summary>
    /// In dynamic mode the live toggle states are merged into _sel_list first; the returned element
    /// is the earliest selected, not the earliest in data order.
    /// </summary>
    public object GetFirstSelectedData()
    {
        CheckInit();
        ValidateHasToggle();

        if (m_IsDynamic)
        {
            _DynSaveSelection();
            return _sel_list.Count > 0 ? _sel_list[0] : null;
        }
        else
        {
            var toggle = _group.GetFirstSelected ();
            return toggle != null ? toggle.data : null;
        }
    }

    /// <summary>
    /// Returns a new list, so callers cannot change the internal selection through it.
    /// </summary>
    public List<object> GetSelectedDataList()
    {
        CheckInit();
        ValidateHasToggle();

        if (m_IsDynamic)
        {
            _DynSaveSelection();
            return new List<object>(_sel_list);
        }
        else
        {
            var list = new List<object>();
            var toggles = _group.GetSelectedItemList();
            foreach (var toggle in toggles)
            {
                list.Add(toggle.data);
            }
            return list;
        }
    }

    public bool HasSelection()
    {
        CheckInit();
        ValidateHasToggle();

        if (m_IsDynamic)
        {
            _DynSaveSelection();
            return _sel_list.Count > 0;
        }
        else
        {
            return _group.HasSelection();
        }
    }

    /// <summary>
    /// Dynamic lists go through MoveToItem because the first element may have no live item to
    /// scroll to.
    /// </summary>
    public void MoveToFirst(bool play_anim)
    {
        CheckInit();

        if (m_IsDynamic)
        {
            if (_data_list.Count > 0)
            {
                var data = _data_list[0];
                MoveToItem(data, false, play_anim);
            }
        }
        else
        {
            if (this.ItemCount > 0)
            {
                var go = GetItem(0);
                if (go != null)
                {
                    _sr.MoveToTarget(go, false, play_anim, ScrollRect.MoveToType.Default);
                }
            }
        }
    }

    public void MoveToLast(bool play_anim)
    {
        CheckInit();

        if (m_IsDynamic)
        {
            if (_data_list.Count > 0)
            {
                var data = _data_list[_data_list.Count - 1];
                MoveToItem(data, false, play_anim);
            }
        }
        else
        {
            if (this.ItemCount > 0)
            {
                var go = GetItem(this.ItemCount - 1);
                if (go != null)
                {
                    _sr.MoveToTarget(go, false, play_anim, ScrollRect.MoveToType.Default);
                }
            }
        }
    }

    /// <summary>
    /// Static lists scroll straight to the found child and do nothing if it is missing; dynamic
    /// lists start a move whose bounds are worked out on demand.
    /// </summary>
    public void MoveToItem(object data, bool align_center, bool play_anim)
    {
        CheckInit();

        if (m_IsDynamic)
        {
            _DynStartMoveTo(data, align_center, play_anim);
        }
        else
        {
            var go = _StaticFindItemByData(data);
            if (go != null)
            {
                _sr.MoveToTarget(go, align_center, play_anim, ScrollRect.MoveToType.Default);
            }
        }
    }

    public void MoveToFirstSelectedItem(bool align_center, bool play_anim)
    {
        var data = GetFirstSelectedData();
        if (data != null)
        {
            MoveToItem(data, align_center, play_anim);
        }
    }

    public GameObject FindItemByData(object data)
    {
        CheckInit();

        if (m_IsDynamic)
        {
            var item = _DynFindItemByData(data);
            return item != null ? item.go : null;
        }
        else
        {
            return _StaticFindItemByData(data);
        }
    }

    /// <summary>
    /// Only data with a live item can count as visible; error_rate is passed through to the
    /// ScrollRect check.
    /// </summary>
    public bool IsDataVisible(object data, float error_rate)
    {
        var go = FindItemByData(data);
        if (go != null)
        {
            return _sr.IsTargetVisible(go, error_rate);
        }
        return false;
    }

    /// <summary>
    /// In dynamic mode this returns null when the first data element has no live item.
    /// </summary>
    public GameObject GetFirstItem()
    {
        CheckInit();

        if (m_IsDynamic)
        {
            if (_data_list.Count > 0)
            {
                var data = _data_list[0];
                var item = _DynFindItemByData(data);
                return item != null ? item.go : null;
            }
        }
        else
        {
            if (this.ItemCount > 0)
            {
                return GetItem(0);
            }
        }

        return null;
    }

    // 二次动画，飞出飞入
    private float PlayFlyOut()
    {
      // The whole object is copied and marked as a clone; the fly-out duration is returned so
      // UpdateItems can delay the fly-in by it.
      GameObject newGameObject = ugui_ext.CreateCopy(gameObject);
      var list = newGameObject.GetComponent<List>();
      list.is_clone = true;
      var slideAnim = newGameObject.GetOrCreateComponent<ListSlideAnim>();
      slideAnim.StartFlyOut(true);

      return slideAnim.duration;
    }

    private void PlayFlyIn(float wait_time)
    {
      var slideAnim = gameObject.GetOrCreateComponent<ListSlideAnim>();
      slideAnim.StartFlyIn(wait_time);
    }

    // ---------------------------- 序列化 --------------------------
    public override void Save(IResourceSaverEx saver, BinaryWriter bw)
    {
        // Captures template size and toggle group from the first child, then writes in this order:
        // dynamic flag, proto id, size, toggle flag, and the group only when a toggle exists. Load
        // must read in the same order. With no children it logs, destroys this component and its
        // ListSlideAnim, and writes nothing after the base data.
        base.Save(saver, bw);

        var tr = this.transform;
        if (tr.childCount > 0)
        {
            var rt = transform.GetChild(0) as RectTransform;
            var toggle = rt.GetComponent<Toggle>();
            _item0_size = rt.rect.size;
            if (toggle != null)
            {
                _has_toggle = true;
                _group = toggle.group;
            }
            else
            {
                _has_toggle = false;
                _group = null;
            }
        }
        else
        {
            Debug.LogErrorFormat("List.Save, no children! list:{0}, root:{1}", name, tr.root);

            var sa = GetComponent<ListSlideAnim>();
            if (sa != null)
            {
                DestroyImmediate(sa, true);
            }
            DestroyImmediate(this, true);
            return;
        }

        bw.Write(m_IsDynamic);
        bw.Write(this.item_proto_id);
        BinaryIOUtils.Write(bw, _item0_size);
        bw.Write (_has_toggle);
        if (_has_toggle)
        {
            saver.WriteComponent(_group);
        }
    }

    /// <summary>
    /// Reads the fields in Save's order, clears _has_init so CheckInit runs again with the loaded
    /// group, and switches to fast mode with the loader's item creator.
    /// </summary>
    public override void Load(IResourceLoaderEx loader, BinaryReader br)
    {
        base.Load(loader, br);

        m_IsDynamic = br.ReadBoolean();
        item_proto_id = br.ReadString();
        _item0_size = br.Read_Vector2();
        _has_toggle = br.ReadBoolean();
        if (_has_toggle)
        {
            _group = loader.ReadComponent() as ToggleGroup;
        }

		_has_init = false;

        _is_fast_ui = true;
        _item_creator = loader.ItemCreator;
    }

    /// <summary>
    /// Resets the component for reuse. The scroll listener is removed so a ScrollRect that outlives
    /// this list stops calling OnScrollChange; _trace_list is static, so clearing it affects every
    /// list.
    /// </summary>
    public override void Clear()
    {
        base.Clear();

        selectDefault = true;
        _item_creator = null;

        _group = null;
        _sr = null;
        _update_handler = null;
        _data_type = 0;

        is_clone = false;
        _layout_group = null;
        if (_scroll_rect != null)
        {
            _scroll_rect.onValueChanged.RemoveListener(OnScrollChange);
            _scroll_rect = null;
        }
        _data_list = null;
        _sel_list = null;
        _item_list = null;
        _trace_list = null;
        _move_to_data = null;
        _move_to_rt = null;
    }

    // ---------------------------- 详细 --------------------------
    // 动态列表
	public RectOffset GetRawPadding()
	{
		return _raw_padding;
	}

    // --------------------- dyn - 基本操作 ---------------------
    public HorizontalOrVerticalLayoutGroup layoutGroup
    {
        get { return _layout_group; }
    }

    public ScrollRect scrollRect
    {
        get { return _scroll_rect; }
    }

    /// <summary>
    /// clear_data false keeps data and selection; live item bookkeeping is always dropped, because
    /// the matching children were just freed.
    /// </summary>
    private void _DynOnRemoveAll(bool clear_data)
    {
        if (clear_data)
        {
            _data_list.Clear();
            _sel_list.Clear();
        }
        _item_list.Clear();
    }

    /// <summary>
    /// Needs a HorizontalOrVerticalLayoutGroup on this object and a ScrollRect above it. The
    /// padding is cloned before any extension. The group's save mode is turned off because the list
    /// tracks selection itself in _sel_list.
    /// </summary>
    private void _DynInit()
    {
        _layout_group = GetComponent<HorizontalOrVerticalLayoutGroup>();
        _raw_padding = _layout_group.padding.Clone();

        _scroll_rect = GetComponentInParent<ScrollRect>();
        _scroll_rect.onValueChanged.AddListener(OnScrollChange);

        if (_has_toggle)
        {
            _group.saveMode = SelectionSaveMode.None; // 存储列表,我们需要自己处理
        }

        _data_list = new List<object>();
        _sel_list = new List<object>();
        _item_list = new List<DynItem>();
    }

    /// <summary>
    /// Every scroll moves the window of live items with data_changed false, so handlers run only on
    /// newly allocated items.
    /// </summary>
    private void OnScrollChange(Vector2 pos)
    {
        _DynUpdateList(false, true);
    }

    [Conditional("UNITY_EDITOR")]
    private void StartTrace()
    {
        var stack = MyExpception.GetFramesDesc(2, 5);
    }

    /// <summary>
    /// Editor-only: joins the buffered trace lines and logs them, but only when DebugMe is set.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    private void EndTrace()
    {
        if (_trace_list == null)
        {
            return;
        }

        if (!DebugMe)
        {
            return;
        }

        var s = string.Join("\n", _trace_list.ToArray());
        _trace_list = null;
        Log.LogInfo(s);
    }

    [Conditional("UNITY_EDITOR")]
    private void Trace(string fmt, params object[] args)
    {
        if (_trace_list == null)
        {
            _trace_list = new List<string>();
        }

        var s = string.Format(fmt, args);
        s += ", ap:" + state.rectTransform.anchoredPosition;
        _trace_list.Add(s);
    }

    /// <summary>
    /// Refills the existing _data_list object rather than replacing it, so a list obtained from
    /// GetInnerDataList keeps pointing at current data.
    /// </summary>
    private void UpdateDynList<T>(List<T> list, Action<GameObject, T> UpdateUIHandler)
    {
        // NOTE 所有函数调用内部函数进行逻辑处理, 去除代码重复
        _DynChangeDataAndUpdateList(() =>
        {
            _data_list.Clear();
              foreach (var data in list)
              {
                  _data_list.Add(data);
              }
        });
    }

    /// <summary>
    /// Returns the live internal list; edits made through it show only after the next update.
    /// </summary>
    public List<object> GetInnerDataList()
    {
        ValidateDynamic(true);
        return _data_list;
    }

    /// <summary>
    /// IndexOf uses Equals, so the first equal element's index is returned, or -1 when there is
    /// none.
    /// </summary>
    public int GetDataIndex(object data)
    {
        ValidateDynamic(true);
        return _data_list.IndexOf(data);
    }

    /// <summary>
    /// With append_last false the whole range is inserted at the front, keeping its own order.
    /// </summary>
    public void AppendItems(IEnumerable<object> list, bool append_last = true)
    {
        ValidateDynamic(true);
        ValidateHasUpdateHandler();

        _DynChangeDataAndUpdateList(() =>
        {
            if (append_last)
            {
                _data_list.AddRange(list);
            }
            else
            {
                _data_list.InsertRange(0, list);
            }
        });
    }

    public void AppendItem(object data, bool append_last = true)
    {
        ValidateDynamic(true);
        ValidateHasUpdateHandler();

        _DynChangeDataAndUpdateList(() =>
            {
                if (append_last)
                {
                    _data_list.Add(data);
                }
                else
                {
                    _data_list.Insert(0, data);
                }
            });
    }

    /// <summary>
    /// Removes only the first element equal to data.
    /// </summary>
    public void RemoveItem(object data)
    {
        ValidateDynamic(true);
        ValidateHasUpdateHandler();

        _DynChangeDataAndUpdateList(() => {
            _data_list.Remove(data);
        });
    }

    /// <summary>
    /// Order matters. Toggle states are saved while the live items still match the old data; then
    /// the data changes; selections whose data is gone are dropped; any pending move-to is
    /// cancelled because indexes may have shifted; finally the window is rebuilt with data_changed
    /// true.
    /// </summary>
    private void _DynChangeDataAndUpdateList(Action change_data_handler)
    {
        // change data
        if (_has_toggle)
        {
            _DynSaveSelection();
        }

        change_data_handler();

        if (_has_toggle)
        {
            _DynRemoveExpireSelection();
        }

        _DynStopMoveTo ();

        _DynUpdateList(true, false);
    }

    /// <summary>
    /// Anchors the refresh on the first visible live item, or creates one by estimate, then fills
    /// around it, corrects the scroll position and restores selection.
    /// </summary>
    private void _DynUpdateList(bool data_changed, bool is_scroll)
    {
        StartTrace();

        // 空逻辑
        if (_data_list.Count == 0)
        {
            // Empty data with a change clears all items, and the padding falls back to the raw
            // padding; a scroll on empty data does nothing.
            if (data_changed)
            {
                _RemoveAll(false, false);
                _DynRebuildLayout();
            }
            EndTrace();
            return;
        }

        // 保存选中
        if (_has_toggle && !data_changed)
        {
            _DynSaveSelection();
        }

        // 读取参数
        bool is_horz = _layout_group.IsHorz;
        var root = this.state.rectTransform;

        // The view rect in content space is reduced to a 1D range along the layout axis, which all
        // later range maths uses.
        var view_rect = _scroll_rect.GetViewRectInContent();
        var view_range = Range2.FromRect(view_rect, is_horz, true);

        // 找到第一个可见的, 要求:
        // 1.清理不可见的位置到合适的位置
        // 2.如果列表为空, 第一次列表加载的时候, 创建第一个元素

        bool check_contains_data = data_changed;
        Range2 first_range;
        // After a data change, items whose data was removed are skipped so they cannot serve as
        // the anchor.
        var first_item = _DynGetFirstVisibleItem(view_range, check_contains_data, out first_range);
        if (first_item == null)
        {
            first_item = _DynCreateFirstVisibleItem(view_range, is_scroll);
            if (first_item == null)
            {
                EndTrace();
                return;
            }

            // 因为是重新创建第一个，读取尽量保持新一些
            view_rect = _scroll_rect.GetViewRectInContent();
            view_range = Range2.FromRect(view_rect, is_horz, true);
            first_range = null; // 不需要矫正滚动
        }

        _DynExpandItems(view_range, first_item, data_changed);

        // 保持滑动不变
        if (first_range != null)
        {
            _DynKeepScrollPos(first_item, first_range);
        }

        if (_has_toggle)
        {
            _DynRestoreSelection();
        }

        EndTrace();
    }

    /// <summary>
    /// Scans live items in display order and returns the first whose range overlaps the view, along
    /// with that range.
    /// </summary>
    private DynItem _DynGetFirstVisibleItem(Range2 view_range, bool check_data, out Range2 first_range)
    {
        bool is_horz = _layout_group.IsHorz;

        first_range = null;
        foreach (var item in _item_list)
        {
            if (check_data)
            {
                if (!_data_list.Contains(item.data))
                {
                    continue;
                }
            }

            var r = item.rt.GetRectInParent();
            var range = Range2.FromRect(r, is_horz, true);
            bool is_visible = view_range.ContainsAny(range);
            if (is_visible)
            {
                first_range = range;
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Frees all items and estimates which element sits at the view start. Example: len_sp 100, top
    /// padding 10, view min 260 gives 250 / 100 = 2.5, floored to index 2. A negative start is
    /// stepped forward by len_sp while view range remains: -30 with range 300 becomes 70, which is
    /// index 0. With -250 and range 150 it stops at -50, giving index -1.
    /// </summary>
    private DynItem _DynCreateFirstVisibleItem(Range2 view_range, bool is_scroll)
    {
        bool is_horz = _layout_group.IsHorz;

        // 清理所有的 item
        _RemoveAll(false, false);

        //  计算出足够的 padding并且重新排序
        int data_count = _data_list.Count;
        if (data_count == 0)
        {
            return null;
        }

        var len_sp = _DynGetItemLenSp();
        int first_data_idx;

        float view_min = view_range.min;
        view_min -= is_horz ? _raw_padding.left : _raw_padding.top;

        // 超出上边界, 矫正到可见区域
        if (view_min < 0)
        {
            float left_size = view_range.Range;
            // NOTE 在边界之上
            while (view_min < 0 && left_size > 0)
            {
                view_min += len_sp;
                left_size -= len_sp; // --> 保证至少有一个
            }
        }

        // NOTE 向下取整 -37/100 = -1, 所以少1,然后多算一个
        first_data_idx = Mathf.FloorToInt(view_min / len_sp);
        // NOTE (0, cnt)
        if (first_data_idx < 0 || first_data_idx >= data_count)
        {
            // Out-of-range estimates create no item. Instead the leading (index below 0) or
            // trailing (index at or past the end) padding grows by data_count * len_sp, e.g. 5 *
            // 100 = 500, the layout is rebuilt and null is returned.
            if (first_data_idx < 0)
            {
                int l = (int)(data_count * len_sp);
                RectOffset padding = _raw_padding.Clone();
                padding.Extend(l, 0, is_horz);
                _layout_group.padding = padding;
                _layout_group.RebuildSelfLayout (true);
            }
            else
            {
                int r = (int)(data_count * len_sp);
                RectOffset padding = _raw_padding.Clone();
                padding.Extend(0, r, is_horz);
                _layout_group.padding = padding;
                _layout_group.RebuildSelfLayout (true);
            }

            return null;
        }

        // 分配并且创建
        var data = _data_list[first_data_idx];
        // The single new item is laid out by _DynRebuildLayout, whose leading padding of index *
        // len_sp places it at its estimated position.
        var new_item = _DynAllocItem(data);

        _item_list.Add(new_item);

        _DynRebuildLayout();

        return new_item;
    }

    // 敞开 view_range 的范围,允许超出界限
    private void _DynExpandItems(Range2 view_range, DynItem first_item, bool data_changed)
    {
        float sp = _layout_group.spacing;
        bool is_horz = _layout_group.IsHorz;

        // 拷贝数据
        var data = first_item.data;
        int first_data_idx = _data_list.IndexOf(data);
        if (data_changed)
        {
            data = _data_list[first_data_idx];
        }

        var r = first_item.rt.GetRectInParent();
        var range = Range2.FromRect(r, is_horz, true);

        // The anchor's data has to be in the data list: it was either checked for by
        // _DynGetFirstVisibleItem or taken from it by _DynCreateFirstVisibleItem.
        if (first_data_idx < 0)
        {
            throw new Exception("_DynExpandItems, invalid first_data_idx:" + first_data_idx);
        }

        // 两个链表指针
        var prev_item_list = _item_list;
        // The previous list becomes a pool to take reusable items from, and _item_list is rebuilt
        // in display order.
        _item_list = new List<DynItem>();

        prev_item_list.Remove(first_item);
        _DynAddItemToList(false, first_item);
        if (data_changed)
        {
            // After a data change, reused items get the handler run again because their content
            // may differ.
            _DynUpdateItem(first_item, data);
        }

        // 保证.
        // 初始化上下计数器

        // NOTE -1 表示没有更新后的 数据
        int data_idx_fm = first_data_idx - 1;
        // 少于0,越出边界
        float top_left = range.min - view_range.min;
        while (top_left > 0)
        {
            if (data_idx_fm < 0)
            {
                break;
            }

            var data0 = _data_list[data_idx_fm--];
            var item_0 = _DynFindPrevItem(prev_item_list, data0);
            if (item_0 == null)
            {
                item_0 = _DynAllocItem(data0);
            }
            else
            {
                if (data_changed)
                {
                    _DynUpdateItem(item_0, data0);
                }
            }
            _DynAddItemToList(true, item_0);
            top_left -= item_0.size + sp;
        }

        // 可以超出1个
        int data_idx_to = first_data_idx + 1;
        float bottom_left = view_range.max - range.max;
        while (bottom_left > 0)
        {
            if (data_idx_to >= _data_list.Count)
            {
                break;
            }

            var data1 = _data_list[data_idx_to++];
            var item_1 = _DynFindPrevItem(prev_item_list, data1);
            if (item_1 == null)
            {
                item_1 = _DynAllocItem(data1);
            }
            else
            {
                if (data_changed)
                {
                    _DynUpdateItem(item_1, data1);
                }
            }
            _DynAddItemToList(false, item_1);
            bottom_left -= item_1.size + sp;
        }

        // 删除多余的 -- 需要保留值
        foreach (var item in prev_item_list)
        {
            DestroyItem(item.go);
        }

        // 减少被修改
        for (int i = 0; i < _item_list.Count; ++i)
        {
            var item = _item_list[i];
            // Sibling indices start at 1 and are only set when they differ, which avoids layout
            // churn.
            item.rt.SetSiblingIndexIfNeed(i + 1); // 比 padding 大
        }

        // Padding is recomputed from the data indexes of the first and last live items.
        _DynRebuildLayout();
    }

    /// <summary>
    /// A match is removed from the pool, so each old item is reused at most once; with duplicate
    /// data the first match wins.
    /// </summary>
    private DynItem _DynFindPrevItem(List<DynItem> prev_item_list, object data)
    {
        for (int i = 0; i < prev_item_list.Count; ++i)
        {
            var it = prev_item_list[i];
            if (it.data.Equals(data))
            {
                prev_item_list.Remove(it);
                return it;
            }
        }
        return null;
    }

    /// <summary>
    /// Compares the anchor's start before and after the relayout. Shifts of 4 units or more are
    /// passed to CorrectScrollPos so the content under the view does not jump, e.g. 300 to 320
    /// gives a correction of (0, 20) on a vertical list; smaller shifts are ignored.
    /// </summary>
    private void _DynKeepScrollPos(DynItem first_item, Range2 first_range)
    {
        bool is_horz = _layout_group.IsHorz;

        var r2 = first_item.rt.GetRectInParent();
        var range = Range2.FromRect(r2, is_horz, true);

        float min0 = first_range.min;
        float min1 = range.min;
        float diff = min1 - min0;
        if (Mathf.Abs(diff) >= 4)
        {
            Vector2 offset = is_horz ? new Vector2(diff, 0) : new Vector2(0, diff);
            _scroll_rect.CorrectScrollPos(offset);
        }
    }

    private void _DynRebuildLayout()
    {
        _layout_group.padding = _DynGetPadding();
        _layout_group.RebuildSelfLayout (true);
    }

    /// <summary>
    /// Leading padding stands for the elements before the first live item and trailing padding for
    /// those after the last. Example: 20 elements, live 5..9, len_sp 100 gives 500 and 1000. When
    /// data is non-empty it needs at least one live item.
    /// </summary>
    private RectOffset _DynGetPadding()
    {
        int cnt_all = _data_list.Count;
        if (cnt_all == 0)
        {
            return _raw_padding.Clone ();
        }

        int cnt_view = _item_list.Count;
        if (cnt_view == 0)
        {
            throw new Exception("item 为空不能调用该函数");
        }

        bool is_horz = _layout_group.IsHorz;
        var item_0 = _item_list[0];
        var item_1 = _item_list[cnt_view - 1];

        int idx_0 = _data_list.IndexOf(item_0.data);
        int idx_1 = _data_list.IndexOf(item_1.data);

        int cnt_0 = idx_0;
        int cnt_1 = cnt_all - 1 - idx_1;

        float len_sp = _DynGetItemLenSp();

        int left = (int)(cnt_0 * len_sp);
        int right = (int)(cnt_1 * len_sp);
        RectOffset new_padding = _raw_padding.Clone ();
        new_padding.Extend(left, right, is_horz);

        return new_padding;
    }

    /// <summary>
    /// The handler runs first, then the data is stored on UIState and the layout rebuilt, so the
    /// measured size along the axis reflects the content; the fill loops use that size.
    /// </summary>
    private DynItem _DynAllocItem(object data)
    {
        var is_horz = _layout_group.IsHorz;

        var go = AllocItem();

        var rt = go.transform as RectTransform;
        var state = go.GetComponent<UIState>();
        Toggle toggle = _has_toggle ? go.GetComponent<Toggle>() : null;
        _DynUpdateItem(go, data);

        state.data = data;
        state.RebuildSelfLayout(true);

        var item = new DynItem()
        {
            go = go,
            rt = rt,
            toggle = toggle,
            data = data,
            size = is_horz ? rt.rect.size.x : rt.rect.size.y,
        };

        return item;
    }

    private void _DynAddItemToList(bool set_first, DynItem item)
    {
        if (set_first)
        {
          _item_list.Insert(0, item);
        }
        else
        {
          _item_list.Add(item);
        }
    }

    private void _DynUpdateItem(DynItem item, object data)
    {
        item.data = data;
        _DynUpdateItem(item.go, data);
    }

    /// <summary>
    /// Handler exceptions are logged with a stack and swallowed, so one bad element neither stops
    /// the fill nor loses the item.
    /// </summary>
    private void _DynUpdateItem(GameObject go, object data)
    {
        try
        {
          _update_handler(go, data);
        }
        catch (Exception e)
        {
          Log.LogError("_DynUpdateItem, error:{0}, stack:{1}", e, MyExpception.GetFramesDesc(0, 20));
        }
        finally
        {
        }
    }

    /// <summary>
    /// Uses the default item size rather than measured sizes, so off-screen positions are
    /// estimates, e.g. 80 + spacing 10 = 90.
    /// </summary>
    private float _DynGetItemLenSp()
    {
        bool is_horz = _layout_group.IsHorz;
        float sp = _layout_group.spacing;
        var item_size = this.GetItemDefaultSize();
        float item_len = is_horz ? item_size.x : item_size.y;

        // NOTE 添加一个间隔
        return item_len + sp;
    }

    /// <summary>
    /// For a single-select group with any toggle on, the old selection is cleared first so the
    /// toggle that is on replaces it. Each live toggle's state is then merged in, and off-screen
    /// selections are otherwise kept.
    /// </summary>
    private void _DynSaveSelection()
    {
        if (!_group.allowMultiSelect && _group.AnyTogglesOn())
        {
          _sel_list.Clear();
        }

        foreach (var it in _item_list)
        {
            _DynSaveSelection(it.data, it.toggle.isOn);
        }
    }

    /// <summary>
    /// Keeps _sel_list free of duplicates; deselecting data that is not there is a no-op.
    /// </summary>
    private void _DynSaveSelection(object data, bool bSelect)
    {
        if (bSelect)
        {
            if (!_sel_list.Contains(data))
            {
                _sel_list.Add(data);
            }
        }
        else
        {
            _sel_list.Remove(data);
        }
    }

    private void _DynRemoveExpireSelection() // 失效的选择
    {
        // The index steps back after each RemoveAt so the element that shifts into the slot is
        // still checked.
        for (int i = 0; i < _sel_list.Count; ++i)
        {
            var data = _sel_list[i];
            if (!_data_list.Contains(data))
            {
                _sel_list.RemoveAt(i);
                --i;
            }
        }
    }

    private void _DynRestoreSelection()
    {
        // 保证都被选中
        if (selectDefault && _sel_list.Count == 0 && _data_list.Count > 0 && _group.NeedSelectDefault)
        {
            // Default selection goes to the first data element only when nothing is selected and
            // the group asks for a default.
            _sel_list.Add(_data_list[0]);
        }

        foreach (var it in _item_list)
        {
            bool is_selected = _sel_list.Contains(it.data);
            it.toggle.isOn = is_selected; // 这个会触发 OnValueChange 事件
        }
    }

    /// <summary>
    /// Returns null before dynamic init and whenever the data has no live item; the match uses
    /// Equals.
    /// </summary>
    private DynItem _DynFindItemByData(object data)
    {
        if (_item_list == null)
        {
            return null;
        }

        foreach (var it in _item_list)
        {
            if (it.data.Equals(data))
            {
                return it;
            }
        }
        return null;
    }

    /// <summary>
    /// Cancels any earlier move and hands the ScrollRect a bounds callback rather than fixed
    /// bounds, so the target is resolved each time it is asked for while items are recycled.
    /// </summary>
    private void _DynStartMoveTo(object data, bool align_center, bool play_anim)
    {
        _DynStopMoveTo();
        _move_to_data = data;
        _scroll_rect.MoveToTarget(_DynGetMoveToBounds, align_center, play_anim);
    }

    private void _DynStopMoveTo()
    {
        _move_to_data = null;
        _move_to_rt = null;
        _scroll_rect.StopMoveTo();
    }

    /// <summary>
    /// Uses the live item's bounds when one exists, otherwise an estimate; if neither is possible
    /// the move is stopped and default Bounds are returned.
    /// </summary>
    private Bounds _DynGetMoveToBounds()
    {
        // 如果 rt 注销了,重新分配
        if (_move_to_rt == null)
        {
            var item = _DynFindItemByData(_move_to_data);
            if (item != null)
            {
                _move_to_rt = item.rt;
            }
        }

        // 如果还存在,使用默认的方法获得
        if (_move_to_rt != null)
        {
            return _scroll_rect.GetBounds(_move_to_rt);
        }

        // 不存在,动态计算出
        var bounds = _DynCalcuateBounds(_move_to_data);
        if (!bounds.HasValue)
        {
            _DynStopMoveTo();
            bounds = new Bounds (); // 错误情况
        }

        return bounds.Value;
    }

    // 如果目标不可见,且不能直接使用 dyn_item,计算目标的可见的位置
    private Bounds? _DynCalcuateBounds(object data)
    {
        bool is_horz = _layout_group.IsHorz;

        int data_idx = _data_list.IndexOf(_move_to_data);
        if (data_idx < 0)
        {
            Log.LogError("no data:{0}", _move_to_data);
            return null;
        }

        var item = _item_list.GetFirst();
        if (item == null)
        {
            Log.LogError("no item");
            return null;
        }

        int item_idx = _data_list.IndexOf(item.data);
        if (data_idx > item_idx)
        {
            item = _item_list.GetLast();
            item_idx = _data_list.IndexOf(item.data);
        }

        float len_sp = _DynGetItemLenSp();
        int idx = data_idx - item_idx;
        float delta = idx * len_sp;
        var b = _scroll_rect.GetBounds(item.rt);
        var c = b.center;
        if (is_horz)
        {
            c.x += delta;
        }
        else
        {
            c.y -= delta;
        }
        b.center = c;
        return b;
    }

    /// <summary>
    /// Book-keeping for one live dynamic item; size is its measured length along the layout axis.
    /// </summary>
    private class DynItem
    {
        public GameObject go;
        public RectTransform rt;
        public Toggle toggle;
        public object data;
        public float size; // item ui 的大小

        public override string ToString()
        {
            return string.Format("DynItem(go:{0}, data:{1}, size:{2})", go.name, data, size);
        }
    }

    // --------------------- static - 基本操作 ---------------------
    private void UpdateStaticList<T>(List<T> list, Action<GameObject, T> UpdateUIHandler)
    {
        // The group saves its selection before all children are freed and restores it after the
        // rebuild. Items are made through AddItem, so the list has to be active, and each item's
        // data is stored on UIState for finding and repainting.
        if (_has_toggle)
        {
            _group.SaveSelection();
        }

        // Clears the data without touching the handler, which UpdateItems has just set.
        _RemoveAll(true, false);

        foreach (var data in list)
        {
            var go = AddItem();
            UpdateUIHandler(go, data);
            go.GetComponent<UIState>().data = data;
        }

        if (_has_toggle)
        {
            _group.RestoreSelection();
        }
    }

	/// <summary>
	/// Static-only count of this transform's children.
	/// </summary>
	public int ItemCount
	{
		get { 
			CheckInit ();
			ValidateDynamic (false);
			return transform.childCount;
		}
	}

	/// <summary>
	/// Static-only; throws while the component is inactive, and otherwise allocates and activates a
	/// new item.
	/// </summary>
	public GameObject AddItem()
	{
		CheckInit ();
		ValidateDynamic (false);

		if (!IsActive())
		{
			throw new Exception("List 必须处理可见状态才能添加 Item");
		}

		return AllocItem();
	}

	/// <summary>
	/// Static-only; throws for an index outside the current children.
	/// </summary>
	public GameObject GetItem(int index)
	{
		CheckInit ();
		ValidateDynamic (false);

		var parent = transform;
		if (index < 0 || index >= parent.childCount)
		{
			throw new Exception ("index out of bounds!");
		}

		return parent.GetChild (index).gameObject;
	}

    /// <summary>
    /// Destroys the object at once instead of going through DestroyItem, so it is never returned to
    /// the creator or pool.
    /// </summary>
    public void RemoveItem(GameObject item)
    {
        CheckInit();
        ValidateDynamic(false);

        DestroyImmediate(item);
    }

    public void RemoveItem(int index)
    {
        CheckInit();
        ValidateDynamic(false);

        // GetItem already throws on a bad index, so this check only filters out an object that has
        // been destroyed.
        var go = GetItem(index);
        if (go)
        {
            RemoveItem(go);
        }
    }

    /// <summary>
    /// Linear scan that returns the first child whose UIState data Equals the argument, or null
    /// when none matches.
    /// </summary>
    private GameObject _StaticFindItemByData(object data)
    {
        var parent = transform;
        for (int i = 0; i < parent.childCount; ++i)
        {
            var child = parent.GetChild(i);
            var state = child.GetComponent<UIState>();

            if (data.Equals(state.data))
            {
                return state.gameObject;
            }
        }
        return null;
    }
}
}
