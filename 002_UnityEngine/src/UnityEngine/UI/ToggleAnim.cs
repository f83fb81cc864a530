/*
 * Animates a toggle between its off and on looks in alpha, scale and one position axis, using the
 * ToggleAnimConfig on the toggle's group. OnEnable snaps to the end look for the current isOn and
 * subscribes to onValueChanged. A change starts a timer, which Update turns into an eased rate for
 * SetAnimation until the rate reaches 1.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    /// <summary>
    /// 标签现实页
    /// </summary>
    [RequireComponent(typeof(Toggle))]
    public class ToggleAnim : UIBehaviour
    {
        private Toggle _toggle;
        private ToggleAnimConfig _config;
        private CanvasGroup _group;
        private float _time_start;

        protected override void OnEnable()
        {
            base.OnEnable();
            _toggle = state.toggle;
            // The toggle must belong to a group that carries a ToggleAnimConfig.
            _config = _toggle.group.GetComponent<ToggleAnimConfig>();
            _group = _toggle.GetComponent<CanvasGroup>();
            // 0 marks the animation as idle for Update.
            _time_start = 0;

            // 必须每次赋值，不然不知道toggle的哪个被切换了
            _toggle.onValueChanged.AddListener(OnToggleChange);

            SetAnimation(1);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _toggle.onValueChanged.RemoveListener(OnToggleChange);
        }

        private void OnToggleChange(bool flag)
        {
            _time_start = Time.time;
            if (flag && _config.move_to_last)
            {
                // Moving the toggle's object to the last sibling when it turns on draws it above
                // the others.
                state.transform.SetAsLastSibling();
            }
        }

        private void Update()
        {
            if (_time_start <= 0)
            {
                return;
            }

            float time = Time.time;
            float t = time - _time_start;
            float rate = easing.EaseUtils.GetRate(t, _config.duration,
                _config.ease_type);

            SetAnimation(rate);

            if (rate >= 1)
            {
                _time_start = 0;
            }
        }

        private void SetAnimation(float rate)
        {
            // 根据状态调整方向
            if (!_toggle.isOn)
            {
                // Rate runs from the off values (1) to the on values (2), so a toggle turning off
                // plays backwards: rate 0.25 becomes 0.75, and with the default alphas 0.5 and 1
                // the alpha is 0.875.
                rate = 1 - rate;
            }

            // 透明度变化
            if (_config.change_alpha && _group != null)
            {
                float cc = Mathf.Lerp(
                    _config.alpha1,
                    _config.alpha2,
                    rate);

                _group.alpha = cc;
            }

            // 缩放
            if (_config.change_scale)
            {

                float cc = Mathf.Lerp(
                    _config.scale1,
                    _config.scale2,
                    rate);

                state.rectTransform.localScale = new Vector3(cc, cc, 1);
            }

            // 位移
            if (_config.move_type != ToggleAnimConfig.Axis.None)
            {
                float cc = Mathf.Lerp(
                    _config.pos1,
                    _config.pos2,
                    rate);

                // Only the configured axis is written; the other coordinate keeps its value.
                Vector2 pos = state.rectTransform.anchoredPosition;
                if (_config.move_type == ToggleAnimConfig.Axis.Horz)
                {
                    pos.x = cc;
                }
                else
                {
                    pos.y = cc;
                }

                state.rectTransform.anchoredPosition = pos;
            }
        }
    }
}
