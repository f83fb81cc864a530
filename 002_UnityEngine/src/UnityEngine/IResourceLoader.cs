/*
 * Resolves string ids back into sprites, textures, fonts and text, each lookup given the
 * requesting component; ReloadResource works on a whole GameObject.
 */
using UnityEngine;


namespace UnityEngine
{
    /// <summary>
    /// 该接口用于为UI加载相关资源
    /// </summary>
    public interface IResourceLoader
    {
        Sprite SpriteFromId(Component comp, string id);
        Texture TextureFromId(Component comp, string id);
        Font FontFromId(Component comp, string id);
        string LangFromId(Component comp, string id);

        void ReloadResource(GameObject go);
    }
}
