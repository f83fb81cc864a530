/*
 * Changes a VertexBuff in place and exposes an int order next to that work.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public interface IVertexModifier
    {
        int order{ get; }
        void ModifyVertices(VertexBuff verts);
    }
}
