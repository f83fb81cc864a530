/*
 * Grays a graphic by assigning GraphicAssets.grayGraphicMaterial to graphic.material on enable and
 * clearing it on disable, while the modifier hook passes the material through.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Graphic))]
    [AddComponentMenu("UI/Effects/Gray")]
    public class Gray : MaterialModifier
    {
        public Gray()
        { }


        protected override Material OnGetModifiedMaterial(Material baseMaterial)
        {
            return baseMaterial;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            graphic.material = GraphicAssets.grayGraphicMaterial;
        }

		protected override void OnDisable ()
		{
			// Cleared before base.OnDisable, so the dirty mark raised there picks up the reset
			// material.
			graphic.material = null;
			base.OnDisable ();
		}
    }
}
