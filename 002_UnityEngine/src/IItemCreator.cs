/*
 * Builds a GameObject from a string prototype key and takes it back through FreeItem.
 */
using UnityEngine;


public interface IItemCreator
{
    string name { get; }
    GameObject CreateItem(string proto_key);
    void FreeItem(GameObject go);
}
