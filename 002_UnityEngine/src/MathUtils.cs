using UnityEngine;

public static class MathUtils
{
	// The smallest power of two >= v (1 for v <= 1).
	public static int MakePowerOfTwo(int v)
	{
		return Mathf.NextPowerOfTwo(v);
	}

	// Each component rounded to the nearest whole number.
	public static Vector2 RoundToInt(Vector2 v)
	{
		return new Vector2(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y));
	}

	// True when a component is further than eps from zero.
	public static bool HasValue(Vector2 v, float eps)
	{
		return Mathf.Abs(v.x) > eps || Mathf.Abs(v.y) > eps;
	}

	// True when no component differs by more than eps.
	public static bool IsEqual(Vector2 a, Vector2 b, float eps)
	{
		return !HasValue(a - b, eps);
	}

	public static bool IsEqual(Bounds a, Bounds b, float eps)
	{
		return IsEqual(a.center, b.center, eps) && IsEqual(a.extents, b.extents, eps);
	}

	// Mathf.SmoothDamp with the frame time given, so a caller can step with a time of its own. The scroll
	// works in whole units, so a step that ends within a unit of the target settles on it (speed 0);
	// otherwise the last unit would round away every frame and the move stop one short.
	public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
	{
		float pos = Mathf.SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, deltaTime);
		if (Mathf.Abs(target - pos) < 1) {
			currentVelocity = 0;
			return target;
		}
		return pos;
	}
}
