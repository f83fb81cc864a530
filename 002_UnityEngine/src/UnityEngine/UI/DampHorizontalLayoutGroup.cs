/*
 * Horizontal variant of the damped layout group; its only change is that IsHorz returns true.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    [AddComponentMenu("Layout/extend/Damp Horizontal Layout Group")]
    public class DampHorizontalLayoutGroup : DampHorizontalOrVerticalLayoutGroup
    {
        public override bool IsHorz { get { return true; } }
    }
}
