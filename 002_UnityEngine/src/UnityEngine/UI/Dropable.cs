/*
 * Forwards drops to one static event shared by all Dropable instances, passing the receiving
 * instance and the pointer data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Dropable : UIBehaviour, IDropHandler
    {
        public static event Action<Dropable, PointerEventData> OnDropEvent;
        public void OnDrop(PointerEventData eventData)
        {
            if (OnDropEvent != null)
            {
                OnDropEvent(this, eventData);
            }
        }
    }
}
