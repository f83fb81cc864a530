// Stand-in for Unity's 2D physics as the pointer raycast uses it: Ray, Collider2D/BoxCollider2D, RaycastHit2D, Physics2D.GetRayIntersectionAll.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public abstract class Collider2D : Behaviour
	{
		// Whether a world point on the collider's plane lies inside its shape.
		internal abstract bool OverlapPoint(Vector2 point);
	}

	// A box of the given size around the transform's position (no rotation or scale here).
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		internal override bool OverlapPoint(Vector2 point)
		{
			Vector2 c = transform.position;
			return System.Math.Abs(point.x - c.x) <= size.x / 2 && System.Math.Abs(point.y - c.y) <= size.y / 2;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public Vector2 normal;
		public float distance;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics2D
	{
		// Every enabled 2D collider on a layer in layerMask whose shape the ray crosses within distance, at the ray's
		// crossing of the collider's z plane; nearest first. No edge is hit, so the normal stays zero.
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance, int layerMask)
		{
			var hits = new List<RaycastHit2D>();
			if (ray.direction.z == 0) return hits.ToArray();
			foreach (var go in Scene.AllObjects())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (var col in go.comps.OfType<Collider2D>())
				{
					if (!col.enabled) continue;
					float d = (col.transform.position.z - ray.origin.z) / ray.direction.z;
					var p = ray.GetPoint(d);
					if (d >= 0 && d <= distance && col.OverlapPoint(p))
						hits.Add(new RaycastHit2D { collider = col, point = p, distance = d });
				}
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}
}
