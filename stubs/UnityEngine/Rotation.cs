// Stand-in for Unity's Space: the frame Transform.Rotate turns in.
namespace UnityEngine
{
	public enum Space { Self = 1 }
}
