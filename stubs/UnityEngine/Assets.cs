// Stand-in for Unity's assets and render-side components (Texture, Texture2D, Material, Shader, Sprite, Font, AnimationClip, TextAsset, Camera, Canvas, CanvasGroup, CanvasRenderer, UIVertex): nothing is drawn, they keep the values set on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { RGBA32 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public partial class Texture2D : Texture
	{
		static Texture2D s_White;
		Color[] m_Pixels;
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			m_Pixels = new Color[width * height];
		}

		public static Texture2D whiteTexture
		{
			get
			{
				if (s_White == null)
				{
					s_White = new Texture2D(4, 4) { name = "UnityWhite" };
					for (int i = 0; i < 16; i++) s_White.m_Pixels[i] = Color.white;
				}
				return s_White;
			}
		}

		public void SetPixel(int x, int y, Color color) { m_Pixels[y * width + x] = color; }
		// Nothing to upload to.
		public void Apply() { }
	}

	public partial class Shader : Object
	{
		// No shader library here: any name gives a shader of that name.
		public static Shader Find(string name) { return new Shader { name = name }; }
		// Nothing renders here, so a global shader value goes nowhere.
		public static void SetGlobalFloat(string propertyName, float value) { }
	}

	public partial class Material : Object
	{
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		public Shader shader { get; private set; }
		public Material(Shader shader) { this.shader = shader; }
		// No shader variants here.
		public void EnableKeyword(string keyword) { }
		public void SetFloat(string name, float value) { m_Floats[name] = value; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect textureRect { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, textureRect = rect }; }
	}
	public class Font : Object
	{
		public Font(string name) { this.name = name; }
	}
	public class AnimationClip : Object { }

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class AsyncOperation { }

	public enum CameraClearFlags { Depth = 1 }

	public partial class Camera : Behaviour
	{
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; }
		public float depth { get; set; }
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;

		// Orthographic mapping: the screen height spans 2 * orthographicSize around the camera position.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unit = 2 * orthographicSize / Screen.height;
			var p = transform.position;
			return new Vector3(p.x + (position.x - Screen.width / 2f) * unit, p.y + (position.y - Screen.height / 2f) * unit, p.z + position.z);
		}

		// The camera looks along +z: the ray starts on the near plane under the screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), new Vector3(0, 0, 1));
		}
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public float planeDistance { get; set; } = 100f;
		public bool pixelPerfect { get; set; }

		// No Canvas above this one.
		public bool isRootCanvas
		{
			get
			{
				for (var t = transform.parent; t != null; t = t.parent)
					if (t.GetComponent<Canvas>() != null) return false;
				return true;
			}
		}
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
		public Vector2 uv0;
		public static UIVertex simpleVert { get { return new UIVertex { color = new Color32(255, 255, 255, 255) }; } }
	}

	// Keeps what the last rebuild handed over so tests can read it.
	public class CanvasRenderer : Component
	{
		[NonSerialized] UIVertex[] m_Vertices = new UIVertex[0];
		Color m_Color = Color.white;
		public Material material { get; private set; }
		public Texture texture { get; private set; }

		public UIVertex[] vertices { get { return m_Vertices; } }
		public void SetVertices(UIVertex[] vertices, int size) { m_Vertices = new UIVertex[size]; Array.Copy(vertices, m_Vertices, size); }
		public void SetVertices(List<UIVertex> vertices) { m_Vertices = vertices.ToArray(); }
		// Set by a RectMask2D: whether the graphic lies wholly outside its clip rect, and that rect.
		public bool cull { get; set; }
		public Rect clipRect { get; private set; }
		public void EnableRectClipping(Rect rect) { clipRect = rect; }
		public void SetMaterial(Material material, Texture texture) { this.material = material; this.texture = texture; }
		public void Clear() { m_Vertices = new UIVertex[0]; }
		public void SetColor(Color color) { m_Color = color; }
		public Color GetColor() { return m_Color; }
		public void SetAlpha(float alpha) { m_Color.a = alpha; }
		public float GetAlpha() { return m_Color.a; }
	}
}
