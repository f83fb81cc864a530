/*
 * Changes a list of LayoutItemData entries in place, since ModifyLayout returns nothing.
 */
using UnityEngine;
using System.Collections.Generic;


namespace UnityEngine.UI
{
    public interface ILayoutModifier
    {
        void ModifyLayout(List<LayoutItemData> list);
    }
}
