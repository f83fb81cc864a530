// Stand-in for Unity's Animation and Animator components and SendMessageOptions: nothing animates here; their presence is what the game checks.
namespace UnityEngine
{
	public class Animation : Behaviour { }
	public class Animator : Behaviour { }

	public enum SendMessageOptions { DontRequireReceiver = 1 }
}
