// Stand-ins for Unity UI's BaseVertexEffect and Shadow as the game's fork has them: vertex modifiers on a Graphic's GameObject, run by order on its VertexBuff.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Graphic))]
	public abstract class BaseVertexEffect : UIBehaviour, IVertexModifier
	{
		[NonSerialized] Graphic m_Graphic;

		protected Graphic graphic
		{
			get
			{
				if (m_Graphic == null) m_Graphic = GetComponent<Graphic>();
				return m_Graphic;
			}
		}

		public virtual int order { get { return 0; } }

		public abstract void ModifyVertices(VertexBuff verts);

		// Turning an effect on or off changes what the graphic draws.
		protected override void OnEnable()
		{
			base.OnEnable();
			SetGraphicVerticesDirty();
		}

		protected override void OnDisable()
		{
			SetGraphicVerticesDirty();
			base.OnDisable();
		}

		protected void SetGraphicVerticesDirty()
		{
			if (graphic != null) graphic.SetVerticesDirty();
		}
	}

	// The base of Glow: the effect's colour and offset, and the shadow copy of a run of vertices.
	public abstract class Shadow : BaseVertexEffect
	{
		[SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		[SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);

		public Color effectColor { get { return m_EffectColor; } }

		public Vector2 effectDistance { get { return m_EffectDistance; } }

		// Vertices [start, end) are copied to the end of the buffer unchanged, and in place they become the
		// shadow: moved by (x, y) in the given colour. So the copies drawn later lie on top of the shadow.
		protected void ApplyShadow(VertexBuff verts, Color32 color, int start, int end, float x, float y)
		{
			for (int i = start; i < end; i++)
			{
				var v = verts.Buff[i];
				verts.Add(ref v);
				v.position = new Vector3(v.position.x + x, v.position.y + y, v.position.z);
				v.color = color;
				verts.Buff[i] = v;
			}
		}
	}
}
