/*
 * Relays drag begin, drag and drag end to static events shared by every Dragable, passing the
 * instance and the pointer data, so one subscriber can handle all of them. Drag and end are
 * forwarded only between a begin and its end, tracked per instance by _is_drag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Dragable : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private bool _is_drag;

        /// <summary>
        /// Static: a subscriber hears every instance and stays referenced until it unsubscribes.
        /// </summary>
        public static event Action<Dragable, PointerEventData> OnBeginDragEvent;
        public static event Action<Dragable, PointerEventData> OnDragEvent;
        public static event Action<Dragable, PointerEventData> OnEndDragEvent;
        public void OnBeginDrag(PointerEventData eventData)
        {
            _is_drag = true;
            if (OnBeginDragEvent != null)
            {
                OnBeginDragEvent(this, eventData);
            }
        }
        public void OnDrag(PointerEventData eventData)
        {
            if(!_is_drag)
            {
                return;
            }
            if (OnDragEvent != null)
            {
                OnDragEvent(this, eventData);
            }
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            if(!_is_drag)
            {
                return;
            }
            _is_drag = false;
            if (OnEndDragEvent != null)
            {
                OnEndDragEvent(this, eventData);
            }
        }
    }
}
