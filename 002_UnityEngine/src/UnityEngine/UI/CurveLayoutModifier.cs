/*
 * Offsets and scales layout items by sampling two animation curves at each item's rate. The
 * position curve's value times m_PosAmount replaces the coordinate along the layout axis (x when
 * horizontal, y otherwise). The scale curve's value is added to 1 to give a uniform scale.
 */
namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    [AddComponentMenu("Layout/Effects/Curve Layout Modifier")]
    public class CurveLayoutModifier : DampHorizontalOrVerticalLayoutModifier
    {
        [SerializeField]
        private float m_PosAmount;
        [SerializeField]
        private AnimationCurve m_PosCurve;

        [SerializeField]
        private float m_ScaleAmount;
        [SerializeField]
        private AnimationCurve m_ScaleCurve;
        
        protected override void LayoutItem(LayoutItemData item, float rate)
        {
            if (m_PosAmount != 0)
            {
                float v1 = UnityEngineEx.Misc.EvaluateEx(m_PosCurve, rate, true);
                int axis = _is_horz ? 0 : 1;
                item.target_pos[axis] = v1 * m_PosAmount;
            }
            if (m_ScaleAmount > 0)
            {
                float v2 = UnityEngineEx.Misc.EvaluateEx(m_ScaleCurve, rate, false);
                item.target_scale = Vector3.one * (1 + v2);
            }
        }

    }
}
