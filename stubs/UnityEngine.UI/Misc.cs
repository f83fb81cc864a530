// Stand-in for Unity UI's internal helper Misc: Destroy works in play mode and in the editor alike.
namespace UnityEngine.UI
{
	internal static class Misc
	{
		public static void Destroy(Object obj)
		{
			if (Application.isPlaying) Object.Destroy(obj);
			else Object.DestroyImmediate(obj);
		}
	}
}
