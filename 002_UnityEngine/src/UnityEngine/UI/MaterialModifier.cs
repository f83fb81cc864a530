/*
 * Base for components that swap a graphic's rendering material. It caches the sibling Graphic and
 * marks its material dirty on enable and disable, so the graphic asks again. While the component
 * is inactive the base material passes through untouched; while active, the subclass decides.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Graphic))]
    public abstract class MaterialModifier : UIBehaviour, IMaterialModifier
    {
        private Graphic _graphic;

        protected Graphic graphic
        {
            get
            {
                // Looked up on first use and reused afterwards.
                if (_graphic == null)
                {
                    _graphic = GetComponent<Graphic>();
                }
                return _graphic;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            graphic.SetMaterialDirty();
        }

        protected override void OnDisable()
        {
            graphic.SetMaterialDirty();
            base.OnDisable();
        }

        public Material GetModifiedMaterial(Material baseMaterial)
        {
            if (!IsActive())
            {
                return baseMaterial;
            }
            return OnGetModifiedMaterial(baseMaterial);
        }

        protected abstract Material OnGetModifiedMaterial(Material baseMaterial);
    }

}
