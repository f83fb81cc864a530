using System;

namespace UnityEngine.UI
{
    /// <summary>
    /// The vertices a Graphic fills in OnFillVBO, four per quad. Buff is the backing array, edited in
    /// place; only its first Count entries are live. It grows as vertices are added and is reused
    /// after Clear.
    /// </summary>
    public class VertexBuff
    {
        private UIVertex[] _buff = new UIVertex[64];
        private int _count;

        public UIVertex[] Buff { get { return _buff; } }

        public int Count { get { return _count; } }

        public void Add(ref UIVertex v)
        {
            if (_count == _buff.Length)
            {
                Array.Resize(ref _buff, _buff.Length * 2);
            }
            _buff[_count++] = v;
        }

        public void Clear()
        {
            _count = 0;
        }

        /// <summary>
        /// Empties quad plane_index (vertices 4*plane_index to 4*plane_index+3) in place: its vertices
        /// become default ones, with no area and no alpha, and the other quads keep their indices.
        /// </summary>
        public void ClearPlane(int plane_index)
        {
            Array.Clear(_buff, plane_index * 4, 4);
        }
    }
}
