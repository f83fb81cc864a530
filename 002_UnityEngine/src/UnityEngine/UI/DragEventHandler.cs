/*
 * Turns drag callbacks into broadcast UI events named Down, Drag and EndDrag. Each event carries
 * the pointer data and one DragEventData per drag, holding the rect size, start and current
 * positions, and the last delta. OnDrag and OnEndDrag do nothing unless OnBeginDrag started a
 * drag. Moving far enough from the start cancels the pending click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Extend/Drag Event Handler")]
    public class DragEventHandler : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Compared squared (100) against the squared distance, so no square root is needed.
        /// </summary>
        private const float cancel_click_dist = 10f;
        private bool _is_drag;
        private DragEventData _drag_data;
        public void OnBeginDrag(PointerEventData eventData)
        {
            _is_drag = true;
            _drag_data = new DragEventData();
            _drag_data.size = (this.transform as RectTransform).rect.size;
            _drag_data.start_pos = eventData.position;
            _drag_data.cur_pos = eventData.position;
            _drag_data.delta = Vector2.zero;
            var event_data = GetUIEventData();
            event_data.pointerEventData = eventData;
            event_data.drag_data = _drag_data;
            FireBroadcastEvent("Down", event_data);
        }
        public void OnDrag(PointerEventData eventData)
        {
            if (!_is_drag)
            {
                return;
            }
            _drag_data.cur_pos = eventData.position;
            _drag_data.delta = eventData.delta;

            var event_data = GetUIEventData();
            event_data.pointerEventData = eventData;
            event_data.drag_data = _drag_data;

            // E.g. start (0,0) and current (6,8) give a squared distance of 100, which is not
            // above 100, so the click survives; at (6,9) it is 117 and the click is cancelled.
            if (eventData.eligibleForClick)
            {
                float dist = (_drag_data.cur_pos- _drag_data.start_pos).sqrMagnitude;
                if (dist > cancel_click_dist*cancel_click_dist)
                {
                    eventData.eligibleForClick = false;
                }
            }
            FireBroadcastEvent("Drag", event_data);
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            if (!_is_drag)
            {
                return;
            }
            _is_drag = false;
            _drag_data.cur_pos = eventData.position;
            _drag_data.delta = eventData.delta;

            var event_data = GetUIEventData();
            event_data.pointerEventData = eventData;
            event_data.drag_data = _drag_data;
            FireBroadcastEvent("EndDrag", event_data);
        }
    }
}
