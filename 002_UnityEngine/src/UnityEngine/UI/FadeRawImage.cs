/*
 * Draws a raw image as five quads so its edges fade out. An inner rectangle, given by m_FadeRect
 * in normalized coordinates, is drawn at full alpha. Four border quads blend from alpha zero at
 * the outer edge to full alpha at the inner edge. Positions and UVs come from the same normalized
 * points, so the texture is mapped as in a plain quad.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Extend/Fade Raw Image")]
    public class FadeRawImage : RawImage
    {
        [SerializeField]
        private Rect m_FadeRect = new Rect(0.1f, 0.1f, 0.8f, 0.8f);

        /// <summary>
        /// Normalized points: entries 0-3 are the outer corners and 4-7 the inner fade corners, in
        /// the same winding. The inner ones are refilled on each fill, and the array is static, so
        /// all instances share it.
        /// </summary>
        static Vector2[] _clip_arr = new Vector2[8] { 
            new Vector2(0, 0), 
            new Vector2(0, 1), 
            new Vector2(1, 1), 
            new Vector2(1, 0),
            Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero, 
        };
        protected override void OnFillVBO(VertexBuff vbo)
        {
            Texture tex = base.texture;
            if(tex == null)
            {
                return;
            }
            Rect rc = rectTransform.rect;
            Rect uv = uvRect;

            // Keeps the inner rect inside the unit square with max not below min; e.g. the default
            // (0.1, 0.1, 0.8, 0.8) spans 0.1 to 0.9 on both axes.
            float cx1 = Mathf.Clamp01(m_FadeRect.xMin);
            float cx2 = Mathf.Clamp(m_FadeRect.xMax, cx1, 1);
            float cy1 = Mathf.Clamp01(m_FadeRect.yMin); ;
            float cy2 = Mathf.Clamp(m_FadeRect.yMax, cy1, 1);
            _clip_arr[4].Set(cx1, cy1);
            _clip_arr[5].Set(cx1, cy2);
            _clip_arr[6].Set(cx2, cy2);
            _clip_arr[7].Set(cx2, cy1);
            //左外
            AddRect(vbo, rc, uv, 0, 1, 5, 4, 0, 1);
            //上外
            AddRect(vbo, rc, uv, 1, 2, 6, 5, 0, 1);
            //右外
            AddRect(vbo, rc, uv, 2, 3, 7, 6, 0, 1);
            //下外
            AddRect(vbo, rc, uv, 3, 0, 4, 7, 0, 1);
            //中
            AddRect(vbo, rc, uv, 4, 5, 6, 7, 1, 1);
        }

        private void AddRect(VertexBuff vbo, Rect rc, Rect uv, int i0, int i1, int i2, int i3, float a01, float a23)
        {
            Vector2 p0 = _clip_arr[i0];
            Vector2 p1 = _clip_arr[i1];
            Vector2 p2 = _clip_arr[i2];
            Vector2 p3 = _clip_arr[i3];
            Color c = color;
            UIVertex vert = UIVertex.simpleVert;
            vert.color = c;
            // The factors scale the graphic's alpha; e.g. color alpha 1 gives 0 on the outer
            // corners and 255 on the inner ones.
            byte a_0 = (byte)(a01 * c.a * 255.0f);
            byte a_1 = (byte)(a23 * c.a * 255.0f);
            vert.position = GetPos(rc, p0);
            vert.uv0 = GetPos(uv, p0);
            vert.color.a = a_0;
            vbo.Add(ref vert);
            vert.position = GetPos(rc, p1);
            vert.uv0 = GetPos(uv, p1);
            vert.color.a = a_0;
            vbo.Add(ref vert);
            vert.position = GetPos(rc, p2);
            vert.uv0 = GetPos(uv, p2);
            vert.color.a = a_1;
            vbo.Add(ref vert);
            vert.position = GetPos(rc, p3);
            vert.uv0 = GetPos(uv, p3);
            vert.color.a = a_1;
            vbo.Add(ref vert);
        }
        /// <summary>
        /// Maps a normalized point into a rect; e.g. rate (0.5, 0.1) in a 100×100 rect starting at
        /// (-50, -50) gives (0, -40).
        /// </summary>
        static Vector2 GetPos(Rect rc, Vector2 rate)
        {
            float x = rc.xMin + rc.width * rate.x;
            float y = rc.yMin + rc.height * rate.y;
            return new Vector2(x, y);
        }
    }
}
