/*
 * Clips a graphic's quads horizontally to a band between two fractions of the graphic's total
 * width. Quads that straddle an edge are shrunk, and their horizontal texture coordinate is
 * re-interpolated, so the image is cut rather than squeezed. The width runs from the x of vertex 0
 * to the x of vertex count-2. Each quad is read as four vertices, the first two on its left edge
 * and the last two on its right. SetValues and Value mark the vertices dirty, ModifyVertices
 * applies the band on rebuild, and Save and Load persist both fractions after the base data.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;


namespace UnityEngine.UI
{
    /// <summary>
    /// uv剪裁
    /// </summary>
    [AddComponentMenu("UI/Extend/ClipSlider")]
    public class ClipSlider : BaseVertexEffect
    {
        [SerializeField, Range(0.0f, 1.0f)]
        private float _left = 0.2f;
        [SerializeField, Range(0.0f, 1.0f)]
        private float _right = 0.7f;

        /// <summary>
        /// Only values that differ exactly trigger a vertex rebuild.
        /// </summary>
        public void SetValues(float left, float right)
        {
            if (_left != left || _right != right)
            {
                _left    = left;
                _right = right;
                SetGraphicVerticesDirty();
            }
        }
        public float Value
        {
            get { return _right; }
            // Setting Value also resets the left fraction to 0, giving a left-anchored fill.
            set { SetValues(0, value); }
        }

        public override int order { get { return 0; } }

        public override void ModifyVertices(VertexBuff verts)
        {
            if (!enabled)
            {
                return;
            }
            
            int count = verts.Count;
            if (count == 0)
            {
                return;
            }

            float leftPos = _left;
            float rightPos = _right;
            // A reversed band collapses to zero width at the left fraction.
            if (rightPos < leftPos)
            {
                rightPos = leftPos;
            }

            // A band wholly outside 0..1 hides every quad, and a band covering 0..1 leaves the
            // mesh untouched.
            if (leftPos >= 1.0f || rightPos <= 0.0f)
            {
                verts.Clear();
                return;
            }

            if (leftPos <= 0.0f && rightPos >= 1.0f)
            {
                return;
            }

            var vertsSource = verts.Buff;
            Vector3 firstPos = vertsSource[0].position;
            Vector3 lastPos = vertsSource[count - 2].position;
            // Example: first x 0, last x 100 and fractions 0.2 and 0.7 give fLeft 20 and fRight
            // 70.
            float fLeft = Mathf.Lerp(firstPos.x, lastPos.x, leftPos);
            float fRight = Mathf.Lerp(firstPos.x, lastPos.x, rightPos);

            // Steps one quad at a time and reads i+2 and i+3, so the buffer must hold whole quads.
            for (int i = 0; i < count; )
            {
                float fSrcLeft = vertsSource[i].position.x;
                float fSrcRight = vertsSource[i + 2].position.x;

                /// 不需要处理
                if (fSrcRight <= fRight && fSrcLeft >= fLeft)
                {
                    i += 4;
                    continue;
                }
                /// 清空
                else if (fSrcRight <= fLeft || fSrcLeft >= fRight)
                {
                    // ClearPlane takes the quad index, hence i / 4.
                    verts.ClearPlane(i / 4);
                    i += 4;
                    continue;
                }

                /// 需要处理部分
                /// 根据剪裁将uv值做相应的处理
                float fa = fSrcRight - fSrcLeft;
                float u0 = vertsSource[i]    .uv0.x;
                float u1 = vertsSource[i + 1].uv0.x;
                float u2 = vertsSource[i + 2].uv0.x;
                float u3 = vertsSource[i + 3].uv0.x;
                if (fLeft > fSrcLeft)
                {
                    float fb = (fLeft - fSrcLeft) / fa;
                    vertsSource[i].position.x = fLeft;
                    vertsSource[i].uv0.x = Mathf.Lerp(u0, u2, fb);
                    vertsSource[i + 1].position.x = fLeft;
                    vertsSource[i + 1].uv0.x = Mathf.Lerp(u1, u3, fb);
                }
                if (fRight < fSrcRight)
                {
                    // Example: a quad from 60 to 80 with fRight 70 gives fc 0.5, so its right edge
                    // moves to 70 and its u values land halfway between the left and right ones.
                    float fc = (fRight - fSrcLeft) / fa;
                    vertsSource[i + 2].position.x = fRight;
                    vertsSource[i + 2].uv0.x = Mathf.Lerp(u0, u2, fc);
                    vertsSource[i + 3].position.x = fRight;
                    vertsSource[i + 3].uv0.x = Mathf.Lerp(u1, u3, fc);
                }
                i += 4;
            }
        }

		public override void Save( global::IResourceSaverEx saver, BinaryWriter bw)
		{
			base.Save( saver, bw);
			bw.Write(_left);
			bw.Write(_right);
		}
		
		public override void Load( global::IResourceLoaderEx loader, BinaryReader br)
		{
			base.Load( loader, br);
			_left  = br.ReadSingle();
			_right  = br.ReadSingle();
		}

		public override void Clear()
		{
			base.Clear ();
		}

    }


}
