using UnityEngine.UI.Collections;

namespace UnityEngine.UI
{
    /// <summary>
    /// Class that keeps track of the current clipping Rects and notifies Clippable objects when it changes.
    /// </summary>
    public class ClipperRegistry
    {
        private static ClipperRegistry s_Instance;

        /// <summary>
        /// AddUnique keeps each clipper once, so Cull calls PerformClipping at most once per
        /// clipper.
        /// </summary>
        private readonly IndexedSet<IClipper> m_Clippers = new IndexedSet<IClipper>();

        /// <summary>
        /// Create the ClippingRegistry.
        /// </summary>
        protected ClipperRegistry()
        {}

        /// <summary>
        /// Singleton instance of the ClippingRegistry.
        /// </summary>
        public static ClipperRegistry instance
        {
            get
            {
                // Created on first access; Register and Unregister also go through this.
                if (s_Instance == null)
                    s_Instance = new ClipperRegistry();
                return s_Instance;
            }
        }
        
        /// <summary>
        /// Perform the clipping on all registered IClippers
        /// </summary>
        public void Cull()
        {
            for (int i = 0; i < m_Clippers.Count; ++i)
            {
                m_Clippers[i].PerformClipping();
            }
        }
        
        /// <summary>
        /// Register an IClipper with the registry.
        /// </summary>
        public static void Register(IClipper c)
        {
            // Null clippers are ignored, so Cull never has to check its entries.
            if (c == null)
                return;
            instance.m_Clippers.AddUnique(c);
        }

        /// <summary>
        /// Remove an IClipper from the registry.
        /// </summary>
        public static void Unregister(IClipper c)
        {
            instance.m_Clippers.Remove(c);
        }
    }
}
