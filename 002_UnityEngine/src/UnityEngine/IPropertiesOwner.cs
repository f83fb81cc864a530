/*
 * Saves and restores an element's whole property set through a string-keyed object dictionary;
 * LoadProperties reads a dictionary of the shape SaveProperties fills.
 */
using System.Collections.Generic;
using UnityEngine;


namespace UnityEngine
{
    public interface IPropertiesOwner
    {
        //【IResourceOwner】仅需要考虑去除对resource的依赖.
        //需要对字段再进一步进行细分，区分哪些是资源，哪些是非资源。
        //【IPropertiesOwner】需要考虑整个元素的属性，并且最好是成一个文件保存。一定不要出现运行数据。

        //UI实现自己的SaveProperties及LoadProperties函数，那么可能不需要IPropertiesOwner。
        //例如静态的数据，技能条配置，path动画，贴图动画
        void SaveProperties(Dictionary<string,object> ht);
        void LoadProperties(Dictionary<string, object> ht);
    }
}
