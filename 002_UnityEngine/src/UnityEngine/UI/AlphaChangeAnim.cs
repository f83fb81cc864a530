/*
 * Pulses a CanvasGroup's alpha along a half sine wave every frame, rising from 0 to 1 and back to
 * 0 every HalfCircleSec seconds before starting over.
 */
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{

    public class AlphaChangeAnim : UIBehaviour
    {
        CanvasGroup _canvas_group;

        int _half_circle_sec = 3;

        public int HalfCircleSec
        {
            get
            {
                return _half_circle_sec;
            }
            set
            {
                _half_circle_sec = value;
            }
        }

        protected override void Start()
        {
            base.Start();
            _canvas_group = this.gameObject.GetComponent<CanvasGroup>();
        }

        protected virtual void Update()
        {
            float cur = Time.time;
            // With the default of 3, 180/3 gives 60 degrees per second, so at 1.5 s the angle is
            // 90 and alpha is 1.
            float alpha = Mathf.Sin((cur % _half_circle_sec * (180/ _half_circle_sec)) * Mathf.PI / 180);
            _canvas_group.alpha = alpha;
        }
    }
}
