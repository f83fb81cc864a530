using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A custom layout step on a UIState. While enabled, UIState calls CalculateChildrenLayout once
    /// its children have their best sizes, and CalculateSelfLayout once its own best size is known,
    /// so a subclass can adjust either through the states.
    /// </summary>
    public abstract class LayoutCalculate : UIBehaviour
    {
        protected override void OnInitState()
        {
            state.calculate = this;
        }

        // Switching it on or off changes the sizes, so the layout is computed again.
        protected override void OnEnable()
        {
            base.OnEnable();
            SetLayoutDirty();
        }

        protected override void OnDisable()
        {
            SetLayoutDirty();
            base.OnDisable();
        }

        public abstract void CalculateChildrenLayout(int axis);

        public abstract void CalculateSelfLayout(int axis);
    }
}
