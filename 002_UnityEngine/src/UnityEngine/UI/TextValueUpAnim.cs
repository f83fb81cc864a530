/*
 * Counts the number in a sibling ITextOwner up from 0 to its parsed value over duration when
 * enabled, formatting each step with format. StopAnim, which also runs on disable, writes the
 * final integer back.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// 根据数值进行调节的动画显示
    /// </summary>
    public class TextValueUpAnim : UIBehaviour
    {
        public string format = "f0";
        public float duration = 1.0f;
        private bool _is_play;
        private ITextOwner _text;
        private int _value;
        private float _time_start;

        protected override void OnEnable()
        {
            base.OnEnable();
            PlayAnim();
        }

        protected override void OnDisable()
        {
            StopAnim();
            base.OnDisable();
        }

        private void Update()
        {
            if (!_is_play)
            {
                return;
            }

            float dt = Time.time - _time_start;
            float rate = Mathf.Clamp01(dt / duration);
            // Example: value 200 and duration 1 show 50 after 0.25s with format f0.
            float c = Mathf.Lerp(0, _value, rate);

            _text.text = c.ToString(format);

            if (rate >= 1)
            {
                StopAnim();
            }
        }

        public void PlayAnim()
        {
            if (!_is_play)
            {
                _is_play = true;
                _text = GetComponent(typeof(ITextOwner)) as ITextOwner;
                // Text that does not parse as an int leaves _value at 0, so the count ends at 0.
                int.TryParse(_text.text, out _value);
                _time_start = Time.time;
            }
        }

        public void StopAnim()
        {
            if (_is_play)
            {
                _is_play = false;
                _text.text = _value.ToString();
            }
        }
    }
}
