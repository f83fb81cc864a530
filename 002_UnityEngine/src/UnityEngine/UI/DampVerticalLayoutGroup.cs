/*
 * Vertical variant of the damped layout group; its only change is that IsHorz returns false.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    [AddComponentMenu("Layout/extend/Damp Vertical Layout Group")]
    public class DampVerticalLayoutGroup : DampHorizontalOrVerticalLayoutGroup
    {
        public override bool IsHorz { get { return false; } }
    }
}
