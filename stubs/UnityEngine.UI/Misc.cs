// Stand-in for Unity UI's internal helper Misc: Destroy, as in play mode (the Player always plays).
namespace UnityEngine.UI
{
	internal static class Misc
	{
		public static void Destroy(Object obj)
		{
			Object.Destroy(obj);
		}
	}
}
