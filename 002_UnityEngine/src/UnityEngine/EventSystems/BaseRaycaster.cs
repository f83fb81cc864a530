using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// A Base class for all ray-casters.
    ///
    /// The Event System has a variety of ray casters for different needs. By default there are RayCasters for: UGui, 2D and 3D.
    /// This base class allows for the development of custom ray casters to do tests not implemented by default.
    /// </summary>
    public abstract class BaseRaycaster : UIBehaviour
    {
        [System.NonSerialized]
        public bool can_input = true;

        /// <summary>
        /// priority always reads as int.MaxValue and assignments are discarded. A subclass
        /// must override it to change the value.
        /// </summary>
        public virtual int priority
        {
            get { return int.MaxValue; }
            set { }
        }
        /// <summary>
        /// Raycast against the scene.
        /// </summary>
        /// <param name="eventData">Current event data</param>
        /// <param name="resultAppendList">List of hit objects to append new results to.</param>
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        /// <summary>
        /// The camera that will generate rays for this raycaster.
        /// </summary>
        /// <returns>
        /// Camera -  Camera used for ray casting.
        /// </returns>
        public abstract Camera eventCamera { get; }

        /// <summary>
        /// Raycaster is newly created, enable it.
        /// </summary>

        protected override void OnEnable()
        {
            base.OnEnable();
            // Registered only while enabled. OnDisable undoes this in reverse order, removing the
            // raycaster before the base teardown.
            RaycasterManager.AddRaycaster(this);
        }

        /// <summary>
        /// Raycaster is removed, disable it.
        /// </summary>

        protected override void OnDisable()
        {
            RaycasterManager.RemoveRaycasters(this);
            base.OnDisable();
        }
    }

}
