// Stand-in for Unity's 3D colliders and their trigger messages: after each FixedUpdate, every pair of overlapping colliders of which one is a trigger sends OnTriggerStay(other) to the scripts of both sides (no Rigidbody needed here).
using System.Linq;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool isTrigger { get; set; }
		// The world-space box it covers.
		public abstract Bounds bounds { get; }

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
		}

		internal static void SendTriggers()
		{
			var all = Scene.AllObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.comps.OfType<Collider>()).ToList();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(a.bounds, b.bounds))
					{
						Stay(a, b);
						Stay(b, a);
					}
				}
		}
		static void Stay(Collider self, Collider other)
		{
			foreach (var mb in self.gameObject.comps.OfType<MonoBehaviour>().ToArray())
				if (!mb.destroyed && mb.isActiveAndEnabled) Messages.Send(mb, "OnTriggerStay", new[] { typeof(Collider) }, other);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		// Translation-only, like the transforms.
		public override Bounds bounds { get { return new Bounds(transform.position, size); } }
	}
}
