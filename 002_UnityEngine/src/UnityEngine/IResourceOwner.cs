/*
 * Strips resource references through IResourceSaver (asset to id) and restores them through
 * IResourceLoader (id to asset).
 */
using UnityEngine;


namespace UnityEngine
{
    public interface IResourceOwner
    {
        //【IResourceOwner】仅需要考虑去除对resource的依赖.
        //需要对字段再进一步进行细分，区分哪些是资源，哪些是非资源。
        //【IPropertiesOwner】需要考虑整个元素的属性，并且最好是成一个文件保存。一定不要出现运行数据。

        void ClearResource(IResourceSaver saver);
        void LoadResource(IResourceLoader loader);
    }
}
