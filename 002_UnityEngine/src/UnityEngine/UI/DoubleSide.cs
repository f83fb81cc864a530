/*
 * Material modifier that, while active, replaces the graphic's material with
 * GraphicAssets.doubleGraphicMaterial.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    public class DoubleSide : MaterialModifier
    {
        public DoubleSide()
        { }
        protected override Material OnGetModifiedMaterial(Material baseMaterial)
        {
            return GraphicAssets.doubleGraphicMaterial;
        }
    }
}
