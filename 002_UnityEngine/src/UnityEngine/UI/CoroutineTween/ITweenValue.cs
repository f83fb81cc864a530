/*
 * Tween target fed a completion fraction, with its duration, time-scale choice and validity check.
 */
namespace UnityEngine.UI.CoroutineTween
{
    internal interface ITweenValue
    {
        void TweenValue(float floatPercentage);
        bool ignoreTimeScale { get; }
        float duration { get; }
        bool ValidTarget();
    }
}
