public static class MathUtils
{
	// The smallest power of two >= v (1 for v <= 1).
	public static int MakePowerOfTow(int v)
	{
		int n = 1;
		while (n < v) {
			n <<= 1;
		}
		return n;
	}
}
