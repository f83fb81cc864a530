/*
 * Animates the visuals of one Toggle between its off and on states. While enabled, it listens to
 * the Toggle's OnPlayEffectEvent, and each event sets a direction and a speed. Update then moves a
 * rate from 0 to 1 or back by elapsed time until it reaches the end. UpdateUI maps that rate onto
 * the move bar's horizontal position, the size bar's x scale and the alpha bar's opacity.
 */
using System.IO;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // 控制单个toggle的动效
    [RequireComponent(typeof(Toggle))]
    public class ToggleSlider : UIBehaviour {
        private Toggle _tgl;

        bool _is_playing;
        bool _is_on;
        /// <summary>
        /// 0 means fully off, 1 fully on.
        /// </summary>
        float _cur_rate;
        /// <summary>
        /// Change in rate per second, the inverse of the effect duration.
        /// </summary>
        float _speed;

        public RectTransform move_bar;
        public RectTransform size_bar;
        public CanvasRenderer alpha_bar;

        protected override void OnEnable () {
            base.OnEnable();
            _tgl = GetComponent<Toggle>();
            _tgl.OnPlayEffectEvent += OnPlayEffect;

            _is_playing = false;
            // Enabling snaps the visuals to the toggle's current state with no animation.
            _is_on = _tgl.isOn;
            _cur_rate = _is_on ? 1 : 0;
            _speed = 0f;

            UpdateUI();
        }

        protected override void OnDisable () {
            if (_tgl != null) {
                _tgl.OnPlayEffectEvent -= OnPlayEffect;
                _tgl = null;
            }

            _is_playing = false;
            base.OnDisable();
        }
        
        void OnPlayEffect(bool is_on, float duration)  {
            _is_playing = true;
            _is_on = is_on;
            // A positive duration animates from the current rate, so a reversal part-way continues
            // from where it is; for example, 0.25 s gives speed 4. A zero or negative duration
            // snaps the rate but leaves playing on, so the next Update draws the end state and
            // stops.
            if (duration > 0) {
                _speed = 1f / duration;
            } else {
                _cur_rate = is_on? 1 : 0;
                _speed = 0f;
            }
        }

        void Update() {
            if (!_is_playing) return;

            if (_is_on) {
                _cur_rate += Time.deltaTime * _speed;
                if (_cur_rate >= 1f) {
                    _cur_rate = 1f;
                    _is_playing = false;
                }
            } else {
                _cur_rate -= Time.deltaTime * _speed;
                if (_cur_rate <= 0f) {
                    _cur_rate = 0f;
                    _is_playing = false;
                }
            }

            UpdateUI();
        }

        void UpdateUI() {
            float r = _cur_rate;
            if (move_bar != null) {
                RectTransform rt = move_bar;

                // 【注意】这里需要留意，对齐到左上角的情况下
                // 可以考虑在给Panel添加AlignChildrenHelper组件
                float my_width = rt.rect.width;
                // The bar's parent is expected to be a RectTransform.
                RectTransform rt_parent = rt.parent as RectTransform;
                float parent_width = rt_parent.rect.width;

                // The bar slides within its parent's width, measured from the left edge. Parent
                // 100 and bar 40 give a range of 0 to 60, and rate 0.5 places the bar at 30. A bar
                // wider than its parent stays at 0.
                float max_x = Mathf.Max(0, parent_width-my_width);

                float x = Mathf.Lerp(0, max_x, r);
                rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, x, my_width);
            }

            if (size_bar != null) {
                size_bar.localScale = new Vector3(r, 1f, 1f);
            }

            if (alpha_bar != null) {
                alpha_bar.SetAlpha(r);
            }
        }

        #region 序列化接口
        // 保存到二进制接口
        public override void Save(IResourceSaverEx saver, BinaryWriter bw) {
            // Load reads the three references back in this same order.
            base.Save(saver, bw);
            saver.WriteComponent(move_bar);
            saver.WriteComponent(size_bar);
            saver.WriteComponent(alpha_bar);
        }

        // 读取二进制支持接口
        public override void Load(IResourceLoaderEx loader, System.IO.BinaryReader br) {
            base.Load(loader, br);
            move_bar = loader.ReadComponent() as RectTransform;
            size_bar = loader.ReadComponent() as RectTransform;
            alpha_bar = loader.ReadComponent() as CanvasRenderer;
        }

        // 清除数据接口
        public override void Clear () {
            base.Clear();
            move_bar = null;
            size_bar = null;
            alpha_bar = null;
            _tgl = null;

            // 内部状态
            _is_playing = false;
            // Only the flags are reset here; OnEnable sets the rate and the speed again.
            _is_on = false;
        }


        #endregion
    }
}
