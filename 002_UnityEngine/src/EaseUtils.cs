using UnityEngine;

namespace easing
{
    public enum EaseType
    {
        easeOutSine,
    }

    public static class EaseUtils
    {
        /// <summary>
        /// Eased progress of t seconds into a run of duration seconds, 0 at the start and 1 at
        /// the end and after it.
        /// </summary>
        public static float GetRate(float t, float duration, EaseType type)
        {
            float rate = duration > 0 ? Mathf.Clamp01(t / duration) : 1f;
            switch (type)
            {
                default:
                    return Mathf.Sin(rate * Mathf.PI * 0.5f);
            }
        }
    }
}
