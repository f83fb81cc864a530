/*
 * Plays an entrance on enable: the RectTransform starts offset from its current anchored position
 * and slides back over duration after wait. If change_alpha is set and a CanvasGroup exists, its
 * alpha fades from 0 to 1. With child_anim the component instead configures a MoveAnim on each
 * direct child with staggered waits and stops itself on the next Update. StopAnim snaps to the end
 * state, and OnDisable calls it so the next enable measures from the resting position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class MoveAnim : UIBehaviour, IPropertiesOwner
    {
        // 构造设置
        public float duration = 0.2f;

        public float wait = 0;
        public Vector2 offset = new Vector2(100, 100);

        public bool change_alpha = true;
        public bool child_anim = false;
        public float child_wait = 0;

        // PlayAnim设定的值
        private bool _is_play;
        private RectTransform _rt;
        private Vector2 _pos0;
        private Vector2 _pos1;
        private float _time_start;
        private CanvasGroup _cg;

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

            if (child_anim)
            {
                // 动画结束
                StopAnim();
                return;
            }

            // Before wait has passed this is negative, so rate stays 0 and the object sits at the
            // start point, at alpha 0 when fading.
            float dts = Time.time - _time_start - wait;
            float rate = Mathf.Clamp01(dts / duration);

            Vector2 pos = Vector2.Lerp(_pos0, _pos1, rate);
            _rt.anchoredPosition = pos;

            if (_cg != null)
            {
                _cg.alpha = rate;
            }

            // 动画结束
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

                if (child_anim)
                {
                    Transform my_t = transform;
                    for (int i = 0; i < my_t.childCount; ++i)
                    {
                        Transform ct = my_t.GetChild(i);

                        MoveAnim anim = ct.gameObject.GetOrCreateComponent<MoveAnim>();
                        // Child i waits wait + child_wait * i; with child_wait 0.05 the third
                        // child starts 0.1s after the first.
                        anim.wait = wait + child_wait * i;
                        anim.duration = duration;
                        anim.offset = offset;
                        anim.change_alpha = change_alpha;
                        anim.child_anim = false;
                        // Stopping first puts an already-playing child at its end, so PlayAnim
                        // captures that position as the target.
                        anim.StopAnim();
                        anim.PlayAnim();
                    }
                }
                else
                {
                    _rt = transform as RectTransform;
                    _pos1 = _rt.anchoredPosition;
                    _pos0 = _pos1 + offset;
                    _time_start = Time.time;
                    if (change_alpha)
                    {
                        // An existing CanvasGroup is used; none is added.
                        _cg = GetComponent<CanvasGroup>();
                    }
                }
            }
        }

        public void StopAnim()
        {
            if (_is_play)
            {
                _is_play = false;
                if (!child_anim)
                {
                    _rt.anchoredPosition = _pos1;
                    if (_cg != null)
                    {
                        _cg.alpha = 1;
                    }
                }
            }
        }

        public void SaveProperties(Dictionary<string, object> ht)
        {
            // Only offset is saved, and LoadProperties needs this key.
            ht["offset"] = offset;
        }

        public void LoadProperties(Dictionary<string, object> ht)
        {
            offset = (Vector2)ht["offset"];
        }
    }
}
