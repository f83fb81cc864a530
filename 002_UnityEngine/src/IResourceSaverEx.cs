/*
 * Writer counterpart of IResourceLoaderEx. WritePrefab takes a GameObject where the reader returns
 * a string, and WriteLang also takes the owning component.
 */
using UnityEngine;


public interface IResourceSaverEx
{
    void WriteComponent(Component comp);

    void WriteSprite(Sprite obj);
    void WriteTexture(Texture tex);

    void WriteClip(AnimationClip clip);

	void WritePrefab(GameObject go);

    void WriteFont(Font font);
    void WriteLang(string text, Component comp);
}
