/*
 * Draws a glow around a graphic by running the inherited shadow pass four times. Each pass uses an
 * offset built from effectDistance with a different sign combination, covering all four diagonals.
 * m_EffectIteration is persisted after the base shadow data.
 */
namespace UnityEngine.UI
{
    /// <summary>
    /// 字体发光
    /// </summary>
    [AddComponentMenu("UI/Effects/Glow",16)]
    public class Glow : Shadow
    {
        [SerializeField][HideInInspector]
        int m_EffectIteration = 3;

        public override int order
        {
            get { return 3; }
        }
        /// <summary>
        /// 调整顶点
        /// </summary>
        public override void ModifyVertices(VertexBuff verts)
        {
            if (!IsActive())
            {
                return;
            }

            // The ranges chain: the first pass covers 0..count, and each later pass starts at the
            // count recorded before the previous pass, so it covers the vertices beyond that
            // point.
            int start = 0, end = 0;
            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x, effectDistance.y);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x, -effectDistance.y);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x, effectDistance.y);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x, -effectDistance.y);

        }

		public override void Save( global::IResourceSaverEx saver, System.IO.BinaryWriter bw)
		{
			base.Save( saver, bw);
			// Written as a single byte, and Load reads it back as one.
			bw.Write( (byte)m_EffectIteration);
		}
		
		public override void Load( global::IResourceLoaderEx loader, System.IO.BinaryReader br)
		{
			base.Load( loader, br);
			m_EffectIteration= br.ReadByte();
		}

		public override void Clear()
		{
			base.Clear ();
		}
    }
}
