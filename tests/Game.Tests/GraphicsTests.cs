/*
 * Checks the custom graphics code by building UI objects without a canvas, running the canvas
 * update, and reading what each CanvasRenderer receives: vertices, UVs, colours, materials and
 * clip state. Make, Draw and the string formatters turn a rebuilt mesh into short strings to
 * compare, and Set writes private serialized fields the way a scene would. The tests cover vertex
 * effects, text styles and art text, image animations, materials, RectMask2D clipping and the HP
 * bar. They also cover resource stripping and settings save/load, the last through Resources,
 * which ControlsTests uses as well.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class GraphicsTests
{
	public GraphicsTests()
	{
		EngineHost.Reset(Path.GetTempPath(), "002_UnityEngine/Resources", false);
	}

	// A UI object of the given size, centred on its parent (or the screen), with component T.
	internal static T Make<T>(float w, float h, Transform parent = null) where T : Component
	{
		// The object is named after T and gets a RectTransform before T is added, so a Graphic T
		// draws into a w × h rect.
		var go = new GameObject(typeof(T).Name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
		return go.AddComponent<T>();
	}

	// What the canvas update hands each dirty graphic's CanvasRenderer.
	static UIVertex[] Draw(Graphic g)
	{
		// PerformUpdate rebuilds the graphics marked dirty, which is why tests call
		// SetVerticesDirty after changing settings directly.
		CanvasUpdateRegistry.instance.PerformUpdate();
		return g.canvasRenderer.vertices;
	}

	/// <summary>
	/// Positions and UVs print with up to three decimals, so 1/6 shows as 0.167; colours print as
	/// the vertex's byte channels.
	/// </summary>
	static string Pos(UIVertex v) { return string.Format("{0:0.###},{1:0.###}", v.position.x, v.position.y); }
	static string Uv(UIVertex v) { return string.Format("{0:0.###},{1:0.###}", v.uv0.x, v.uv0.y); }
	static string Rgba(UIVertex v) { return v.color.r + "," + v.color.g + "," + v.color.b + "," + v.color.a; }

	// Sets a serialized field (of the type or a base type), as the scene would.
	internal static void Set(object o, string field, object value)
	{
		// Walks from the runtime type up through its base types, so inherited fields can be set
		// too; a name found nowhere throws MissingFieldException.
		for (var t = o.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
			if (f != null) { f.SetValue(o, value); return; }
		}
		throw new System.MissingFieldException(field);
	}

	/// <summary>
	/// The sprite covers the lower-left 2 × 2 of a 4 × 4 texture, so its UVs run from 0 to 0.5.
	/// </summary>
	static Sprite NewSprite(string name) { var s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 2, 2), Vector2.zero); s.name = name; return s; }

	// Job 1: vertex effects

	[Fact]
	public void BorderEffectDrawsAFrameStraddlingTheRectWithUAroundThePerimeter()
	{
		var b = Make<BorderEffect>(200, 100);
		// Without a texture, the border draws nothing.
		Assert.Empty(Draw(b));
		Set(b, "m_Texture", new Texture2D(4, 4));
		b.SetVerticesDirty();
		var v = Draw(b);
		// A 10-wide band straddles the edge of the 200 × 100 rect, from ±105, ±55 outside to ±95,
		// ±45 inside. U runs along the perimeter, so the 100-long left side covers 100/600 ≈
		// 0.167, and the last vertex reaches U 1.
		Assert.Equal(new[] { "-105,-55", "-105,55", "-95,45", "-95,-45" }, v.Take(4).Select(Pos));
		Assert.Equal(new[] { "0,1", "0.167,1", "0.167,0", "0,0" }, v.Take(4).Select(Uv));
		Assert.Equal("1,1", Uv(v[13]));
		Assert.Same(GraphicAssets.uvAnim, b.canvasRenderer.material);
		Assert.Equal(20, b.GetBestSize(0));
	}

	[Fact]
	public void FadeRawImageFadesTheBorderBandToTransparent()
	{
		var img = Make<FadeRawImage>(100, 100);
		img.color = new Color(1, 1, 1, 0.5f);
		Assert.Empty(Draw(img));
		img.texture = new Texture2D(4, 4);
		var v = Draw(img);
		// Four border quads plus the inner quad make 20 vertices. Outer vertices have alpha 0 and
		// inner ones carry the colour's 0.5 as 127, and the inner UVs start 10/100 = 0.1 in.
		Assert.Equal(20, v.Length);
		Assert.Equal(new[] { "-50,-50", "-50,50", "-40,40", "-40,-40" }, v.Take(4).Select(Pos));
		Assert.Equal(new byte[] { 0, 0, 127, 127 }, v.Take(4).Select(x => x.color.a));
		Assert.Equal(new[] { "-40,-40", "-40,40", "40,40", "40,-40" }, v.Skip(16).Select(Pos));
		Assert.Equal(new[] { "0.1,0.1", "0.1,0.9", "0.9,0.9", "0.9,0.1" }, v.Skip(16).Select(Uv));
		Assert.All(v.Skip(16), x => Assert.Equal(127, x.color.a));
	}

	[Fact]
	public void VertexModifiersRunByOrderSoGradientColoursTheGlyphsGlowThenCopies()
	{
		var img = Make<Image>(10, 10);
		var glow = img.gameObject.AddComponent<Glow>();
		var grad = img.gameObject.AddComponent<Gradient>();
		grad.StartColor = new Color(1, 0, 0);
		grad.EndColor = new Color(0, 0, 1);
		// Glow puts four black copies at alpha 128 ahead of the original, each offset one unit
		// diagonally. The original quad comes last, with the gradient running red at its first two
		// vertices to blue at the other two.
		var v = Draw(img);
		Assert.Equal(20, v.Length);
		Assert.Equal(new[] { "-4,-6", "-4,-4", "-6,-6", "-6,-4", "-5,-5" }, new[] { 0, 4, 8, 12, 16 }.Select(i => Pos(v[i])));
		Assert.All(v.Take(16), x => Assert.Equal("0,0,0,128", Rgba(x)));
		Assert.Equal(new[] { "255,0,0,255", "255,0,0,255", "0,0,255,255", "0,0,255,255" }, v.Skip(16).Select(Rgba));

		// With Glow disabled, only the four original vertices remain.
		glow.enabled = false;
		Assert.Equal(4, Draw(img).Length);
	}

	[Fact]
	public void RichGradientTintsQuadsOfAStyleColourOnly()
	{
		var text = Make<Text>(200, 20);
		text.text = "ab";
		text.color = TextStyleUtils.GetColor(TextStyleId.red1);
		var rg = text.gameObject.AddComponent<RichGradient>();
		rg.color_list = new[] {
			new RichGradient.ColorInfo { ColorId = TextStyleId.red1, StartColor = new Color(1, 1, 0), EndColor = new Color(1, 0, 0) },
			new RichGradient.ColorInfo { ColorId = TextStyleId.blue1, StartColor = Color.white, EndColor = new Color(0, 0, 1) },
		};
		// The second glyph's four vertices take red1's gradient, yellow at the first two and red
		// at the last two.
		text.SetVerticesDirty();
		var v = Draw(text);
		Assert.Equal(8, v.Length);
		var gradient = new[] { "255,255,0,255", "255,255,0,255", "255,0,0,255", "255,0,0,255" };
		Assert.Equal(gradient, v.Skip(4).Select(Rgba));

		var both = rg.color_list;
		// Without a red1 entry, the glyphs keep the plain red1 colour.
		rg.color_list = both.Skip(1).ToArray();
		text.SetVerticesDirty();
		Assert.All(Draw(text), x => Assert.Equal("247,89,89,255", Rgba(x)));
		rg.color_list = both.Take(1).ToArray(); // one entry is a whole gradient
		text.SetVerticesDirty();
		Assert.Equal(gradient, Draw(text).Skip(4).Select(Rgba));
	}

	static TextAlignModifier Aligned(string str, TextAlignModifier.TextAlignMode mode)
	{
		var text = Make<Text>(200, 40);
		text.text = str;
		var m = text.gameObject.AddComponent<TextAlignModifier>();
		m.textAlignMode = mode;
		return m;
	}

	[Fact]
	public void TextAlignModifierSpreadsTheGlyphsOverTheRect()
	{
		var m = Aligned("abc", TextAlignModifier.TextAlignMode.AvgSpace);
		var text = m.GetComponent<Text>();
		// Glyphs are 7 wide. AvgSpace pins the first glyph to the left edge and the last to the
		// right edge, leaving (200 − 21)/2 = 89.5 between glyphs. AvgSpaceEdge makes four equal
		// gaps including the edges, (200 − 21)/4 = 44.75, so the first glyph starts at −55.25.
		Assert.Equal(new[] { -100f, -3.5f, 93f }, Draw(text).Where((x, i) => i % 4 == 0).Select(x => x.position.x));
		m.textAlignMode = TextAlignModifier.TextAlignMode.AvgSpaceEdge;
		Assert.Equal(new[] { -55.25f, -3.5f, 48.25f }, Draw(text).Where((x, i) => i % 4 == 0).Select(x => x.position.x));
	}

	[Fact]
	public void TextAlignModifierLinesUpTabColumnsAndCollapsesBars()
	{
		var text = Aligned("ab\tc\nabcd\te|f", TextAlignModifier.TextAlignMode.SameTabSize).GetComponent<Text>();
		var v = Draw(text);
		// "c" (char 3) and "e" (char 10) start the second column: its edge is the furthest tab, -72, plus the tab space 2.
		Assert.Equal(-70f, v[3 * 4].position.x);
		Assert.Equal(-70f, v[10 * 4].position.x);
		// In "e|f", the bar is char 11, and all four of its vertices sit at one point.
		Assert.Single(v.Skip(11 * 4).Take(4).Select(Pos).Distinct());

		// A row with fewer columns leaves the later columns' edges alone: "d", right-aligned, keeps its place.
		Set(text.GetComponent<TextAlignModifier>(), "m_ColumnInfos", new[] { new TextAlignModifier.ColumnInfo(), new TextAlignModifier.ColumnInfo(),
			new TextAlignModifier.ColumnInfo { align = TextAlignModifier.ColumnAlignMode.Right } });
		text.text = "a\nab\tc|d";
		// In "a\nab\tc|d", char 7 is the "d".
		Assert.Equal(-61f, Draw(text)[7 * 4].position.x);
		text.text = string.Concat(Enumerable.Repeat("a\tb\n", 300)); // more rows than the table starts with
		// Char 2 of the last of 300 rows, its "b", still lands in the second column.
		Assert.Equal(-91f, Draw(text)[(299 * 4 + 2) * 4].position.x);
	}

	[Fact]
	public void ClipSliderShowsOnlyTheSliceBetweenItsEdges()
	{
		var img = Make<Image>(200, 10);
		var clip = img.gameObject.AddComponent<ClipSlider>();
		var v = Draw(img);
		// By default the slice runs from 0.2 to 0.7 of the width, x −60 to 40 on a 200-wide image,
		// with U matching. Equal edges draw nothing.
		Assert.Equal(new[] { -60f, -60f, 40f, 40f }, v.Select(x => x.position.x));
		Assert.Equal(new[] { 0.2f, 0.2f, 0.7f, 0.7f }, v.Select(x => x.uv0.x));
		clip.SetValues(1, 1);
		Assert.Empty(Draw(img));
		clip.Value = 1;
		Assert.Equal(new[] { -100f, -100f, 100f, 100f }, Draw(img).Select(x => x.position.x));
	}

	// Job 2: text styles, emoticons, art numbers and art text

	[Fact]
	public void TextStyleUtilsWritesAndTranslatesMarkup()
	{
		// red1 is written as its hex colour, and sizes are scaled, 20 × 1.5 = 30 and 8 × 1.5 = 12.
		// Unknown ids in markup are left untouched, and an unknown style id falls back to white.
		Assert.Equal("<color=#f75959>5</color>", TextStyleUtils.AddColor("5", TextStyleId.red1));
		Assert.Equal("<color=#42b610>x</color><color=nope1>", TextStyleUtils.TranslateRichTextColorId("<color=green1>x</color><color=nope1>"));
		Assert.Equal("<size=30><size=12>", TextStyleUtils.TranslateRichTextSize("<size=20><size=8>", 1.5f));
		Assert.Equal("#ffffff", TextStyleUtils.GetColorStr((TextStyleId)12345));
	}

	class FaceManager : IRichTextManager
	{
		/// <summary>
		/// Only face 7 has a sprite, it takes one character and it is never animated.
		/// </summary>
		public Sprite face;
		public Sprite GetSprite(int face_id, float time_start) { return face_id == 7 ? face : null; }
		public Sprite GetUnderLineSprite(bool has_anim) { return null; }
		public bool HasAnim(int face_id) { return false; }
		public int GetCharNum(int face_id) { return 1; }
	}

	[Fact]
	public void RichTextBuilderPutsASquareFaceQuadOnTheTaggedGlyph()
	{
		var text = Make<Text>(100, 20);
		text.text = "abc";
		var vbo = Draw(text);
		var parser = new RT_Parser();
		// The face tag sits on glyph index 1, the "b".
		parser.TagList.Add(new RT_TagInfo { type = RT_TagType.Face, face_id = 7, index = 1 });
		var mgr = new FaceManager { face = NewSprite("face") };
		var builder = new RT_Builder();
		builder.Build(text, mgr, Vector3.zero, parser, vbo, null);
		Assert.True(builder.Valid);
		// The tagged glyph is made transparent in the text mesh. Its face goes to a separate
		// CanvasRenderer as a 7 × 7 square with the sprite's 0..0.5 UVs and its texture.
		Assert.Equal(0, vbo[4].color.a);

		var cr = new GameObject("faces").AddComponent<CanvasRenderer>();
		builder.UpdateRender(cr, null, GraphicAssets.defaultGraphicMaterial, null);
		Assert.Equal(new[] { "-43,-4.875", "-43,2.125", "-36,2.125", "-36,-4.875" }, cr.vertices.Select(Pos));
		Assert.Equal(new[] { "0,0", "0,0.5", "0.5,0.5", "0.5,0" }, cr.vertices.Select(Uv));
		Assert.Same(mgr.face.texture, cr.texture);

		// With no sprite from the manager, the face renderer gets no vertices.
		mgr.face = null;
		builder.UpdateRender(cr, null, GraphicAssets.defaultGraphicMaterial, null);
		Assert.Empty(cr.vertices);
	}

	static string[] Shown(Transform root)
	{
		// Lists only active children, as "name:sprite", so hidden children are left out.
		return Enumerable.Range(0, root.childCount).Select(root.GetChild).Where(t => t.gameObject.activeSelf)
			.Select(t => t.name + ":" + t.GetComponent<Image>().sprite.name).ToArray();
	}

	[Fact]
	public void ArtNumberShowsSignAndDigitsAndReusesChildren()
	{
		var n = Make<ArtNumber>(100, 20);
		Set(n, "m_digit_list", Enumerable.Range(0, 10).Select(i => NewSprite("d" + i)).ToArray());
		Set(n, "m_sprite_negative", NewSprite("minus"));
		n.Value = -45;
		// −45 shows the minus sprite and then one child per digit. Showing 7 hides the extra
		// children instead of destroying them, so three remain.
		Assert.Equal(new[] { "item_-:minus", "item_4:d4", "item_5:d5" }, Shown(n.transform));
		n.Value = 7;
		Assert.Equal(new[] { "item_7:d7" }, Shown(n.transform));
		Assert.Equal(3, n.transform.childCount);
	}

	internal class ArtManager : IArtTextManager
	{
		public List<string> calls = new List<string>();
		/// <summary>
		/// Records each request and returns one sprite per character, named by formatting the
		/// character into fmt.
		/// </summary>
		public List<Sprite> GetSpriteList(string fmt, string text)
		{
			calls.Add(fmt + " " + text);
			return text.Select(c => NewSprite(string.Format(fmt, c))).ToList();
		}
	}

	[Fact]
	public void ArtTextShowsTheManagersSpritesOncePerChange()
	{
		var mgr = new ArtManager();
		ArtText.manager = mgr;
		var t = Make<ArtText>(100, 20);
		t.text = "12";
		// Two frames with no text change ask the manager only once.
		EngineHost.RunFrame(0.1f);
		EngineHost.RunFrame(0.1f);
		Assert.Equal(new[] { "img_cz_{0} 12" }, mgr.calls);
		Assert.Equal(new[] { "item_0:img_cz_1", "item_1:img_cz_2" }, Shown(t.transform));
		t.text = "3";
		EngineHost.RunFrame(0.1f);
		Assert.Equal(new[] { "item_0:img_cz_3" }, Shown(t.transform));
	}

	// Job 3: images

	[Fact]
	public void RawImageUVAnimPlaysTheSheetRowByRowThenHides()
	{
		var img = Make<RawImage>(10, 10);
		var anim = img.gameObject.AddComponent<RawImageUVAnim>();
		// The UVs step in thirds: the first frame starts at U 0, V 0.667, 0.5 s later the centre
		// cell shows, and after hide_time all UVs collapse to 0.
		anim.hide_time = 0.5f;
		EngineHost.RunFrame(0f);
		Assert.Equal("0,0.667", Uv(Draw(img)[0]));
		EngineHost.RunFrame(0.5f);
		Assert.Equal(new[] { "0.333,0.333", "0.333,0.667", "0.667,0.667", "0.667,0.333" }, Draw(img).Select(Uv));
		EngineHost.RunFrame(0.7f);
		Assert.All(Draw(img), x => Assert.Equal("0,0", Uv(x)));
	}

	[Fact]
	public void SwitchRawImageCrossFadesFromTheOldTexture()
	{
		var img = Make<RawImage>(10, 10);
		var a = new Texture2D(4, 4);
		var b = new Texture2D(4, 4);
		img.texture = a;
		var sw = img.gameObject.AddComponent<SwitchRawImage>();
		// With UseRealtime off, the fade follows game frames.
		sw.UseRealtime = false;
		EngineHost.RunFrame(0.1f);
		Assert.Empty(EngineHost.Exceptions);

		// The old texture moves to a childimage child and the new one goes on the image, with a
		// linear cross-fade. At 0.25 s the new one is at 0.25 and the old at 0.75, and once the
		// fade ends the child hides and the component disables itself.
		sw.SwitchTexture<RawImage>(b);
		EngineHost.RunFrame(0.25f);
		var child = img.transform.FindChild("childimage");
		Assert.Same(a, child.GetComponent<RawImage>().texture);
		Assert.Same(b, img.texture);
		Assert.Equal(0.25f, img.canvasRenderer.GetAlpha(), 3);
		Assert.Equal(0.75f, child.GetComponent<CanvasRenderer>().GetAlpha(), 3);
		EngineHost.RunFrame(1f);
		Assert.False(child.gameObject.activeSelf);
		Assert.False(sw.enabled);
		Assert.Equal(1f, img.canvasRenderer.GetAlpha());
	}

	[Fact]
	public void AClickAtAnEmptyImageHitsItUnlessItsRaycastTypeIsNever()
	{
		var root = new GameObject("panel", typeof(RectTransform));
		root.AddComponent<GraphicRaycaster>();
		new GameObject("events").AddComponent<EventSystem>();
		var below = Make<Image>(10, 10, root.transform);
		var empty = Make<EmptyImage>(10, 10, root.transform);
		// Click returns the object it hit. The empty image takes hits by default, and with
		// RaycastType.Never the click falls through to the image below.
		Assert.Same(empty.gameObject, EventSystem.current.Click(empty.gameObject));
		empty.raycastType = RaycastType.Never;
		Assert.Same(below.gameObject, EventSystem.current.Click(empty.gameObject));
	}

	// Job 4: materials

	[Fact]
	public void MaterialModifiersPickTheMaterialTheCanvasRendererGets()
	{
		var img = Make<Image>(10, 10);
		// SetGray, DoubleSide and CullBack each choose the material given at the next update; a
		// disabled DoubleSide no longer counts.
		img.SetGray(true);
		Draw(img);
		Assert.Same(GraphicAssets.grayGraphicMaterial, img.canvasRenderer.material);
		img.SetGray(false);
		Draw(img);
		Assert.Same(GraphicAssets.defaultGraphicMaterial, img.canvasRenderer.material);

		var ds = img.gameObject.AddComponent<DoubleSide>();
		Draw(img);
		Assert.Same(GraphicAssets.doubleGraphicMaterial, img.canvasRenderer.material);
		ds.enabled = false;
		img.gameObject.AddComponent<CullBack>();
		Draw(img);
		Assert.Same(GraphicAssets.defaultGraphicMaterial, img.canvasRenderer.material);
	}

	// Job 5: clipping

	[Fact]
	public void RectMask2DCullsTheGraphicsOutsideItsRect()
	{
		var mask = Make<RectMask2D>(100, 100);
		var inside = Make<Image>(20, 20, mask.transform);
		var outside = Make<Image>(20, 20, mask.transform);
		((RectTransform)outside.transform).anchoredPosition = new Vector2(200, 0);
		// Graphics outside the mask are culled, and the ones inside get the mask's canvas rect as
		// their clip rect.
		CanvasUpdateRegistry.instance.PerformUpdate();
		Assert.False(inside.canvasRenderer.cull);
		Assert.True(outside.canvasRenderer.cull);
		Assert.Equal(mask.canvasRect, inside.canvasRenderer.clipRect);

		// Moving the image back while the mask is disabled and then enabling the mask lets the
		// next update uncull the image.
		mask.enabled = false;
		((RectTransform)outside.transform).anchoredPosition = Vector2.zero;
		mask.enabled = true;
		CanvasUpdateRegistry.instance.PerformUpdate();
		Assert.False(outside.canvasRenderer.cull);
	}

	[Fact]
	public void ClippingIntersectsTheMaskRectsAndRejectsEmptyOnes()
	{
		var a = Make<RectMask2D>(100, 50);
		var b = Make<RectMask2D>(100, 100, a.transform);
		((RectTransform)b.transform).anchoredPosition = new Vector2(60, 45);
		bool valid;
		// No canvas: rects are in world space, the screen centre (640, 360) being the parent's.
		Assert.Equal(new Rect(650, 355, 40, 30), Clipping.FindCullAndClipWorldRect(new List<RectMask2D> { a, b }, out valid));
		Assert.True(valid);
		((RectTransform)b.transform).anchoredPosition = new Vector2(100, 0);
		// At an x offset of 100, b starts at 690, where a ends, so no area is left; an empty list
		// is invalid too.
		Clipping.FindCullAndClipWorldRect(new List<RectMask2D> { a, b }, out valid);
		Assert.False(valid);
		Clipping.FindCullAndClipWorldRect(new List<RectMask2D>(), out valid);
		Assert.False(valid);
	}

	// Job 6: HP bar

	[Fact]
	public void HpBarDrainsTheLostPartAfterTheDelay()
	{
		var root = new GameObject("hp", typeof(RectTransform));
		var bars = Enumerable.Range(0, 4).Select(i => Make<Image>(100, 10, root.transform)).ToArray();
		foreach (var b in bars) b.gameObject.AddComponent<ClipSlider>();
		var hp = root.AddComponent<HpBarBehaviour>();
		Set(hp, "_bar_list", new[] { NewSprite("green"), NewSprite("yellow") });
		Set(hp, "_bar_anim", NewSprite("red"));
		// Gives a bar's drawn x range, or "-" when it draws nothing.
		System.Func<int, string> xs = i => { var v = Draw(bars[i]); return v.Length == 0 ? "-" : v[0].position.x.ToString("0.##") + ".." + v[2].position.x.ToString("0.##"); };

		// 2.3 shows the bottom bar full and the top bar at 0.3 of its width (−50..−20) in the
		// first list sprite, with bars 2 and 3 empty.
		hp.SetValue(0, 2.3f);
		Assert.Equal(new[] { "-50..50", "-50..-20", "-", "-" }, Enumerable.Range(0, 4).Select(xs));
		Assert.Equal("green", bars[1].sprite.name);

		// At 1.5, bar 1 shows 0.5, bar 2 the lost half of that layer, and bar 3 the lost 0.3 above
		// it in the red sprite. By 0.5 s these are gone, and bar 1 uses the second list sprite.
		hp.SetValue(0, 1.5f);
		EngineHost.RunFrame(0.1f);
		Assert.Equal(new[] { "-50..50", "-50..0", "0..50", "-50..-20" }, Enumerable.Range(0, 4).Select(xs));
		Assert.Equal("red", bars[3].sprite.name);
		EngineHost.RunFrame(0.2f);
		EngineHost.RunFrame(0.2f);
		Assert.Equal(new[] { "-50..50", "-50..0", "-", "-" }, Enumerable.Range(0, 4).Select(xs));
		Assert.Equal("yellow", bars[1].sprite.name);
	}

	// Job 7: resource strip/restore and settings save/load

	internal class Resources : IResourceSaver, IResourceLoader, IResourceSaverEx, IResourceLoaderEx
	{
		/// <summary>
		/// Ids are the objects' names, and byId maps each name back to its object.
		/// </summary>
		public Dictionary<string, Object> byId = new Dictionary<string, Object>();
		/// <summary>
		/// Writes queue objects and reads dequeue them, so Load must read in the same order Save
		/// wrote.
		/// </summary>
		public Queue<Object> stream = new Queue<Object>();
		public bool IsDoClear { get { return true; } }
		string ToId(Object o) { if (o == null) return null; byId[o.name] = o; return o.name; }
		public string SpriteToId(Sprite obj) { return ToId(obj); }
		public string TextureToId(Texture obj, bool bAddDep) { return ToId(obj); }
		public string FontToId(Font obj) { return ToId(obj); }
		public string LangToId(GameObject go, string lang) { return lang; }
		public Sprite SpriteFromId(Component comp, string id) { return id == null ? null : (Sprite)byId[id]; }
		public Texture TextureFromId(Component comp, string id) { return id == null ? null : (Texture)byId[id]; }
		public Font FontFromId(Component comp, string id) { return null; }
		public string LangFromId(Component comp, string id) { return id; }
		public void ReloadResource(GameObject go) { }
		public void WriteComponent(Component comp) { stream.Enqueue(comp); }
		public void WriteSprite(Sprite obj) { stream.Enqueue(obj); }
		public void WriteTexture(Texture tex) { stream.Enqueue(tex); }
		public void WriteClip(AnimationClip clip) { stream.Enqueue(clip); }
		public void WritePrefab(GameObject go) { stream.Enqueue(go); }
		public void WriteFont(Font font) { stream.Enqueue(font); }
		public void WriteLang(string text, Component comp) { }
		public Component ReadComponent() { return (Component)stream.Dequeue(); }
		public Sprite ReadSprite() { return (Sprite)stream.Dequeue(); }
		public Texture ReadTexture() { return (Texture)stream.Dequeue(); }
		public AnimationClip ReadClip() { return (AnimationClip)stream.Dequeue(); }
		public string ReadPrefab() { return null; }
		public Font ReadFont() { return (Font)stream.Dequeue(); }
		public string ReadLang() { return null; }
		public IItemCreator ItemCreator { get { return null; } }
	}

	[Fact]
	public void ResourceOwnersDropTheirArtToIdsAndGetItBack()
	{
		var res = new Resources();
		var border = Make<BorderEffect>(10, 10);
		Set(border, "m_Texture", new Texture2D(4, 4) { name = "tex" });
		var num = Make<ArtNumber>(100, 20);
		Set(num, "m_digit_list", Enumerable.Range(0, 10).Select(i => NewSprite("d" + i)).ToArray());
		var owners = new IResourceOwner[] { border, num };
		// After ClearResource the border has no texture and the ArtNumber has no digit sprites;
		// LoadResource gets both back by name from byId.
		foreach (var o in owners) o.ClearResource(res);
		Assert.Null(border.mainTexture);
		Assert.Throws<System.NullReferenceException>(() => num.Value = 3);

		foreach (var o in owners) o.LoadResource(res);
		Assert.Same(res.byId["tex"], border.mainTexture);
		num.Value = 4;
		Assert.Equal(new[] { "item_4:d4" }, Shown(num.transform));
	}

	// Saves a configured component, loads the bytes into a fresh one of the same type on a fresh graphic, and
	// returns what both draw.
	static string[][] SaveAndLoad<TGraphic, TComp>(System.Action<TGraphic, TComp> setup) where TGraphic : Graphic where TComp : UIBehaviour
	{
		var res = new Resources();
		var draws = new List<string[]>();
		var ms = new MemoryStream();
		for (int i = 0; i < 2; i++)
		{
			var g = Make<TGraphic>(200, 40);
			// When the component is the graphic itself, as for BorderEffect, the existing one is
			// used instead of adding another.
			var c = typeof(TComp) == typeof(TGraphic) ? g.GetComponent<TComp>() : g.gameObject.AddComponent<TComp>();
			if (g is Text) ((Text)(object)g).text = "ab\tc";
			// The first pass configures, saves and rewinds. The second pass gives setup a null
			// component so only the graphic-side setup runs, then loads the bytes and redraws.
			if (i == 0) { setup(g, c); c.Save(res, new BinaryWriter(ms)); ms.Position = 0; }
			else { setup(g, null); c.Load(res, new BinaryReader(ms)); g.SetVerticesDirty(); }
			draws.Add(Draw(g).Select(v => Pos(v) + " " + Uv(v) + " " + Rgba(v)).ToArray());
		}
		return draws.ToArray();
	}

	[Fact]
	public void SavedSettingsDrawTheSameAfterLoading()
	{
		var tex = new Texture2D(4, 4);
		var red1 = TextStyleUtils.GetColor(TextStyleId.red1);
		var blue1 = TextStyleUtils.GetColor(TextStyleId.blue1);
		var cases = new[] {
			SaveAndLoad<Image, Gradient>((g, c) => { if (c != null) { c.StartColor = new Color(1, 0, 0); c.EndColor = new Color(0, 1, 0); } }),
			SaveAndLoad<Image, ClipSlider>((g, c) => { if (c != null) c.SetValues(0.3f, 0.6f); }),
			SaveAndLoad<BorderEffect, BorderEffect>((g, c) => { if (c != null) Set(c, "m_Width", 4f); else Set(g, "m_Texture", tex); }),
			SaveAndLoad<Text, TextAlignModifier>((g, c) => { if (c != null) { c.textAlignMode = TextAlignModifier.TextAlignMode.SameTabSize; Set(c, "m_ColumnInfos", new[] { new TextAlignModifier.ColumnInfo { width = 50, align = TextAlignModifier.ColumnAlignMode.Right } }); } }),
			SaveAndLoad<Text, RichGradient>((g, c) => { g.color = blue1; if (c != null) c.color_list = new[] {
				new RichGradient.ColorInfo { ColorId = TextStyleId.red1, StartColor = new Color(1, 1, 0), EndColor = red1 },
				new RichGradient.ColorInfo { ColorId = TextStyleId.blue1, StartColor = Color.white, EndColor = blue1 } }; }),
		};
		foreach (var c in cases) Assert.Equal(c[0], c[1]);
		// ClipSlider 0.3..0.6 on a 200-wide image starts at −100 + 0.3 × 200 = −40, with U 0.3.
		Assert.Equal("-40,-20 0.3,0 255,255,255,255", cases[1][1][0]);
	}
}
