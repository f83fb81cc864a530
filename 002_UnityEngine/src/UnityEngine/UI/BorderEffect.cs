/*
 * Draws a rectangular frame of thickness m_Width around this graphic's rect as four textured
 * quads, one per side. OnFillVBO places eight points, an outer and an inner ring, in coordinates
 * normalised to the rect. AddRect joins four of those points into a quad, and GetPos maps
 * normalised values to rect or UV coordinates. The texture's horizontal axis runs once around the
 * frame, and its vertical axis spans the band's thickness.
 */
using System.IO;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Extend/BorderEffect")]
    public class BorderEffect : MaskableGraphic, IResourceOwner
    {
        [SerializeField]
        private Texture m_Texture;

        [SerializeField]
        [HideInInspector]
        private string m_TextureId;

        [SerializeField]
        private float m_Width = 10;

        protected override void OnFillVBO(VertexBuff vbo)
        {
            var tex = m_Texture;
            if (tex == null)
                return;

            Rect rc = rectTransform.rect;
            Rect rcUv = new Rect(0, 0, 1, 1);

            float vWidth = rc.width;
            float vHeight = rc.height;
            // Half the thickness in normalised units, so the band straddles the rect edge, half
            // outside and half inside. For a 200 by 100 rect and width 10, extendX is 0.025 and
            // extendY is 0.05. That puts the outer x from -5 to 205 and the inner x from 5 to 195.
            float extendX = m_Width / vWidth / 2;
            float extendY = m_Width / vHeight / 2; 

            // 左上角顶点顺时针方向为1开始
            var clipArr = new Vector2[] { new Vector2(0 - extendX, 0 - extendY), new Vector2(0 - extendX, 1 + extendY), new Vector2(1 + extendX, 1 + extendY), new Vector2(1 + extendX, 0 - extendY),
                new Vector2(0 + extendX, 0 + extendY),new Vector2(0 + extendX, 1 - extendY),new Vector2(1 - extendX, 1 - extendY), new Vector2(1 - extendX, 0 + extendY) };

            //uv比例使用左上角顶点顺时针方向为0开始，每一个矩形的开始与结束uv比例不同，边框的uv不能一样，否则不能形成边了
            float totalWidth = (vWidth + vHeight)*2;
            // Each side gets a share of U equal to its length over the perimeter, so the four
            // shares sum to 1. For 200 by 100 the perimeter is 600. The left side takes U 0 to
            // 1/6, the top 1/6 to 1/2, the right 1/2 to 2/3 and the bottom 2/3 to 1.
            float uvCoord0 = vWidth / totalWidth;
            float uvCoord1 = vHeight / totalWidth;

            //这里8个顶点构成四环边框
            float uvStartX = 0f;
            // C# evaluates arguments left to right. Each call therefore gets the running U as its
            // start and the incremented value as its end.
            AddRect(clipArr, vbo, rc, rcUv, 0, 1, 5, 4, uvStartX, uvStartX += uvCoord1);
            AddRect(clipArr, vbo, rc, rcUv, 1, 2, 6, 5, uvStartX, uvStartX += uvCoord0);
            AddRect(clipArr, vbo, rc, rcUv, 2, 3, 7, 6, uvStartX, uvStartX += uvCoord1);
            AddRect(clipArr, vbo, rc, rcUv, 3, 0, 4, 7, uvStartX, uvStartX += uvCoord0);
        }

        /// <summary>
        /// The first two indices are outer points and get V 1, and the last two are inner points
        /// and get V 0. U goes from uv_rate_0 to uv_rate_1 along the side.
        /// </summary>
        private void AddRect(Vector2[] clip_arr, VertexBuff vbo, Rect rc, Rect uv, int i0, int i1, int i2, int i3,
            float uv_rate_0, float uv_rate_1)
        {
            var pos0 = clip_arr[i0];    //可以逆序
            var pos1 = clip_arr[i1];
            var pos2 = clip_arr[i2];
            var pos3 = clip_arr[i3];
            UIVertex vert = UIVertex.simpleVert;
            vert.color = color;
            vert.position = GetPos(rc, pos0.x, pos0.y);
            vert.uv0 = GetPos(uv, uv_rate_0, 1);
            vbo.Add(ref vert);
            vert.position = GetPos(rc, pos1.x, pos1.y);
            vert.uv0 = GetPos(uv, uv_rate_1, 1);
            vbo.Add(ref vert);
            vert.position = GetPos(rc, pos2.x, pos2.y);
            vert.uv0 = GetPos(uv, uv_rate_1, 0);
            vbo.Add(ref vert);
            vert.position = GetPos(rc, pos3.x, pos3.y);
            vert.uv0 = GetPos(uv, uv_rate_0, 0);
            vbo.Add(ref vert);
        }

        private static Vector2 GetPos(Rect rc, float rate_x, float rate_y)
        {
            float x = rc.xMin + rc.width * rate_x;
            float y = rc.yMin + rc.height * rate_y;
            return new Vector2(x, y);
        }

        public override Texture mainTexture
        {
            get
            {
                return m_Texture;
            }
        }

        public override Material defaultMaterial
        {
            get
            {
                return GraphicAssets.uvAnim;
            }
        }

        /// <summary>
        /// Returns the full thickness of the band, the same for both axes.
        /// </summary>
        public override float GetBestSize(int axis)
        {
           return m_Width * 2;
        }

        #region 资源管理

        public void ClearResource(IResourceSaver saver)
        {
            m_TextureId = saver.TextureToId(m_Texture, true);
            if (saver.IsDoClear)
            {
                m_Texture = null;
            }
        }

        public void LoadResource(IResourceLoader loader)
        {
            m_Texture = loader.TextureFromId(this, m_TextureId);
        }

        /// <summary>
        /// Writes the base data, then the texture, then the width; Load reads them back in that
        /// same order.
        /// </summary>
        public override void Save(IResourceSaverEx saver, BinaryWriter bw)
        {
            base.Save(saver, bw);

            saver.WriteTexture(m_Texture);
            bw.Write(m_Width);
        }

        public override void Load(IResourceLoaderEx loader, BinaryReader br)
        {
            base.Load(loader, br);

            m_Texture = loader.ReadTexture();
            m_Width = br.ReadSingle();
        }

        public override void Clear()
        {
            base.Clear();
            m_Texture = null;
        }
        #endregion
    }
}
