/*
 * Base for layout modifiers that change each item of a DampHorizontalOrVerticalLayoutGroup
 * according to where the item's target position falls inside a ScrollRect's view. ModifyLayout
 * measures the view along the group's axis and turns each item's target_pos into a rate from the
 * view's start edge. It then hands the item and its rate to the subclass's LayoutItem. Scrolling
 * re-runs the modifier through the group, and enabling or disabling marks the group dirty so the
 * layout is rebuilt with or without this modifier.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngineEx;

namespace UnityEngine.UI
{
    /// <summary>
    /// Layout modifier.
    /// </summary>
    [RequireComponent(typeof(RectTransform), typeof(DampHorizontalOrVerticalLayoutGroup))]
    [ExecuteInEditMode]
    public abstract class DampHorizontalOrVerticalLayoutModifier : UIBehaviour, ILayoutModifier
    {
        /// <summary>
        /// Without a scroll rect, ModifyLayout does nothing and no scroll listener is attached.
        /// </summary>
        [SerializeField]
        protected ScrollRect m_ScrollRect;

        protected bool _is_horz;
        protected RectTransform _self_t;
        protected RectTransform _view_t;
        protected Bounds _view_b;
        /// <summary>
        /// _a is the view edge where the rate is 0 and _b the edge where it is 1; _range is the
        /// distance between them along the layout axis.
        /// </summary>
        protected float _a;
        protected float _b;
        protected float _range;
        /// <summary>
        /// Points on the view's centre line at the start and end edges, refreshed by
        /// CalculateParams for subclasses.
        /// </summary>
        protected Vector3 _pos_a;
        protected Vector3 _pos_b;

        private DampHorizontalOrVerticalLayoutGroup m_LayoutGroup;

        protected DampHorizontalOrVerticalLayoutGroup layoutGroup
        {
            get
            {
                if (m_LayoutGroup == null)
                {
                    m_LayoutGroup = GetComponent<DampHorizontalOrVerticalLayoutGroup>();
                }

                return m_LayoutGroup;
            }
        }

        protected abstract void LayoutItem(LayoutItemData item, float rate);

        protected override void OnEnable()
        {
            base.OnEnable();

            if (m_ScrollRect != null)
            {
                // Every scroll value change re-applies this modifier, so rates follow the content
                // while it moves.
                m_ScrollRect.onValueChanged.AddListener(OnScroll);
            }

            layoutGroup.SetDirty();
        }

        protected override void OnDisable()
        {
            layoutGroup.SetDirty();

            if (m_ScrollRect != null)
            {
                m_ScrollRect.onValueChanged.RemoveListener(OnScroll);
            }

            base.OnDisable();
        }

        void OnScroll(Vector2 value)
        {
            layoutGroup.ReApplyModifier();
        }

        void CalculateParams()
        {
            _is_horz = layoutGroup.IsHorz;
            _self_t = transform as RectTransform;
            _view_t = m_ScrollRect.viewRect;
            _view_b = ugui_ext.CalculateRelativeRectTransformBounds(_self_t, _view_t);
            if (_is_horz)
            {
                _a = _view_b.min.x;
                _b = _view_b.max.x;
                _range = _b - _a;
                var y = _view_b.center.y;
                _pos_a.Set(_a, y, 0);
                _pos_b.Set(_b, y, 0);
            }
            else
            {
                // Vertically the top edge (max y) is the start, so rates grow downward.
                _a = _view_b.max.y;
                _b = _view_b.min.y;
                _range = _a - _b;
                var x = _view_b.center.x;
                _pos_a.Set(x, _a, 0);
                _pos_b.Set(x, _b, 0);
            }
        }

        /// <summary>
        /// For example, with a vertical view from y 100 down to -100 (range 200), an item at y 50
        /// gets (100 - 50) / 200 = 0.25; items outside the view give rates below 0 or above 1.
        /// </summary>
        float CalculateRate(Vector3 pos)
        {
            if (_is_horz)
            {
                return (pos.x - _a) / _range;
            }
            else
            {
                return (_a - pos.y) / _range;
            }
        }

        public void ModifyLayout(List<LayoutItemData> list)
        {
            if (m_ScrollRect == null)
            {
                return;
            }

            if (list.Count == 0)
            {
                return;
            }

            CalculateParams();
            // A zero or negative range would make CalculateRate divide by zero or invert the
            // rates.
            if (_range <= 0)
            {
                return;
            }

            // Subclasses can cancel the whole pass by returning false from PrepLayout.
            if (!PrepLayout())
            {
                return;
            }

            for (int i = 0; i < list.Count; i++)
            {
                var item = list[i];
                var p = item.target_pos;
                var rate = CalculateRate(p);
                LayoutItem(item, rate);
            }
        }

        protected virtual bool PrepLayout()
        {
            return true;
        }

        public override void Save(IResourceSaverEx saver, BinaryWriter bw)
        {
            base.Save(saver, bw);

            // Load must read the component at the same point that Save writes it, after the base
            // data.
            saver.WriteComponent(m_ScrollRect);
        }

        public override void Load(IResourceLoaderEx loader, BinaryReader br)
        {
            base.Load(loader, br);

            m_ScrollRect = loader.ReadComponent() as ScrollRect;
        }

        public override void Clear()
        {
            base.Clear();

            m_ScrollRect = null;
        }
    }
}
