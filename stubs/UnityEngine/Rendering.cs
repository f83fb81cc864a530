// Stand-in for Unity's rendering side as the game's image effects and test scripts use it: RenderTexture, Graphics.Blit, GL, Projector, Mesh, FogMode, the camera's matrices and render messages (OnPostRender, OnRenderImage), Material/Shader/Texture2D members. Nothing is drawn: objects keep the values set on them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public enum RenderTextureFormat { ARGB32 = 0 }
	public enum FogMode { Linear = 1 }
	public class Mesh : Object { }

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}
		public int depth { get; private set; }
		public RenderTextureFormat format { get; private set; }
		public bool isPowerOfTwo { get; set; }
		public static RenderTexture active { get; set; }
		// Nothing was drawn into it, so there is nothing to drop.
		public void DiscardContents() { }
		// What the last Graphics.Blit into it drew from, and with which material (kept so a test can read them).
		public Texture blitSource { get; internal set; }
		public Material blitMaterial { get; internal set; }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { Blit(source, dest, null); }
		// dest null is the screen, which keeps nothing.
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
			if (dest == null) return;
			dest.blitSource = source;
			dest.blitMaterial = mat;
		}
	}

	public static class GL
	{
		// The stand-in's graphics API is OpenGL-like: its clip space is the camera's, so the matrix is the GPU's as it is.
		public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) { return proj; }
	}

	public class Projector : Behaviour
	{
		public float nearClipPlane { get; set; } = 0.1f;
		public float farClipPlane { get; set; } = 100f;
		public float fieldOfView { get; set; } = 60f;
		public Material material { get; set; }
	}

	public partial class Camera
	{
		public float fieldOfView { get; set; } = 60f;
		public RenderTexture targetTexture { get; set; }
		float Aspect { get { return targetTexture != null ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height; } }

		// OpenGL convention: view space looks down -z, clip z in [-1, 1].
		public Matrix4x4 projectionMatrix
		{
			get
			{
				var m = new Matrix4x4();
				float n = nearClipPlane, f = farClipPlane;
				if (orthographic)
				{
					m.m00 = 1 / (orthographicSize * Aspect); m.m11 = 1 / orthographicSize;
					m.m22 = -2 / (f - n); m.m23 = -(f + n) / (f - n);
					return m;
				}
				float c = 1 / (float)Math.Tan(fieldOfView * Math.PI / 360);
				m.m00 = c / Aspect; m.m11 = c;
				m.m22 = -(f + n) / (f - n); m.m23 = -2 * f * n / (f - n);
				m.m32 = -1; m.m33 = 0;
				return m;
			}
		}

		// The inverse of the camera's placement (position, rotation), with z flipped so the camera looks down -z.
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				var m = new Matrix4x4();
				var inv = Quaternion.Inverse(transform.rotation);
				Vector3 x = inv * new Vector3(1, 0, 0), y = inv * new Vector3(0, 1, 0), z = inv * new Vector3(0, 0, 1), t = -(inv * transform.position);
				m.m00 = x.x; m.m01 = y.x; m.m02 = z.x; m.m03 = t.x;
				m.m10 = x.y; m.m11 = y.y; m.m12 = z.y; m.m13 = t.y;
				m.m20 = -x.z; m.m21 = -y.z; m.m22 = -z.z; m.m23 = -t.z;
				return m;
			}
		}

		// One render: OnPostRender on the camera's scripts, then their image effects, chained from the camera's image
		// to targetTexture (null: the screen).
		public void Render()
		{
			var scripts = gameObject.comps.OfType<MonoBehaviour>().Where(mb => mb.isActiveAndEnabled).ToList();
			foreach (var mb in scripts) Messages.Send(mb, "OnPostRender", Type.EmptyTypes);
			var rt = new[] { typeof(RenderTexture), typeof(RenderTexture) };
			var effects = scripts.Where(mb => Messages.Find(mb.GetType(), "OnRenderImage", rt) != null).ToList();
			int w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
			var src = new RenderTexture(w, h, 24, RenderTextureFormat.ARGB32) { name = name + " image" };
			for (int i = 0; i < effects.Count; i++)
			{
				var dst = i == effects.Count - 1 ? targetTexture : new RenderTexture(w, h, 0, RenderTextureFormat.ARGB32);
				Messages.Send(effects[i], "OnRenderImage", rt, src, dst);
				src = dst;
			}
		}

		// Each frame after LateUpdate: every enabled camera of the active scene renders, by depth.
		internal static void RenderAll()
		{
			foreach (var cam in Scene.AllObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.comps.OfType<Camera>())
				.Where(c => c.enabled).OrderBy(c => c.depth).ToList())
				if (!cam.destroyed && cam.isActiveAndEnabled) cam.Render();
		}
	}

	// Script messages (the lifecycle ones take no parameters), found by name and parameter types from the runtime
	// type upward (any access); the first found wins. A message name always comes with the same parameter types.
	internal static class Messages
	{
		static Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string msg, Type[] types)
		{
			MethodInfo m;
			if (s_Methods.TryGetValue((type, msg), out m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethod(msg, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
			return s_Methods[(type, msg)] = m;
		}
		internal static void Send(MonoBehaviour mb, string msg, Type[] types, params object[] args)
		{
			var m = Find(mb.GetType(), msg, types);
			if (m == null) return;
			try { m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Scene.Report(e.InnerException); }
		}
	}

	public partial class Material
	{
		Dictionary<string, Matrix4x4> m_Matrices = new Dictionary<string, Matrix4x4>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		public void SetMatrix(string name, Matrix4x4 value) { m_Matrices[name] = value; }
		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
		public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0; }
		public Matrix4x4 GetMatrix(string name) { Matrix4x4 v; return m_Matrices.TryGetValue(name, out v) ? v : new Matrix4x4(); }
		public Texture GetTexture(string name) { Texture v; return m_Textures.TryGetValue(name, out v) ? v : null; }
	}

	// Every shader found runs here, as image effects do.
	public partial class Shader { public bool isSupported { get { return true; } } }
	public static partial class SystemInfo { public static bool supportsImageEffects { get { return true; } } }

	public partial class Texture2D
	{
		// Nothing is drawn here, so what it reads from RenderTexture.active (or the screen) is blank.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height && destY + y < height; y++)
				for (int x = 0; x < (int)source.width && destX + x < width; x++) m_Pixels[(destY + y) * width + destX + x] = Color.clear;
		}

		// A real PNG (8-bit RGBA) of the pixels; row 0 of the texture is the bottom of the image.
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++) { Color32 c = m_Pixels[y * width + x]; raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4); }
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			Chunk(png, "IHDR", BigEndian((uint)width).Concat(BigEndian((uint)height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static byte[] BigEndian(uint v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (var b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
			s.Write(BigEndian((uint)data.Length), 0, 4);
			s.Write(body, 0, body.Length);
			s.Write(BigEndian(~crc), 0, 4);
		}
	}
}
