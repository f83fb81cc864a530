/*
 * Turns pointer press and release on this UI element into broadcast events named "Down" and "Up",
 * each carrying the UI event data with the raw pointer event attached.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Extend/Pointer Event Handler")]
    public class PointerEventHandler : UIBehaviour, IPointerUpHandler, IPointerDownHandler
    {
        public void OnPointerDown(PointerEventData eventData)
        {
            var data = GetUIEventData();
            data.pointerEventData = eventData;
            FireBroadcastEvent("Down", data);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            var data = GetUIEventData();
            data.pointerEventData = eventData;
            FireBroadcastEvent("Up", data);
        }
    }

}
