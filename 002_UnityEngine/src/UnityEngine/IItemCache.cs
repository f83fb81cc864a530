/*
 * Alloc takes the list and its first item as template and returns a UIState. Free takes the list
 * and a GameObject to give back.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace UnityEngine
{
    public interface IItemCache
    {
        //cfg为list下第一只Item,
        //务必要调用list.ClearGo(item0)使cfg脱离list。list的DestroyItem伴随着Free的调用。
        //这么做是为了保持与keep_first_item选项的兼容性。
        UIState Alloc(List list, GameObject item0);

        //务必要调用list.ClearGo(go)使cfg脱离list，使go的Layout完全自由。
        //这么做是为了保持设计的清晰性（分配和回收对称），也提供更大的独立性。
        void Free(List list, GameObject go);
    }
}
