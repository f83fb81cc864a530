/*
 * Spins the object about its local axis at speed degrees per second, using unscaled delta time so
 * it keeps turning while timeScale is 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// 循环转动动画
    /// </summary>
    public class RotateAnim : UIBehaviour
    {
        public Vector3 axis = Vector3.forward;
        /// <summary>
        /// 转动的速度：度/秒
        /// </summary>
        public float speed = -90;

        private Transform _t;

        void LateUpdate()
        {
            if (_t == null)
            {
                _t = transform;
            }

            _t.Rotate(axis, speed * Time.unscaledDeltaTime, Space.Self);
        }
    }
}
