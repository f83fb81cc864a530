// Stand-ins for Unity UI's Text, RawImage and Image: the values the game sets, and what each hands to its CanvasRenderer.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField] Font m_Font;
		[SerializeField] string m_Text = string.Empty;
		[SerializeField] int m_FontSize = 14;
		[System.NonSerialized] TextAlignModifier m_Modifier;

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

		// The string the glyphs are generated from: no markup is parsed here, so it is the text itself.
		public string DisplayText { get { return m_Text; } }

		// The game's hook: this modifier moves the glyph quads before they go into the vertex buffer.
		public void SetModifier(TextAlignModifier modifier)
		{
			m_Modifier = modifier;
			SetVerticesDirty();
		}

		// No font can be rasterised here: every character gets a quad of a fixed advance (half the font size)
		// and the font size as line height, from the rect's top-left corner, corners in the order top-left,
		// top-right, bottom-right, bottom-left. White space and line breaks get zero-width quads at the pen (a space or tab still advances it),
		// and one more zero-width quad marks the end of the text; the modifier sees that one, the buffer doesn't.
		protected override void OnFillVBO(VertexBuff vbo)
		{
			var str = DisplayText;
			var verts = new UIVertex[(str.Length + 1) * 4];
			var rc = rectTransform.rect;
			float adv = m_FontSize / 2f, x = rc.xMin, top = rc.yMax;
			var v = UIVertex.simpleVert;
			v.color = color;
			for (int i = 0; i <= str.Length; i++)
			{
				float w = i < str.Length && !char.IsWhiteSpace(str[i]) ? adv : 0f;
				for (int k = 0; k < 4; k++)
				{
					v.position = new Vector3(k == 1 || k == 2 ? x + w : x, k < 2 ? top : top - m_FontSize, 0f);
					verts[i * 4 + k] = v;
				}
				if (i < str.Length && str[i] == '\n') { x = rc.xMin; top -= m_FontSize; }
				else x += adv;
			}
			if (m_Modifier != null) m_Modifier.ModifyVertices(verts);
			for (int i = 0; i < verts.Length - 4; i++) vbo.Add(ref verts[i]);
		}
	}

	public class RawImage : MaskableGraphic, IResourceOwner
	{
		[SerializeField] Texture m_Texture;
		[SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);
		[SerializeField] [HideInInspector] string m_TextureId;
		[System.NonSerialized] IDynTexture m_DynTexture;

		public virtual Texture texture
		{
			get { return m_Texture; }
			set { if (m_Texture == value) return; m_Texture = value; SetAllDirty(); }
		}

		// A texture that may still be loading: the image shows its Texture once it is done.
		public IDynTexture DynTexture
		{
			get { return m_DynTexture; }
			set
			{
				if (m_DynTexture == value) return;
				if (m_DynTexture != null) m_DynTexture.RemoveListener(OnDynTextureDone);
				m_DynTexture = value;
				if (value == null) return;
				if (value.IsDone) OnDynTextureDone();
				else value.AddListener(OnDynTextureDone);
			}
		}

		void OnDynTextureDone()
		{
			if (m_DynTexture != null) texture = m_DynTexture.Texture;
		}

		public virtual void ClearResource(IResourceSaver saver)
		{
			m_TextureId = saver.TextureToId(m_Texture, true);
			if (saver.IsDoClear) m_Texture = null;
		}

		public virtual void LoadResource(IResourceLoader loader)
		{
			texture = loader.TextureFromId(this, m_TextureId);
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

	public class Image : MaskableGraphic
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
