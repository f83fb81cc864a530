/*
 * Reader side of the saver below; it reads components, sprites, textures, clips, fonts and text,
 * and ReadPrefab returns a string.
 */
using UnityEngine;


public interface IResourceLoaderEx
{
    IItemCreator ItemCreator { get; }

    Component ReadComponent();

    Sprite ReadSprite();
    Texture ReadTexture();

    AnimationClip ReadClip();

	string ReadPrefab();

    Font ReadFont();
    string ReadLang();
}
