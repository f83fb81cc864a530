// Stand-in for Unity UI's Graphic as the game's fork has it: dirty marks go to UIState's rebuild lists, Rebuild(PreRender) fills a VertexBuff.
using System;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] RaycastType m_RaycastType;

		[NonSerialized] CanvasRenderer m_CanvasRenderer;

		// One buffer for every rebuild: Rebuild runs on the main thread, one graphic at a time.
		static readonly VertexBuff s_Vbo = new VertexBuff();

		public virtual RaycastType raycastType { get { return m_RaycastType; } set { m_RaycastType = value; } }

		public Color color
		{
			get { return m_Color; }
			set { if (SetPropertyUtility.SetStruct(ref m_Color, value)) SetVerticesDirty(); }
		}

		// Null means the default UI material, as a cleared Gray leaves it.
		public virtual Material material
		{
			get { return m_Material != null ? m_Material : defaultMaterial; }
			set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); }
		}

		public virtual Material defaultMaterial { get { return GraphicAssets.defaultGraphicMaterial; } }

		public virtual Texture mainTexture { get { return GraphicAssets.whiteTexture; } }

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public CanvasRenderer canvasRenderer
		{
			get
			{
				if (m_CanvasRenderer == null) m_CanvasRenderer = GetComponent<CanvasRenderer>();
				return m_CanvasRenderer;
			}
		}

		protected override void OnInitState()
		{
			state.graphic = this;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetAllDirty();
		}

		protected override void OnDisable()
		{
			canvasRenderer.Clear();
			base.OnDisable();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			SetVerticesDirty();
		}

		public virtual void SetAllDirty()
		{
			SetLayoutDirty();
			SetGraphicDirty();
		}

		// Vertices and material are rebuilt together, so both marks queue the same graphic rebuild.
		public virtual void SetVerticesDirty() { SetGraphicDirty(); }
		public virtual void SetMaterialDirty() { SetGraphicDirty(); }

		// The canvas above changed (UIState.Reset): what was drawn is stale.
		public void ClearCanvas()
		{
			SetGraphicDirty();
		}

		// Preferred size along an axis (0 x, 1 y) for UIState's content-size layout; a plain graphic has none.
		public virtual float GetBestSize(int axis)
		{
			return 0f;
		}

		public virtual void Rebuild(CanvasUpdate update)
		{
			if (update != CanvasUpdate.PreRender) return;
			var vbo = s_Vbo;
			vbo.Clear();
			OnFillVBO(vbo);
			// The vertex modifiers of this GameObject, lowest order first (OrderBy keeps component order for ties).
			foreach (var m in GetComponents<IVertexModifier>().OrderBy(x => x.order)) m.ModifyVertices(vbo);
			canvasRenderer.SetVertices(vbo.Buff, vbo.Count);
			canvasRenderer.SetMaterial(MaterialForRendering(), mainTexture);
		}

		// The material after the IMaterialModifier components of this GameObject.
		Material MaterialForRendering()
		{
			var mat = material;
			foreach (var c in GetComponents<Component>())
			{
				var m = c as IMaterialModifier;
				if (m != null) mat = m.GetModifiedMaterial(mat);
			}
			return mat;
		}

		// One quad over the rect in the graphic's colour, corners in the order (0,0) (0,1) (1,1) (1,0).
		protected virtual void OnFillVBO(VertexBuff vbo)
		{
			AddQuad(vbo, rectTransform.rect, new Rect(0, 0, 1, 1), color);
		}

		protected static void AddQuad(VertexBuff vbo, Rect rc, Rect uv, Color32 color)
		{
			var v = UIVertex.simpleVert;
			v.color = color;
			for (int i = 0; i < 4; i++)
			{
				float fx = i < 2 ? 0f : 1f, fy = i == 1 || i == 2 ? 1f : 0f;
				v.position = new Vector3(rc.xMin + rc.width * fx, rc.yMin + rc.height * fy, 0f);
				v.uv0 = new Vector2(uv.xMin + uv.width * fx, uv.yMin + uv.height * fy);
				vbo.Add(ref v);
			}
		}

		// No tweening here: the target is applied at once, whatever the duration.
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale)
		{
			canvasRenderer.SetColor(targetColor);
		}

		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			canvasRenderer.SetAlpha(alpha);
		}
	}
}
