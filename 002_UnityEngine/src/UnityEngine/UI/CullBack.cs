/*
 * Material modifier that returns the base material unchanged, so toggling it only forces a
 * material rebuild.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    public class CullBack : MaterialModifier
    {
        public CullBack()
        { }
        protected override Material OnGetModifiedMaterial(Material baseMaterial)
        {
            return baseMaterial;
        }

    }
}
