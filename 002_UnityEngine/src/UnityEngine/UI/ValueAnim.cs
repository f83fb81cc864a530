/* 数值动画，不能直接实现的原因是，使用者可能需要该数值进行额外计算
 */

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// 值变化.时间起止控制方式为Start-Time-End
    /// </summary>
    public class ValueAnim
    {
        private bool _is_playing;
        private bool _use_real_time;
        private float _time_start;
        private float _value0;
        private float _value1;
        private float _duration;

        public ValueAnim()
        {
        }

        /// <summary>
        /// Records the start time on the chosen clock, where real time ignores timeScale, along
        /// with the two end values.
        /// </summary>
        public void Start(float value0, float value1, float duration, bool use_real_time)
        {
            _is_playing = true;
            _use_real_time = use_real_time;
            _time_start = GetTimeNow();

            _value0 = value0;
            _value1 = value1;
            _duration = duration;
        }

        public void Stop()
        {
            _is_playing = false;
        }

        public bool IsPlaying
        {
            get
            {
                return _is_playing;
            }
        }

        /// <summary>
        /// Returns the value for now without checking IsPlaying, and clears IsPlaying once the end
        /// is reached; a duration of 0 or less returns value1 at once. Example: 0 to 100 over 2s
        /// gives 25 after 0.5s.
        /// </summary>
        public float Update()
        {
            float time = GetTimeNow();
            float dt = time - _time_start;
            float rate = _duration > 0 ? Mathf.Clamp01(dt / _duration) : 1;

            float value = Mathf.Lerp(_value0, _value1, rate);

            if (rate >= 1)
            {
                _is_playing = false;
            }

            return value;
        }

        private float GetTimeNow()
        {
            return _use_real_time ? Time.realtimeSinceStartup : Time.time;
        }

    }
}
