/*
 * Coroutine helpers for fades. Tween hands an enumerator, under a name, to a MultipTaskBehaviour
 * fetched with GetOrCreateComponent. The ChangeAlpha overloads return enumerators that lerp a
 * CanvasGroup or CanvasRenderer alpha from a start value to a target. They yield once per frame
 * until the clamped rate reaches 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class UTween
    {
        public static void Tween(this GameObject go, string name, IEnumerator fn)
        {
            var bhv = go.GetOrCreateComponent<MultipTaskBehaviour>();
            bhv.AddTask(name, fn);
        }
        /// <summary>
        /// Forwards to the GameObject overload, so the task runs on the behaviour's own GameObject.
        /// </summary>
        public static void Tween(this UIBehaviour bhv, string name, IEnumerator fn)
        {
            Tween(bhv.gameObject, name, fn);
        }

        public static IEnumerator ChangeAlpha(this CanvasGroup group, float value1, float duration, bool useRealTime)
        {
            // An iterator body runs only on its first MoveNext, so the start alpha is read when
            // the coroutine starts, not when ChangeAlpha is called.
            float value0 = group.alpha;
            var time_start = useRealTime ? Time.realtimeSinceStartup : Time.time;
            for(; ; ) {
                float time_pass = (useRealTime ? Time.realtimeSinceStartup : Time.time) - time_start;
                // With duration 0.5 and 0.25 seconds passed, the rate is 0.5 and alpha lies
                // halfway; the clamp keeps later frames at 1.
                float rate = Mathf.Clamp01(time_pass / duration);
                group.alpha = Mathf.Lerp(value0, value1, rate);
                // Alpha is assigned before this check, so the last frame lands exactly on value1.
                if (rate >= 1f)
                    break;

                yield return null;
            }
        }

        public static IEnumerator ChangeAlpha(this CanvasGroup cg, bool visible, float duration)
        {
            // Starts from a fixed end (0 or 1) rather than the current alpha.
            float a0 = visible ? 0f : 1f;
            float a1 = visible ? 1f : 0f;
            // A fade-in is not interactable until it ends; a fade-out stays interactable until its
            // final frame.
            cg.interactable = !visible;
            // Uses scaled Time.time only, so with timeScale at 0 the fade stalls.
            float time_start = Time.time;
            for (; ; )
            {
                var time_pass = Time.time - time_start;
                float rate = Mathf.Clamp01(time_pass / duration);
                cg.alpha = Mathf.Lerp(a0, a1, rate);
                if (rate >= 1f)
                    break;

                yield return null;
            }

            // Reached only if the enumeration finishes; a coroutine stopped early leaves
            // interactable at !visible.
            cg.interactable = visible;
        }

        public static IEnumerator ChangeAlpha(this CanvasRenderer render, float from, float to, float duration, bool useRealTime)
        {
            // Sets the start alpha at once, unlike the CanvasGroup overload, which reads the
            // current alpha.
            render.SetAlpha(from);
            float time_start = useRealTime ? Time.realtimeSinceStartup : Time.time;
            for (; ; )
            {
                float time_pass = (useRealTime ? Time.realtimeSinceStartup : Time.time) - time_start;
                float rate = Mathf.Clamp01(time_pass / duration);
                render.SetAlpha(Mathf.Lerp(from, to, rate));
                
                if (rate >= 1f)
                    break;

                yield return null;
            }
        }
    }
}
