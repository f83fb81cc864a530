/*
 * Accepts vertices as a VertexBuff or a UIVertex list, plus a material with its texture. Clone
 * yields a renderer for another Graphic.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace UnityEngine
{
    public interface IUIRenderer
    {
        void SetVertices(VertexBuff vbo);
        void SetVertices(List<UIVertex> list);
        void SetMaterial(Material mat, Texture tex);
        void SetDirty();
        void Clear();
        IUIRenderer Clone(Graphic g);
    }
}
