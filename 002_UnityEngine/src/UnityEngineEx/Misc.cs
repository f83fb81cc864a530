using UnityEngine;

namespace UnityEngineEx
{
	public static class Misc
	{
		/// <summary>
		/// The curve's value at time. Inside the keys it is curve.Evaluate; past the first or last key,
		/// extend carries on along that key's tangent, otherwise the end value holds. A missing or empty
		/// curve gives 0.
		/// </summary>
		public static float EvaluateEx(AnimationCurve curve, float time, bool extend)
		{
			if (curve == null || curve.length == 0) {
				return 0;
			}
			var first = curve[0];
			var last = curve[curve.length - 1];
			if (extend && time < first.time) {
				return first.value + (time - first.time) * first.inTangent;
			}
			if (extend && time > last.time) {
				return last.value + (time - last.time) * last.outTangent;
			}
			return curve.Evaluate(time);
		}
	}
}
