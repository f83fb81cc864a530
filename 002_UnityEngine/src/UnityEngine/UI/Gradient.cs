/*
 * Recolours every quad of a graphic as a two-stop gradient: in each group of four vertices, the
 * first two take the start colour and the last two the end colour. The colour setters rebuild the
 * vertices only when SetPropertyUtility reports a change. Both colours are saved and loaded in
 * start-then-end order.
 */
namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/Gradient",14)]
    public class Gradient : BaseVertexEffect
    {
        [SerializeField]
        Color m_StartColor = Color.white;
        [SerializeField]
        Color m_EndColor = Color.gray;

        public Color StartColor
        {
            get
            {
                return m_StartColor;
            }
            set
            {
                if (SetPropertyUtility.SetColor(ref m_StartColor, value))
                    SetGraphicVerticesDirty();
            }
        }
        public Color EndColor
        {
            get
            {
                return m_EndColor;
            }
            set
            {
                if (SetPropertyUtility.SetColor(ref m_EndColor, value))
                    SetGraphicVerticesDirty();
            }
        }

        public override void ModifyVertices(VertexBuff verts)
        {
            if ( !IsActive() )
                return;

            Color[] color_list = new Color[4] { m_StartColor, m_StartColor, m_EndColor, m_EndColor };
            var vlist = verts.Buff;
            int count = verts.Count;
            for (int i = 0; i < count; i++)
            {
                // The index modulo 4 picks the stop; for example, vertex 6 gives 2, the end
                // colour. Any existing vertex colour, alpha included, is overwritten.
                vlist[i].color = color_list[i % 4];
            }

        }

        public override int order { get { return 1; } }

		public override void Save( global::IResourceSaverEx saver, System.IO.BinaryWriter bw)
		{
			base.Save( saver, bw);
			global::BinaryIOUtils.Write(bw, m_StartColor);
			global::BinaryIOUtils.Write(bw, m_EndColor);
		}
		
		public override void Load( global::IResourceLoaderEx loader, System.IO.BinaryReader br)
		{
			base.Load( loader, br);
            m_StartColor = global::BinaryIOUtils.Read_Color(br);
            m_EndColor = global::BinaryIOUtils.Read_Color(br);
		}
        public override void Clear()
		{
			base.Clear ();
		}

    }
}
