/*
 * Holds the settings shared by each ToggleAnim in the group: which properties change, the easing
 * and duration, and the off (1) and on (2) values for scale, alpha and position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// 标签显示页
    /// </summary>
    [RequireComponent(typeof(ToggleGroup))]      // 标签至少有一个组合
    public class ToggleAnimConfig : MonoBehaviour
    {
        public enum Axis
        {
            /// <summary>
            /// None leaves the position untouched.
            /// </summary>
            None,
            Horz,
            Vert,
        }

        public bool move_to_last = false;
        public bool change_scale = false;
        public bool change_alpha = false;
        public Axis move_type;         // 目前不支持两个同时变化
        public easing.EaseType ease_type = easing.EaseType.easeOutSine;
        public float duration = 0.3f;
        [Range(0, 5)]
        public float scale1 = 1;
        [Range(0, 5)]
        public float scale2 = 1.2f;
        [Range(0, 1)]
        public float alpha1 = 0.5f;
        [Range(0, 1)]
        public float alpha2 = 1f;

        public float pos1;
        public float pos2;
    }
}
