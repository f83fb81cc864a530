/*
 * Arranges the layout group's items evenly around a circle centred on this RectTransform's rect,
 * overriding only each item's target_pos. Enabling or disabling marks the group dirty so that
 * positions are recomputed. The angle starts at m_Start degrees and advances by a full turn
 * divided by the item count. It runs counter-clockwise unless m_Clockwise is set.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Layout modifier.
    /// </summary>
    [RequireComponent(typeof(RectTransform), typeof(DampHorizontalOrVerticalLayoutGroup))]
    [ExecuteInEditMode]
    [AddComponentMenu("Layout/Effects/Polygon Layout Modifier")]
    public class PolygonLayoutModifier : UIBehaviour, ILayoutModifier
    {
        [SerializeField]
        private float m_Start = 90;
        [SerializeField]
        private float m_Radius = 100;
        [SerializeField]
        private bool m_Clockwise = false;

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

        protected override void OnEnable()
        {
            base.OnEnable();
            layoutGroup.SetDirty();
        }

        protected override void OnDisable()
        {
            layoutGroup.SetDirty();
            base.OnDisable();
        }

        public void ModifyLayout(List<LayoutItemData> list)
        {
            var count = list.Count;
            if (count == 0)
            {
                return;
            }

            var tran = GetComponent<RectTransform>();
            // The centre is in the rect's local space, so the radius is in this transform's local
            // units.
            var center = tran.rect.center;
            var radian = Mathf.Deg2Rad * m_Start;
            // With four items, a start of 90 degrees and a radius of 100, the items land at
            // (0,100), (-100,0), (0,-100) and (100,0) from the centre.
            var rad_step = Mathf.PI * 2 / count;
            if (m_Clockwise)
            {
                rad_step = -rad_step;
            }

            for (int i = 0; i < list.Count; i++)
            {
                // Cosine gives the x offset and sine the y offset; e.g.
                // 90 degrees with radius 100 gives (0, 100) from the rect center.
                var x = Mathf.Cos(radian) * m_Radius;
                var y = Mathf.Sin(radian) * m_Radius;
                var item = list[i];
                // The Vector2 sum converts to Vector3 with z set to 0.
                item.target_pos = center + new Vector2(x, y);
                radian += rad_step;
            }
        }
    }
}
