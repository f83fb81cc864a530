// Stand-ins for Unity UI's Text, RawImage and Image: the values the game sets, and what each hands to its CanvasRenderer.
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		[SerializeField] Font m_Font;
		[SerializeField] string m_Text = string.Empty;

		public Font font
		{
			get { return m_Font; }
			set { if (m_Font == value) return; m_Font = value; SetAllDirty(); }
		}

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				if (value == null) value = string.Empty;
				if (m_Text == value) return;
				m_Text = value;
				SetAllDirty();
			}
		}

		// No glyphs can be generated here, so a text gives no vertices; its string is the text property.
		protected override void OnFillVBO(VertexBuff vbo)
		{
		}
	}

	public class RawImage : Graphic
	{
		[SerializeField] Texture m_Texture;
		[SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture
		{
			get { return m_Texture; }
			set { if (m_Texture == value) return; m_Texture = value; SetAllDirty(); }
		}

		public Rect uvRect
		{
			get { return m_UVRect; }
			set { if (SetPropertyUtility.SetStruct(ref m_UVRect, value)) SetVerticesDirty(); }
		}

		public override Texture mainTexture { get { return m_Texture != null ? m_Texture : base.mainTexture; } }

		protected override void OnFillVBO(VertexBuff vbo)
		{
			AddQuad(vbo, rectTransform.rect, m_UVRect, color);
		}
	}

	public class Image : Graphic
	{
		[SerializeField] Sprite m_Sprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); }
		}

		// The game's flag: the sprite was set by code and must not be replaced when resources are filled in.
		public bool IsSpriteOverride { get; set; }
	}
}
