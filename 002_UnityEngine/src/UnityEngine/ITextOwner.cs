/*
 * Exposes a readable and writable text string for any component that carries text.
 */
using UnityEngine;


namespace UnityEngine
{
    public interface ITextOwner
    {
        string text { get; set; }
    }
}
