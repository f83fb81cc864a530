/*
 * Casts a ray from the required camera through the pointer's screen position into the 2D physics
 * world and appends one RaycastResult per collider hit. The ray length is the camera's clip span
 * and hits are filtered by finalEventMask from the base raycaster. The first returned hit also
 * sets the event's world position and normal.
 */
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Simple event system using physics2d.
    /// Add this component to a camera to have events raised for any Physics2DRaycaster hit.
    /// Takes into account Camera.depth.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    [AddComponentMenu("Event/Physics 2D Raycaster")]
    public class Physics2DRaycaster : PhysicsRaycaster
    {
        protected Physics2DRaycaster()
        {}

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            if (eventCamera == null)
                return;

            var ray = eventCamera.ScreenPointToRay(eventData.position);
            // Ray length spans near to far clip, for example near 0.3 and far 1000 give 999.7.
            float dist = eventCamera.farClipPlane - eventCamera.nearClipPlane;

            var hits = Physics2D.GetRayIntersectionAll(ray, dist, finalEventMask);
            if (hits.Length != 0)
            {
                // World position and normal come from element 0 of the returned array only,
                // regardless of how many hits follow.
                eventData.worldPosition = hits[0].point;
                eventData.worldNormal = hits[0].normal;
                for (int i = 0, length = hits.Length; i < length; i++)
                {
                    var result = new RaycastResult
                    {
                        gameObject = hits[i].collider.gameObject,
                        module = this,
                        distance = Vector3.Distance(eventCamera.transform.position, hits[i].transform.position),
                        index = resultAppendList.Count
                    };
                    resultAppendList.Add(result);
                }
            }
        }
    }
}
