/*
 * Components write themselves to a BinaryWriter and read back from a BinaryReader through the
 * saver and loader, then run PostLoad and Clear.
 */
using System.IO;

/// <summary>
/// ItemComp: 实现自定义保存与加载的组件
/// </summary>
public interface IFastComp
{
    void Save(IResourceSaverEx saver, BinaryWriter bw);
    void Load(IResourceLoaderEx loader, BinaryReader br);

    //对所有的GameObject动态创建，对所有的Component动态设置。
    void PostLoad();
    //逻辑层尽量要置空对所有资源的引用，在系统中查找是否有对象没有调用Clear
    void Clear();
}
