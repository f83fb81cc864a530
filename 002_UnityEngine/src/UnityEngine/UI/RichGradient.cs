/*
 * Applies per-colour gradients to text-style colours. Each ColorInfo names a text style, and any
 * quad whose first vertex has that style's colour is repainted: the entry's start colour goes on
 * its first two vertices and its end colour on the last two. Matching uses a key derived from the
 * colour, recomputed for every entry at the start of each ModifyVertices. Save and Load write the
 * entry count and then each entry in sequence.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class RichGradient : BaseVertexEffect
    {

        [System.Serializable]
        public class ColorInfo
        {
            public TextStyleId ColorId;
            public Color StartColor;
            public Color EndColor;
            [System.NonSerialized]
            public uint key;
            public ColorInfo()
            {
            }

            /// <summary>
            /// Id as UInt16, then start and end colours; Load reads the same order.
            /// </summary>
            public void Save(System.IO.BinaryWriter bw)
            {
                bw.Write((System.UInt16)ColorId);
                global::BinaryIOUtils.Write(bw, StartColor);
                global::BinaryIOUtils.Write(bw, EndColor);
            }

            public void Load(System.IO.BinaryReader br)
            {
                ColorId = (TextStyleId)br.ReadUInt16();
                StartColor = global::BinaryIOUtils.Read_Color(br);
                EndColor = global::BinaryIOUtils.Read_Color(br);
            }

        }
        public ColorInfo[] color_list;


        public RichGradient()
		{

        }


        /// <summary>
        /// Runs on every rebuild, so entries need no refresh after Load.
        /// </summary>
        void InitColorInfo()
        {
            foreach (ColorInfo ci in color_list)
            {
                Color32 cl = TextStyleUtils.GetColor(ci.ColorId);
                ci.key = ugui_ext.GetColorKey(cl);
            }
        }

        /// <summary>
        /// 找到颜色and 取得颜色
        /// </summary>
        ColorInfo FindColorInfo(Color32 color)
        {
            // Linear scan: with duplicate keys the earliest entry wins, and null leaves the quad's
            // colours as they are.
            uint key = ugui_ext.GetColorKey(color);
            for ( int i = 0; i < color_list.Length; i++ )
            {
                var ci = color_list[i];
                if (ci.key == key)
                    return ci;
            }
            
            return null; 
        }

        /// <summary>
        /// 调整顶点
        /// </summary>
        public override void ModifyVertices(VertexBuff verts)
        {
            if ( !IsActive() )
                return;

            // An empty list turns the effect off; each entry holds a whole gradient.
            if ( color_list == null || color_list.Length < 1 )
                return;

            InitColorInfo();
            var vlist = verts.Buff;
            for (int i = 0, count = verts.Count; i < count; i += 4 )
            {
                // Only the quad's first vertex is tested; the other three are overwritten to
                // match.
                ColorInfo ci = FindColorInfo(vlist[i].color);
                if ( ci != null )
                {
                    vlist[i].color = (Color32)ci.StartColor;
                    vlist[i+1].color = (Color32)ci.StartColor;
                    vlist[i+2].color = (Color32)ci.EndColor;
                    vlist[i+3].color = (Color32)ci.EndColor;
                }
            }

        }

        public override int order { get { return 1; } }
        
		public override void Save( global::IResourceSaverEx saver, System.IO.BinaryWriter bw)
		{
			base.Save( saver, bw);
            int count = color_list != null ? color_list.Length : 0;
            // The count is written as a single byte, which Load reads back before the entries.
            bw.Write((byte)count);
            for ( int i = 0; i < count; i++ )
            {
                color_list[i].Save(bw);
            }
		}
		
		public override void Load( global::IResourceLoaderEx loader, System.IO.BinaryReader br)
		{
			base.Load( loader, br);
            byte count = br.ReadByte();
            // Replaces the whole list with fresh entries.
            color_list = new ColorInfo[count];
            for ( int i = 0; i < count; i++ )
            {
                ColorInfo ci = color_list[i] = new ColorInfo();
                ci.Load(br);
            }
		}
        public override void Clear()
		{
			base.Clear ();
		}
    }
}
