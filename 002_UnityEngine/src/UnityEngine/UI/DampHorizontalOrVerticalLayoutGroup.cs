/*
 * Makes a horizontal or vertical layout group move its children smoothly instead of placing them
 * at once. PrepLayout syncs m_ItemList with the current children in layout order, and
 * SetChildAlongAxis records each child's inset and size by index. PostLayout turns these into
 * targets, runs the enabled ILayoutModifier components on the list, and then either snaps the
 * children or sets m_IsRuning so LateUpdate eases them with SmoothDamp. Hidden children move to
 * m_DeadList, animate toward a hide pose, and are deactivated or destroyed once they settle.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

namespace UnityEngine.UI
{
    public abstract class DampHorizontalOrVerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        /// <summary>
        /// Per-child record: index is the child's slot in the current pass, where -1 means the
        /// child is gone. layout_inset and layout_size hold the computed layout. speed_pos and
        /// speed_scale are SmoothDamp velocities kept between frames. is_new triggers the show
        /// effect once, and need_destroy picks destroy over deactivate when a hide finishes.
        /// </summary>
        private class LayoutItemDataEx : LayoutItemData
        {
            public int index;
            public RectTransform rect;
            public Vector2 layout_inset;
            public Vector2 layout_size;
            public Vector2 layout_pos;
            public Vector3 speed_pos;
            public Vector3 speed_scale;
            public bool is_new;
            public bool need_destroy;
        }

        /// <summary>
        /// Start or end pose: offset is added to the target position and scale replaces the scale,
        /// only when enabled is set.
        /// </summary>
        [Serializable]
        public struct ShowHideEffectData
        {
            public bool enabled;
            public Vector3 offset;
            public Vector2 scale;
        }

        [SerializeField]
        private ShowHideEffectData m_ShowEffectData = default(ShowHideEffectData);
        [SerializeField]
        private ShowHideEffectData m_HideEffectData = default(ShowHideEffectData);

        /// <summary>
        /// SmoothDamp smooth time in seconds; zero or less makes children snap to their place.
        /// </summary>
        [SerializeField]
        private float m_Elasticity = 0.1f;
        /// <summary>
        /// When set, the layout state is also told to sort by name, and after the modifiers run,
        /// sibling order follows target scale.
        /// </summary>
        [SerializeField]
        private bool _sort_by_scale;
        /// <summary>
        /// True while a child is still moving or a hidden child still waits for removal; LateUpdate
        /// does nothing while false.
        /// </summary>
        private bool m_IsRuning;
        /// <summary>
        /// Set by OnEnable so the first layout after enabling snaps children into place.
        /// </summary>
        private bool m_InitEnable;

        /// <summary>
        /// Active children, sorted by layout index after each PrepLayout; every entry is a
        /// LayoutItemDataEx.
        /// </summary>
        private List<LayoutItemData> m_ItemList = new List<LayoutItemData>();
        /// <summary>
        /// Children being hidden; they keep animating and are removed in LateUpdate when done.
        /// </summary>
        private List<LayoutItemData> m_DeadList = new List<LayoutItemData>();
        protected DampHorizontalOrVerticalLayoutGroup()
        { }
        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }
        protected override void OnEnable()
        {
            m_InitEnable = true;
            base.OnEnable();
        }
        /// <summary>
        /// Cancels a pending hide, reactivates the object and marks the layout dirty. A child
        /// hidden through HideItem is no longer in m_ItemList, so the next PrepLayout makes it a
        /// new entry that plays the show effect.
        /// </summary>
        public void ShowItem(GameObject item_go)
        {
            var rt = item_go.GetComponent<RectTransform>();
            var item = FindItem(m_DeadList, rt);
            if (item != null)
            {
                m_DeadList.Remove(item);
            }
            item_go.SetActive(true);
            SetDirty();
        }
        /// <summary>
        /// A child already hiding only gets its destroy choice updated. An active tracked child
        /// moves to the dead list, takes the hide pose as its target and is marked dirty. An
        /// untracked child is deactivated or destroyed at once.
        /// </summary>
        public void HideItem(GameObject item_go, bool destroy)
        {
            var rt = item_go.GetComponent<RectTransform>();
            var dead_item = FindItem(m_DeadList, rt);
            if (dead_item != null)
            {
                dead_item.need_destroy = destroy;
                return;
            }
            var item = FindItem(m_ItemList, rt);
            if (item != null)
            {
                m_ItemList.Remove(item);
                m_DeadList.Add(item);
                if (m_HideEffectData.enabled)
                {
                    item.target_pos += m_HideEffectData.offset;
                    item.target_scale = m_HideEffectData.scale;
                }
                item.need_destroy = destroy;
                SetDirty();
                return;
            }
            DeadItem(rt, destroy);
        }
        public void HideItem(GameObject item_go)
        {
            HideItem(item_go, false);
        }
        /// <summary>
        /// Last step for a hidden child; a destroyed or missing RectTransform is ignored.
        /// </summary>
        private void DeadItem(RectTransform rt, bool destroy)
        {
            if(!rt)
            {
                return;
            }
            if (destroy)
            {
                Misc.Destroy(rt.gameObject);
            }
            else
            {
                rt.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Steps every active and hiding child once, and m_IsRuning stays true only if some child
        /// still moved. Hiding children that have settled are finished with DeadItem and removed;
        /// i-- keeps the next entry from being skipped.
        /// </summary>
        void LateUpdate()
        {
            if (!m_IsRuning)
            {
                return;
            }
            m_IsRuning = false;
            // Unscaled time keeps the animation going when Time.timeScale is zero.
            float dt = Time.unscaledDeltaTime;
            for (int i = 0; i < m_ItemList.Count; ++i)
            {
                var item = m_ItemList[i] as LayoutItemDataEx;
                if (UpdateItem(item, dt))
                {
                    m_IsRuning = true;
                }
            }
            for (int i = 0; i < m_DeadList.Count; ++i)
            {
                var item = m_DeadList[i] as LayoutItemDataEx;
                if (UpdateItem(item, dt))
                {
                    m_IsRuning = true;
                }
                else
                {
                    DeadItem(item.rect, item.need_destroy);
                    m_DeadList.Remove(item);
                    i--;
                }
            }
        }
        /// <summary>
        /// Returns true while the child still moves; a destroyed RectTransform counts as done.
        /// Position is damped only while the squared distance is above 1 unit, and scale while its
        /// squared difference is above 0.001, so a small final gap is left as it is. Rotation is
        /// set at once and then cleared so it is applied only once per layout.
        /// </summary>
        private bool UpdateItem(LayoutItemDataEx item, float deltaTime)
        {
            if(item.rect == null)
            {
                return false;
            }
            bool is_runing = false;
            Vector3 pos = item.rect.anchoredPosition3D;
            float sqr = (pos - item.target_pos).sqrMagnitude;
            if (sqr > 1.0f)
            {
                is_runing = true;
                pos = Vector3.SmoothDamp(pos, item.target_pos, ref item.speed_pos, m_Elasticity, float.PositiveInfinity, deltaTime);
                item.rect.anchoredPosition3D = pos;
            }
            Vector3 scale = item.rect.localScale;
            if ((scale - item.target_scale).sqrMagnitude > 0.001f)
            {
                is_runing = true;
                scale = Vector3.SmoothDamp(scale, item.target_scale, ref item.speed_scale, m_Elasticity, float.PositiveInfinity, deltaTime);
                item.rect.localScale = scale;
            }
            if (item.target_rotate != null)
            {
                item.rect.localRotation = item.target_rotate.Value;
                item.target_rotate = null;
            }
            return is_runing;
        }
        /// <summary>
        /// layout_pos minus the current anchored position, or zero for a child not in the active
        /// list.
        /// </summary>
        public Vector2 GetLayoutPosError(RectTransform rt)
        {
            var item = FindItem(m_ItemList, rt);
            if (item != null)
            {
                return item.layout_pos - rt.anchoredPosition;
            }
            return Vector2.zero;
        }
        /// <summary>
        /// Linear search matching on RectTransform.
        /// </summary>
        static private LayoutItemDataEx FindItem(List<LayoutItemData> list, RectTransform child)
        {
            for (int i = 0, imax = list.Count; i < imax; ++i)
            {
                var it = list[i] as LayoutItemDataEx;
                if (it.rect == child)
                {
                    return it;
                }
            }
            return null;
        }
        /// <summary>
        /// Ascending by the child's index from the latest PrepLayout.
        /// </summary>
        static private int CompareItem(LayoutItemData item1, LayoutItemData item2)
        {
            return (item1 as LayoutItemDataEx).index - (item2 as LayoutItemDataEx).index;
        }
        private void DumpItems(string title)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat("Dump Items, {0}, count:{1}\n", title, m_ItemList.Count);
            foreach (LayoutItemDataEx item in m_ItemList)
            {
                sb.AppendFormat("  index:{0}", item.index);
                sb.AppendFormat(", layout_inset:{0}, layout_size:{1}", item.layout_inset, item.layout_size);
                sb.AppendFormat(", cus_pos:{0}, target_pos:{1}", item.rect.anchoredPosition, item.target_pos);
                sb.AppendFormat(", cur_scale:{0}, target_scale:{1}\n", item.rect.localScale, item.target_scale);
            }
            Log.LogInfo(sb.ToString());
        }
        /// <summary>
        /// Before the first axis is computed, hiding children are taken out of the layout's child
        /// list so they take no space and the rest close the gap; i-- makes up for the removal.
        /// </summary>
        protected override void OnPrepCalculateLayout(int axis)
        {
            if (axis == 0)
            {
                var child_list = state.GetChildrenLayout();
                for (int i = 0; i < child_list.Count; ++i)
                {
                    var child = child_list[i];
                    var dead_item = FindItem(m_DeadList, child.rectTransform);
                    if (dead_item != null)
                    {
                        child_list.Remove(child);
                        i--;
                    }
                }
            }
        }
        /// <summary>
        /// Each entry is first marked -1. Each current child then gets its index, and an untracked
        /// child gets a new is_new entry and is pulled off the dead list if it was hiding. Entries
        /// still at -1 are dropped, and the sort makes list position equal child index, which
        /// SetChildAlongAxis relies on. Inset and size are seeded from ugui_ext, so an axis set
        /// through SetChildAlongAxis_SizeOnly keeps its seeded inset.
        /// </summary>
        protected override void PrepLayout()
        {
            state.SortByName = _sort_by_scale;
            for (int i = 0, imax = m_ItemList.Count; i < imax; ++i)
            {
                var item = m_ItemList[i] as LayoutItemDataEx;
                item.index = -1;
            }
            var child_list = state.GetChildrenLayout();
            for (int i = 0, imax = child_list.Count; i < imax; ++i)
            {
                var child = child_list[i];

                var it = FindItem(m_ItemList, child.rectTransform);
                if (it == null)
                {
                    it = new LayoutItemDataEx();
                    it.rect = child.rectTransform;
                    it.is_new = true;
                    m_ItemList.Add(it);

                    var dead_item = FindItem(m_DeadList, child.rectTransform);
                    if (dead_item != null)
                    {
                        m_DeadList.Remove(dead_item);
                    }
                }
                it.layout_inset = ugui_ext.GetInset(child.rectTransform);
                it.layout_size = ugui_ext.GetSize(child.rectTransform);
                it.index = i;
            }
            for (int i = 0; i < m_ItemList.Count; ++i)
            {
                var item = m_ItemList[i] as LayoutItemDataEx;
                if (item.index == -1)
                {
                    m_ItemList.Remove(item);
                    i--;
                }
            }
            m_ItemList.Sort(new Comparison<LayoutItemData>(CompareItem));
        }
        /// <summary>
        /// Each inset becomes a target anchored position, with target scale reset to 1 and rotation
        /// to identity. The computed size is applied at once, so size never animates. A new item
        /// with the show effect enabled is first placed at target plus offset with the show scale,
        /// so it animates in from there.
        /// </summary>
        protected override void PostLayout()
        {
            int child_count = m_ItemList.Count;
            foreach (object item_obj in m_ItemList)
            {
                var item = item_obj as LayoutItemDataEx;
                item.target_pos = item.layout_pos = ugui_ext.GetPosByInset(item.rect, item.layout_inset);
                item.target_scale = Vector3.one;
                item.target_rotate = Quaternion.identity;
                if (item.is_new)
                {
                    item.is_new = false;
                    if (m_ShowEffectData.enabled)
                    {
                        item.rect.anchoredPosition3D = item.target_pos + m_ShowEffectData.offset;
                        item.rect.localScale = m_ShowEffectData.scale;
                    }
                }
                ugui_ext.SetSize(item.rect, item.layout_size);
            }
            // Enabled ILayoutModifier components on this object may overwrite targets; they run in
            // GetComponents order, so later ones see earlier changes.
            List<Component> components = ComponentListPool.Get();
            GetComponents(typeof(ILayoutModifier), components);
            foreach (MonoBehaviour mono_behaviour in components)
            {
                if (mono_behaviour.enabled)
                {
                    var modifier = mono_behaviour as ILayoutModifier;
                    modifier.ModifyLayout(m_ItemList);
                }
            }
            ComponentListPool.Release(components);
            if (_sort_by_scale && child_count > 0)
            {
                // A copy is sorted so m_ItemList keeps index order. Ascending y scale puts larger
                // items later among siblings; e.g. scales 1.2, 0.8 and 1.0 get sibling indices 2,
                // 0 and 1.
                List<LayoutItemData> sort_list = new List<LayoutItemData>(m_ItemList);
                sort_list.Sort((a, b) =>
                {
                    float dist = a.target_scale.y - b.target_scale.y;
                    return (dist < 0) ? -1 : (dist > 0) ? 1 : 0;
                });
                for (int i = 0; i < child_count; ++i)
                {
                    var item = sort_list[i] as LayoutItemDataEx;
                    item.rect.SetSiblingIndex(i);
                }
            }

            // Snaps when elasticity is zero or less, outside play mode, or on the first layout
            // after OnEnable.
            if (m_Elasticity <= 0 || !Application.isPlaying || m_InitEnable)
            {
                m_InitEnable = false;
                // Children being hidden still need LateUpdate to deactivate or destroy them.
                m_IsRuning = m_DeadList.Count > 0;
                foreach (LayoutItemDataEx item in m_ItemList)
                {
                    item.rect.anchoredPosition3D = item.target_pos;
                    item.rect.localScale = item.target_scale;
                    if (item.target_rotate != null)
                    {
                        item.rect.localRotation = item.target_rotate.Value;
                        item.target_rotate = null;
                    }
                }
            }
            else
            {
                m_IsRuning = true;
            }
        }
        protected override void SetChildAlongAxis(int index, RectTransform rect, int axis, float pos, float size)
        {
            // m_ItemList is index-sorted by PrepLayout, so index selects this child's entry; only
            // the record changes, and the RectTransform waits for PostLayout.
            var item = m_ItemList[index] as LayoutItemDataEx;
            item.layout_inset[axis] = pos;
            item.layout_size[axis] = size;
        }
        protected override void SetChildAlongAxis_SizeOnly(int index, RectTransform rect, int axis, float size)
        {
            var item = m_ItemList[index] as LayoutItemDataEx;
            item.layout_size[axis] = size;
        }
        /// <summary>
        /// Re-runs PostLayout on the last layout results so modifier changes apply without a full
        /// layout; skipped while the layout is dirty.
        /// </summary>
        public void ReApplyModifier()
        {
            if(state.IsLayoutDirty)
            {
                return;
            }
            PostLayout();
        }
        #region resource loader
        /// <summary>
        /// Base data first, then elasticity and the sort flag; Load reads them back in this same
        /// order.
        /// </summary>
        public override void Save(IResourceSaverEx saver, BinaryWriter bw)
        {
            base.Save(saver, bw);
            bw.Write(m_Elasticity);
            bw.Write(_sort_by_scale);

        }

        public override void Load(IResourceLoaderEx loader, BinaryReader br)
        {
            base.Load(loader, br);
            m_Elasticity = br.ReadSingle();
            _sort_by_scale = br.ReadBoolean();
        }

        public override void Clear()
        {
            base.Clear();
        }
        #endregion
    }
}
