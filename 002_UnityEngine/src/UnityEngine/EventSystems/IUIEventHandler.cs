/*
 * Pairs the string-typed UI event callback with a separate per-update hook, HandleUpdate.
 */
using UnityEngine;


namespace UnityEngine.EventSystems
{
    public interface IUIEventHandler
    {
        void HandleEvent(UIBehaviour sender, string type, UIEventData eventData);
        void HandleUpdate();
    }
}
