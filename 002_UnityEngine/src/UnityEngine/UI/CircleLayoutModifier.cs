/*
 * Places layout items along a circular arc around the m_Center transform. PrepLayout converts that
 * center into this object's local space, takes the angles from it to _pos_a and _pos_b, and takes
 * the radius from the rect center's offset across the layout axis. LayoutItem then maps each
 * item's rate onto that angle range. The cached center, angles and radius are shared, so
 * PrepLayout must run first; it returns false when no center is set.
 */
namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    [AddComponentMenu("Layout/Effects/Circle Layout Modifier")]
    public class CircleLayoutModifier : DampHorizontalOrVerticalLayoutModifier
    {
        [SerializeField]
        private Transform m_Center;
        [SerializeField]
        private bool m_ControlHorz = true;
        [SerializeField]
        private bool m_ControlVert = true;
        [SerializeField]
        private bool m_LookAtCenter;

        private Vector3 _center;
        private float _angle1;
        private float _angle2;
        private float _radius;

        void CalculateParams()
        {
            _center = _self_t.worldToLocalMatrix.MultiplyPoint3x4(m_Center.position);
            Vector3 a = _pos_a - _center;
            _angle1 = Mathf.Atan2(a.y, a.x);
            Vector3 b = _pos_b - _center;
            _angle2 = Mathf.Atan2(b.y, b.x);

            // For a vertical layout whose center lies at positive x, the end angle can wrap past
            // ±π; adding 2π keeps the sweep continuous, e.g. start 3.0 rad and end -3.0 rad become
            // 3.0 and 3.28 rad.
            if (!_is_horz && _center.x > 0 && _angle2 < _angle1)
            {
                _angle2 += 2.0f * Mathf.PI;
            }
            Vector3 c = _self_t.rect.center;
            // The radius is the center's distance from the rect's midline: the y gap for a
            // horizontal layout, the x gap for a vertical one.
            if (_is_horz)
            {
                _radius = Mathf.Abs(c.y - _center.y);
            }
            else
            {
                _radius = Mathf.Abs(c.x - _center.x);
            }
        }
        protected override bool PrepLayout()
        {
            if (m_Center == null)
            {
                return false;
            }
            CalculateParams();
            return true;
        }
        protected override void LayoutItem(LayoutItemData item, float rate)
        {
            // Items may reach at most one full span past either end of the arc; e.g. with angles 0
            // and π/2, rate 0.5 gives π/4 and rate 2 gives π.
            rate = Mathf.Clamp(rate, -1, 2);
            float angle = _angle1 + (_angle2 - _angle1) * rate;
            if (m_ControlHorz)
            {
                item.target_pos.x = Mathf.Cos(angle) * _radius + _center.x;
            }
            if (m_ControlVert)
            {
                item.target_pos.y = Mathf.Sin(angle) * _radius + _center.y;
            }
            // Rotates about z so the item's local +x axis points at the center.
            if (m_LookAtCenter)
            {
                Vector3 dir = _center - item.target_pos;
                angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
                item.target_rotate = Quaternion.AngleAxis(angle, Vector3.forward);
            }
        }
    }
}
