/*
 * Slides and fades the children of a List one after another, leaving child 0 alone. StartFlyIn and
 * StartFlyOut set a direction, read the padding and axis from the layout, and place the children.
 * Each frame, LateUpdate then moves _fly_rate, where 0 means in place and 1 means pushed out by
 * distance_rate of a child's size and fully transparent. Each child moves within its own window of
 * width _line_rate, staggered by its index, and a finished fly-out can destroy the object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// list滑动动画
    /// </summary>
    [RequireComponent(typeof(List))]
    public class ListSlideAnim : UIBehaviour
    {
        public float line_duration = 0.1f;
        public float line_wait = 0.06f;
        /// <summary>
        /// 一个子控件的宽度的比率
        /// </summary>
        public float distance_rate = 0.2f;

        /// <summary>
        /// 1 flying out, -1 flying in, 0 stopped.
        /// </summary>
        private int _fly_dir;
        // The direction that orders the children; a fly-out that reverses a running fly-in keeps it.
        private int _order_dir;
        private float _fly_rate;
        private float _wait_time;
        private bool _auto_destroy;
        private int _move_axis;
        private RectOffset _off;
        private float _duration;
        private float _line_rate;

        void LateUpdate()
        {
            UpdateFly();
        }

        public float duration
        {
            get
            {
                return _duration;
            }
        }

        public void StartFlyOut(bool auto_destroy)
        {
            // Starts from the current rate, so a fly-out that interrupts a fly-in continues from
            // where the children are.
            StartFly(1, _fly_rate, 0, auto_destroy);
        }

        public void StartFlyIn(float wait_time)
        {
            // Rate 1 puts every child out first, and wait_time holds them there before they move
            // in.
            StartFly(-1, 1, wait_time, false);
        }

        private void StartFly(int dir, float rate, float wait_time, bool auto_destroy)
        {
            _order_dir = dir > 0 && _fly_dir < 0 ? _fly_dir : dir;
            _fly_dir = dir;
            _fly_rate = rate;
            _wait_time = wait_time;
            _auto_destroy = auto_destroy;

            // 判断使用哪种组件
            _move_axis = 0;   // 横向移动
            _off = null;     

            HorizontalOrVerticalLayoutGroup hos = GetComponent<HorizontalOrVerticalLayoutGroup>();
            if (hos != null)
            {
                _off = hos.padding;
                // When IsHorz is true, children move along axis 1 from the top edge; otherwise
                // they move along axis 0 from the left edge.
                _move_axis = hos.IsHorz ? 1 : 0;
            }

            List list = GetComponent<List>();
            if (list != null)
            {
                // The List's padding replaces the layout group's, while the axis stays as set
                // above.
                _off = list.GetRawPadding();
            }

            // 防止改变原有数据
            if (_off != null)
            {
                _off = _off.Clone();
            }


            // 调整时间
            UpdateTimes();

            // 确定位置
            SetFlyRate();
        }

        /// <summary>
        /// 子控件可能变化，需要动态更新
        /// </summary>
        private void UpdateTimes()
        {
            // 子控件数量
            int count = transform.childCount - 1;
            // Example: 6 children give 5 moving ones; with line_wait 0.06 and line_duration 0.1
            // the run lasts 0.34s, and each child's window is about 0.29 of it.
            if (count > 0)
            {
                _duration = (count - 1) * line_wait + line_duration;
                _line_rate = line_duration / _duration;
            }
            else
            {
                _duration = 0;
                _line_rate = 0;
            }
        }

        /// <summary>
        /// 更新动画，设置最终的动画效果
        /// </summary>
        private void UpdateFly()
        {
            // 动画停止中
            if (_fly_dir == 0)
            {
                return;
            }

            float dt = Time.deltaTime;
            // 防止暂停
            if (dt <= 0)
            {
                return;
            }

            // 会变化
            UpdateTimes();

            if (_wait_time > 0)
            {
                _wait_time -= dt;
            }
            else
            {
                // 完成时间
                float rate = dt / duration * _fly_dir;
                // A negative dir lowers the rate; Clamp01 keeps it in 0..1 so the stop check below
                // can match exactly.
                _fly_rate = Mathf.Clamp01(_fly_rate + rate);
            }

            SetFlyRate();

            if (_fly_dir < 0 && _fly_rate == 0 || _fly_dir > 0 && _fly_rate == 1)
            {
                // 停止
                _fly_dir = 0;

                // 是否清除
                if (_auto_destroy)
                {
                    GameObject.Destroy(gameObject);
                }
            }
        }

        /// <summary>
        /// Logs the message and disables the component, which stops later LateUpdate calls.
        /// </summary>
        private void AssertObj(Object obj, string msg)
        {
            if (obj == null)
            {
                Log.LogError("AssertObj failed, msg:{0}" ,msg);
                enabled = false;
            }
        }

        private void SetFlyRate()
        {
            float rate = _fly_rate;
            int dir = _order_dir;
            float rate_start = 1 - _line_rate;

            RectTransform rt = transform as RectTransform;
            AssertObj(rt, "no rt");

            // 第一个不需要显示
            int count = rt.childCount;
            float coeff_pos = count - 2;
            RectTransform.Edge mode = _move_axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top;

            for (int i = 1; i < count; ++i)
            {
                // 设置子控件的显示
                Transform t2 = rt.GetChild(i);
                AssertObj(t2, "no t2");
                UIState state = t2.GetComponent<UIState>();
                AssertObj(state, "no state2");

                // 启动动画完成一次后，数据需要保留
                state.keepSide = KeepSide.FreePos;

                // 0~1的位置变化系数
                float rate_pos = coeff_pos <= 0 ? 0 : (i - 1) / coeff_pos;
                // Reversed order makes the last child move first.
                if (dir < 0)
                {
                    rate_pos = 1 - rate_pos;
                }

                // Continuing the example with dir 1, child 1 starts at 0 and child 5 at about
                // 0.71, each finishing 0.29 later. At rate about 0.15, child 1 is halfway, 0.1 of
                // its size out and at alpha 0.5.
                float rate_start2 = Mathf.Lerp(0, rate_start, rate_pos);

                float rate2 = Mathf.Clamp01((rate - rate_start2) / _line_rate);

                RectTransform rt2 = t2.GetComponent<RectTransform>();
                AssertObj(rt2, "no rt2");
                float size2 = rt2.rect.size[_move_axis];

                float outside = Mathf.Lerp(0, size2 * distance_rate, rate2);
                // A NaN result is replaced by 0 and the inputs are logged.
                if (float.IsNaN(outside))
                {
                    outside = 0;
                    Log.LogError("size2:{0}, distance_rate:{1}, rate_pos:{2}, rate:{3}, rate_start:{4}, line_rate:{5}",
                        size2, distance_rate, rate2, rate, rate_start2, _line_rate);
                }

                // 加入边框
                float off_dt = 0;
                if (_off != null)
                {
                    off_dt = _move_axis == 0 ? _off.left : _off.top;
                }
                // The inset is measured from the left or top padding, and the child keeps its
                // size.
                rt2.SetInsetAndSizeFromParentEdge(mode, outside + off_dt, size2);

                CanvasGroup group = t2.gameObject.GetOrCreateComponent<CanvasGroup>();
                AssertObj(group, "no cg2");
                // Alpha falls as the child moves out: 1 in place, 0 fully out.
                group.alpha = Mathf.Lerp(1, 0, rate2);
            }
        }
    }
}
