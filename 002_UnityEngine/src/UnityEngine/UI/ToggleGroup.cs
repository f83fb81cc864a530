/*
 * Coordinates a set of registered Toggles, kept in sibling order. Changes go through
 * SetToggleValue, which enforces single or multiple selection and lets listeners veto clicked
 * changes through a PreChange broadcast. It then raises onChanged and, for clicks only, a Change
 * broadcast. On disable, the last chosen toggle is stored by index or by name in a static map
 * keyed by the object's path. On enable, that choice is restored, or the first toggle is selected
 * by default. Settings are written to and read from a binary stream in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Toggle Group", 36)]
    public class ToggleGroup : UIBehaviour {
        #region class ToggleGroupEvent
        // 【注意】设计目标是单代理，多次切换记录为一次改变
        // 如过需要精细变化记录，针对每个toggle去添加UnityEvent
        [Serializable]
        public class ToggleGroupEvent : UnityEvent {
            public ToggleGroupEvent() { }
        }
        #endregion

        [SerializeField] private bool m_AllowSwitchOff = false;
        /// <summary>
        /// Unity does not serialize this field, but Save writes it and Load reads it.
        /// </summary>
        [NonSerialized] private bool m_SelectDefault = true;

        private List<Toggle> m_Toggles = new List<Toggle>();

        public bool selectDefault {
            get { return m_SelectDefault; }
            set { m_SelectDefault = value; }
        }

        public bool allowSwitchOff {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }
        /// <summary>
        /// True only when default selection is wanted and the group may not end with every toggle
        /// off.
        /// </summary>
        public bool NeedSelectDefault { get { return selectDefault && !allowSwitchOff ; } }

        [SerializeField] private bool m_AllowMultiSelect = false;
        public bool allowMultiSelect {
            get { return m_AllowMultiSelect; }
            set { m_AllowMultiSelect = value; }
        }        

        /// <summary>
        /// When false, SetToggleValue ignores every request; SetAllTogglesOn and SetAllTogglesOff
        /// do not check it.
        /// </summary>
        [SerializeField] private bool m_CanChange = true;
        public bool canChange {
            get { return m_CanChange; }
            set { m_CanChange = value; }
        }

        /// <summary>
        /// Chooses whether SaveSelection stores the last toggle's index, its name, or nothing.
        /// </summary>
        [SerializeField] SelectionSaveMode m_SaveMode;
        internal SelectionSaveMode saveMode { get { return m_SaveMode; } set { m_SaveMode = value; } }

        // -- event --
        public bool ChangeFromClick { get; private set; }
        /// <summary>
        /// Incremented on every FireChange, including the batch changes from SetAllTogglesOn and
        /// SetAllTogglesOff.
        /// </summary>
        public int ChangeCount { get; private set; }
        public ToggleGroupEvent onChanged = new ToggleGroupEvent();        

        // --- behaviour ---
        protected ToggleGroup() { }

        #region override
        protected override void OnEnable () {
            base.OnEnable();
            // InitComp is broadcast before the saved selection is restored.
            FireBroadcastEvent("InitComp", null);
            // 恢复上一次的选项
            RestoreSelection();
        }

        protected override void OnDisable () {
            // 记录此次选项
            SaveSelection();
            base.OnDisable();
        }

        #endregion

        #region 状态接口
        public int ToggleCount { get { return m_Toggles.Count; } }

        private void ValidateToggleIsInGroup (Toggle toggle) {
            // A null or unregistered toggle throws ArgumentException rather than being ignored.
            if ( toggle == null || !m_Toggles.Contains(toggle) ) {
                throw new ArgumentException(
                                        string.Format("Toggle {0} is not part of ToggleGroup {1}", new object[] { toggle, this })
                    );
            }
        }

        // 用户手动点击了某个状态
        internal void SetToggleValue (Toggle toggle, bool value, bool is_click) {
            ValidateToggleIsInGroup(toggle);

            // With canChange off, the request is dropped silently: no toggle state changes and no
            // events fire.
            if (!m_CanChange) return;

            if (m_AllowMultiSelect) {
                //多选状态
                if (!FirePreChange(toggle, is_click)) return;
                // In multi-select mode only this toggle changes, and the last-selection record is
                // not updated.
                toggle.SetDirect(value, is_click);
            } else
            {
                //单选状态
                if (!FirePreChange(toggle, is_click)) return;

                // Turning a toggle on first switches every other toggle off, so this path leaves
                // at most one toggle on. Turning a toggle off touches only that toggle.
                if (value) {
                    for (int n = 0; n < m_Toggles.Count; ++n) {
                        Toggle tgl = m_Toggles[n];
                        if (tgl != toggle) tgl.SetDirect(false, is_click);
                    }                    
                }

                toggle.SetDirect(value, is_click);
                // Records the touched toggle for SaveSelection, whether it was turned on or off.
                _last_sel_index = m_Toggles.IndexOf(toggle);
                _last_sel_name = toggle.name;
            }

            FireChange(toggle, is_click);
        }

        private bool FirePreChange (Toggle toggle, bool is_click) {
            // Only clicked changes can be vetoed: a listener that sets canceled on the event data
            // stops the change before any toggle is touched.
            if (is_click) {
                // 【注意】fire一个PreChange
                UIEventData ui_event = GetUIEventData();
                ui_event.item = toggle;
                FireBroadcastEvent("PreChange", ui_event);
                if (ui_event.canceled) return false;
            }

            return true;
        }

        private void FireChange (Toggle toggle, bool is_click) {
            // onChanged fires for every change, clicked or not, while the Change broadcast below
            // goes out only for clicks.
            ChangeFromClick = is_click;
            ChangeCount++;

            onChanged.Invoke();

            if (is_click) {
                // 【注意】fire一个Change
                UIEventData ui_event = GetUIEventData();
                ui_event.item = toggle;
                FireBroadcastEvent("Change", ui_event);
            }
        }

        public void UnregisterToggle (Toggle toggle) {
            // Removing a toggle that is not registered does nothing.
            if ( m_Toggles.Contains(toggle) ) {
                m_Toggles.Remove(toggle);
            }
        }

        public void RegisterToggle (Toggle toggle) {
            // Duplicates are ignored. The toggle is inserted before the first one with a higher
            // sibling index, so siblings 0, 2, 5 plus a new 3 give 0, 2, 3, 5. An equal index goes
            // after the existing toggles. The order reflects sibling indexes at registration time
            // only.
            if (!m_Toggles.Contains(toggle)) {
                // 按照sibling序号插入
                int n = 0;
                Transform tf = toggle.transform;
                int idx = tf.GetSiblingIndex();

                for (n = 0; n < m_Toggles.Count; ++n) {
                    int other_idx = m_Toggles[n].transform.GetSiblingIndex();
                    if (other_idx > idx) break;
                }

                m_Toggles.Insert(n, toggle);
            }
        }

        public bool AnyTogglesOn () {
            return m_Toggles.Find(x => x.isOn) != null;
        }

        public IEnumerable<Toggle> ActiveToggles () {
            // The filter runs when the result is enumerated, not when this method is called.
            return m_Toggles.Where(x => x.isOn);
        }

        // 获取所有的选项状态
        public List<Toggle> GetAllToggles() {
            // Returns the group's own list, so any change a caller makes to it changes the group.
            return m_Toggles;
        }

        public void SetAllTogglesOn () {
            // Batch changes are not clicks, so there is no PreChange veto and no Change broadcast.
            // One FireChange with a null toggle reports the whole batch.
            bool is_click = false;
            for ( int n = 0; n < m_Toggles.Count; ++n ) {
                Toggle tgl = m_Toggles[n];
                tgl.SetDirect(true, is_click);
            }

            FireChange(null, is_click);
        }

        public void SetAllTogglesOff () {
            bool is_click = false;
            for (int n = 0; n < m_Toggles.Count; ++n) {
                Toggle tgl = m_Toggles[n];
                tgl.SetDirect(false, is_click);
            }
            FireChange(null, is_click);
        }

        #endregion

        #region 便捷接口

        // 根据name选取item
        public void SelectItemById(string id) {
            // Matches the GameObject name. Only the first toggle with that name is set on, and an
            // unknown name does nothing.
            for (int n = 0; n < m_Toggles.Count; ++n) {
                if (m_Toggles[n].name == id) {
                    m_Toggles[n].isOn = true;
                    break;
                }
            }
        }

        public void SelectItemByIndex (int index) {
            // Out-of-range indexes are ignored, which also covers an empty group.
            if (index >= 0 && index < m_Toggles.Count) {
                m_Toggles[index].isOn = true;
            }
        }

        // 获取第一个选中的item的name
        public string GetSelectedItemId() {
            Toggle toggle = GetFirstSelected();
            return toggle != null ? toggle.name : null;
        }

        // 获取第一个的序号
        public int GetSelectedItemIndex() {
             // Returns the list position of the first toggle that is on, or -1 when none is on.
             for (int n = 0; n < m_Toggles.Count; ++n) {
                if (m_Toggles[n].isOn) return n;
            }

            return -1;
        }

        // 计算已经选中的Toggle数量
        public int GetSelectedItemCount () {
            int n = 0;
            for (int i = 0; i < m_Toggles.Count; ++i) {
                if (m_Toggles[i].isOn) n++;
            }

            return n;
        }

        public IEnumerable<Toggle> GetSelectedItemList() {
            // The loop runs lazily, so the result reflects toggle states at enumeration time.
            for (int n = 0; n < m_Toggles.Count; ++n) {
                if (m_Toggles[n].isOn) yield return m_Toggles[n];
            }
        }

        // 获取所有选中状态toggle的序号列表
        public IEnumerable<int> GetSelectedIndexList () {
            for (int n = 0; n < m_Toggles.Count; ++n) {
                if (m_Toggles[n].isOn) yield return n;
            }
        }

        public Toggle GetSelectedItem() {
            return GetFirstSelected();
        }

        // 获取第一个选中的item的data
        public object GetSelectedItemData() {
            Toggle toggle = GetFirstSelected();
            return toggle != null ? toggle.data : null;
        }

        // 获取第一个选中的Toggle组件
        public Toggle GetFirstSelected() {
            for (int n = 0; n < m_Toggles.Count; ++n) {
                if (m_Toggles[n].isOn) return m_Toggles[n];
            }

            return null;
        }

        // 是否有选中
        public bool HasSelection () {
            for (int n = 0; n < m_Toggles.Count; ++n) {
                if (m_Toggles[n].isOn) return true;
            }

            return false;
        }

        #endregion

#region 选项保存

        /// <summary>
        /// The last toggle passed through single-select SetToggleValue; -1 and null mean there is
        /// nothing to save.
        /// </summary>
        string _last_sel_name;
        int _last_sel_index = -1;

        /// <summary>
        /// Shared by all groups for the whole session. Each entry is keyed by a group's object path
        /// and is removed once it has been restored.
        /// </summary>
        static Dictionary<string, string> s_sel_map = new Dictionary<string, string>();

        public void SaveSelection () {
            // Disabled mode saves nothing. ByIndex needs a recorded index, and every other mode
            // stores the recorded name.
            if ( m_SaveMode == SelectionSaveMode.Disabled ) return;
            string value;
            if (m_SaveMode == SelectionSaveMode.ByIndex) {
                if (_last_sel_index < 0) return;
                value = _last_sel_index.ToString();
            } else
            {
                if (_last_sel_name== null) return;
                value = _last_sel_name;
            }

            string key = ugui_ext.GetUniKeyByPath(gameObject);
            s_sel_map[key] = value;
        }

        public void RestoreSelection () {
            if (m_SaveMode == SelectionSaveMode.Disabled) return;
            // A toggle that is already on takes priority over saved data and over the default
            // choice, and the saved entry stays in the map.
            if (AnyTogglesOn()) return;

            string key = ugui_ext.GetUniKeyByPath(gameObject);
            string value;
            Toggle tgl = null;

            if (s_sel_map.TryGetValue(key, out value)) {
                if (m_SaveMode == SelectionSaveMode.ByIndex) {
                    int idx = 0;
                    // int.TryParse leaves idx at 0 on failure, so an unreadable saved value
                    // selects the first toggle.
                    int.TryParse(value, out idx);
                    if (idx >= 0 && idx < m_Toggles.Count) tgl = m_Toggles[idx];
                } else if (m_SaveMode == SelectionSaveMode.ByName) {
                    for (int n = 0; n < m_Toggles.Count; ++n) {
                        if (m_Toggles[n].name == value) {
                            tgl = m_Toggles[n];
                            break;
                        }
                    }
                }

                if (tgl != null) {
                    // The entry is removed only when it matched a toggle, so an unmatched entry
                    // stays for a later restore.
                    s_sel_map.Remove(key);
                }
            }

            // 若没有保存的数据，那么使用默认选中第一个
            if (tgl) {
                // The Unity object test also treats a destroyed toggle as missing. Without a
                // match, the first toggle is chosen only when NeedSelectDefault holds. Disabled
                // mode returned earlier, so it skips this default as well.
                tgl.isOn = true;
            } else  if (NeedSelectDefault) {
                SelectItemByIndex(0);
            }
        }

        /// <summary>
        /// Forgets the saved selection of every group.
        /// </summary>
        public static void ClearSelectionHistory() {
            s_sel_map.Clear();
        }

        #endregion

        #region 序列化接口

        // 写入二进制接口
        public override void Save(IResourceSaverEx saver, System.IO.BinaryWriter bw) {
            // Load must read these fields in exactly this order and with the same types; the save
            // mode is narrowed to one byte.
            base.Save(saver, bw);
            bw.Write(m_SelectDefault);
            bw.Write(m_AllowSwitchOff);
            bw.Write(m_AllowMultiSelect);
            bw.Write(m_CanChange);
            bw.Write((byte)m_SaveMode);
        }

        // 读取二进制支持接口
        public override void Load(IResourceLoaderEx loader, System.IO.BinaryReader br) {
            base.Load(loader, br);
            m_SelectDefault = br.ReadBoolean();
            m_AllowSwitchOff = br.ReadBoolean();
            m_AllowMultiSelect = br.ReadBoolean();
            m_CanChange = br.ReadBoolean();
            m_SaveMode = (SelectionSaveMode)br.ReadByte();
        }

        // 清除数据接口
        public override void Clear () {
            base.Clear();
            // selectDefault is set to false here, not back to its initial true, and the static
            // saved-selection map is left untouched.
            m_SelectDefault = false;
            m_Toggles.Clear();
            _last_sel_name = null;
            _last_sel_index = -1;
            onChanged.RemoveAllListeners();
        }

        #endregion
    }
}
