/*
 * Untyped dictionary contract that offers only Add with object keys and values, and Clear.
 */
using UnityEngine;

public interface ISafeDictionary
{
    void Add(object key, object value);
    void Clear();
}
