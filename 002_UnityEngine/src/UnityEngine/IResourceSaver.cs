/*
 * Turns sprites, textures, fonts and language text into string ids, the reverse of
 * IResourceLoader's lookups. Only TextureToId takes a bAddDep flag.
 */
using UnityEngine;


namespace UnityEngine
{
    /// <summary>
    /// 该接口用于提取UI资源
    /// </summary>
    public interface IResourceSaver
    {
        bool IsDoClear { get; }
        string SpriteToId(Sprite obj);

        /// <param name="obj"></param>
        /// <param name="bAddDep">动态的资源不许调用本函数</param>
        string TextureToId(Texture obj, bool bAddDep);
        string FontToId(Font obj);

        string LangToId(GameObject go, string lang);
    }
}
