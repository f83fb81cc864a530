/*
 * Runs the game's animation components through EngineHost one frame at a time, with a chosen frame
 * length, and checks transforms, alphas and label texts against the timing curves those components
 * follow. Each test builds fresh GameObjects and reads their state between frames. Frames is
 * shared with ControlsTests, which times button and tab effects the same way.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Animations and timed effects, each run over frames of a known length.
public class AnimTests
{
	/// <summary>
	/// Runs count frames of dt seconds each; 8 frames of 1/60 s advance about 0.133 s.
	/// </summary>
	internal static void Frames(int count, float dt)
	{
		for (int i = 0; i < count; i++) EngineHost.RunFrame(dt);
	}

	public AnimTests()
	{
		// xUnit makes a new instance for each test, so the engine host is reset before every test.
		EngineHost.Reset(Path.GetTempPath(), null, false);
	}

	[Fact]
	public void MoveAnimSlidesInFromTheOffsetAndFades()
	{
		var go = new GameObject("panel", typeof(RectTransform), typeof(CanvasGroup));
		var anim = go.AddComponent<MoveAnim>();
		var rt = (RectTransform)go.transform;
		var cg = go.GetComponent<CanvasGroup>();

		// The assertions fit a linear slide and fade over 0.2 s from an offset of 100: half-way
		// after 0.1 s, at rest with full alpha after 0.2 s.
		EngineHost.RunFrame(0.1f);
		Assert.Equal(50, rt.anchoredPosition.x, 3);
		Assert.Equal(50, rt.anchoredPosition.y, 3);
		Assert.Equal(0.5f, cg.alpha, 3);
		EngineHost.RunFrame(0.1f);
		Assert.Equal(0, rt.anchoredPosition.x, 3);
		Assert.Equal(1, cg.alpha);

		// Stopped: it stays put, and stopping mid-slide snaps to the rest point.
		rt.anchoredPosition = new Vector2(7, 0);
		EngineHost.RunFrame(0.1f);
		Assert.Equal(7, rt.anchoredPosition.x);
		anim.PlayAnim();
		EngineHost.RunFrame(0.05f);
		go.SetActive(false);
		Assert.Equal(7, rt.anchoredPosition.x);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void MoveAnimChildModeStaggersTheChildren()
	{
		var root = new GameObject("list", typeof(RectTransform));
		// The root stays inactive while the children and MoveAnim settings are added, so the
		// settings are in place when it is enabled.
		root.SetActive(false);
		var xs = new List<RectTransform>();
		for (int i = 0; i < 3; i++)
		{
			var c = new GameObject("item" + i, typeof(RectTransform));
			c.transform.SetParent(root.transform, false);
			xs.Add((RectTransform)c.transform);
		}
		var anim = root.AddComponent<MoveAnim>();
		anim.child_anim = true;
		anim.child_wait = 0.05f;
		root.SetActive(true);

		// Each child gets its own MoveAnim that waits index × child_wait. After 0.1 s item1 has
		// run 0.05 s of the 0.2 s slide, so x = 100 × (1 − 0.25) = 75, and item2 has not moved
		// yet.
		EngineHost.RunFrame(0.1f);
		Assert.Equal(new[] { 0f, 0.05f, 0.1f }, xs.ConvertAll(t => t.GetComponent<MoveAnim>().wait).ToArray());
		Assert.Equal(50, xs[0].anchoredPosition.x, 3);
		Assert.Equal(75, xs[1].anchoredPosition.x, 3);
		Assert.Equal(100, xs[2].anchoredPosition.x, 3);
		// By 0.3 s item2 has had its 0.1 s wait and the full 0.2 s slide.
		EngineHost.RunFrame(0.2f);
		Assert.Equal(0, xs[2].anchoredPosition.x, 3);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void MoveAnimPropertiesSaveAndLoadTheOffset()
	{
		var a = new GameObject("a", typeof(RectTransform)).AddComponent<MoveAnim>();
		var b = new GameObject("b", typeof(RectTransform)).AddComponent<MoveAnim>();
		a.offset = new Vector2(5, 6);
		var dict = new Dictionary<string, object>();
		a.SaveProperties(dict);
		b.LoadProperties(dict);
		Assert.Equal(6, b.offset.y);
		// LoadProperties needs the saved keys: an empty dictionary throws KeyNotFoundException.
		Assert.Throws<KeyNotFoundException>(() => b.LoadProperties(new Dictionary<string, object>()));
	}

	[Fact]
	public void RotateAnimSpinsAtItsSpeed()
	{
		var t = new GameObject("spinner", typeof(RectTransform)).AddComponent<RotateAnim>().transform;
		// One second takes it to −90° about z (z −0.70711, w 0.70711), so the speed is 90° per
		// second in the negative direction.
		EngineHost.RunFrame(0.5f);
		Assert.Equal(-0.38268f, t.localRotation.z, 4);   // -45 degrees about z
		EngineHost.RunFrame(0.5f);
		Assert.Equal(-0.70711f, t.localRotation.z, 4);
		Assert.Equal(0.70711f, t.localRotation.w, 4);
	}

	[Fact]
	public void AlphaChangeAnimBreathesOverItsHalfCircle()
	{
		var go = new GameObject("glow", typeof(RectTransform), typeof(CanvasGroup));
		go.AddComponent<AlphaChangeAnim>();
		var cg = go.GetComponent<CanvasGroup>();
		// The alpha follows sin(π·t/3): 0.75 s gives sin(π/4) ≈ 0.7071, 1.5 s the peak of 1, and 3
		// s brings it back to 0.
		EngineHost.RunFrame(0.75f);
		Assert.Equal(0.7071f, cg.alpha, 3);
		EngineHost.RunFrame(0.75f);
		Assert.Equal(1, cg.alpha, 3);
		EngineHost.RunFrame(1.5f);
		Assert.Equal(0, cg.alpha, 3);
	}

	[Fact]
	public void CanvasGroupAlphaFadesInAndOutThenHides()
	{
		var go = new GameObject("tip", typeof(RectTransform));
		var fade = go.AddComponent<CanvasGroupAlpha>();
		var cg = go.GetComponent<CanvasGroup>();

		// PlayEffect(false, false) hides at once: the object is inactive and the alpha is 0.
		fade.PlayEffect(false, false);
		Assert.False(go.activeSelf);
		Assert.Equal(0, cg.alpha);

		fade.PlayEffect(true, true);
		Assert.True(go.activeSelf);
		// One frame of 1/60 s adds 0.1333 to the alpha, a rate of 8 per second, so the fade-in
		// reaches 1 within 8 frames and the component disables itself on the next frame.
		EngineHost.RunFrame(1 / 60f);
		Assert.Equal(0.1333f, cg.alpha, 3);
		Frames(7, 1 / 60f);
		Assert.Equal(1, cg.alpha);
		EngineHost.RunFrame(1 / 60f);
		Assert.False(fade.enabled);

		// The fade-out takes the same 8 frames, and the object is deactivated only on the frame
		// after that.
		fade.PlayEffect(false, true);
		Frames(8, 1 / 60f);
		Assert.Equal(0, cg.alpha);
		Assert.True(go.activeSelf);
		EngineHost.RunFrame(1 / 60f);
		Assert.False(go.activeSelf);
	}

	[Fact]
	public void AnimatedAlphaReachesTheRendererEachFrameOnlyWithAnAnimator()
	{
		var go = new GameObject("fx", typeof(RectTransform), typeof(Animator));
		var cra = go.AddComponent<CanvasRenderAlpha>();
		go.AddComponent<FixAnimationProperties>();
		var plain = new GameObject("plain", typeof(RectTransform));
		var cra2 = plain.AddComponent<CanvasRenderAlpha>();
		var fix2 = plain.AddComponent<FixAnimationProperties>();

		cra.alpha = cra2.alpha = 0.3f;
		EngineHost.RunFrame(0.1f);
		Assert.Equal(0.3f, go.GetComponent<CanvasRenderer>().GetAlpha());
		cra.alpha = 0.6f;
		EngineHost.RunFrame(0.1f);
		Assert.Equal(0.6f, go.GetComponent<CanvasRenderer>().GetAlpha());

		Assert.False(fix2.enabled);
		Assert.Equal(1, plain.GetComponent<CanvasRenderer>().GetAlpha());
	}

	[Fact]
	public void ValueAnimTweensFromStartToEnd()
	{
		EngineHost.RunFrame(5);
		var anim = new ValueAnim();
		anim.Start(0, 100, 2, false);
		// Halfway through a 2 s tween from 0 to 100 is not asked for here: after 0.5 s the linear
		// value is 25, and IsPlaying turns false once the value reaches 100.
		EngineHost.RunFrame(0.5f);
		Assert.Equal(25, anim.Update(), 3);
		Assert.True(anim.IsPlaying);
		EngineHost.RunFrame(2);
		Assert.Equal(100, anim.Update());
		Assert.False(anim.IsPlaying);
		anim.Start(0, 100, 0, false); // no duration: at the end in the same frame
		Assert.Equal(100, anim.Update());
		Assert.False(anim.IsPlaying);
	}

	[Fact]
	public void TextValueUpAnimCountsUpToTheShownNumber()
	{
		var go = new GameObject("score", typeof(RectTransform));
		ArtText.manager = new GraphicsTests.ArtManager();
		var label = go.AddComponent<ArtText>();
		label.text = "200";
		go.AddComponent<TextValueUpAnim>();
		// The label counts from 0 up to its number over 1 s, showing 100 at 0.5 s and 200 at 1 s.
		// A later text change is shown as written, with no new count.
		EngineHost.RunFrame(0.5f);
		Assert.Equal("100", label.text);
		EngineHost.RunFrame(0.5f);
		Assert.Equal("200", label.text);
		label.text = "7";
		EngineHost.RunFrame(0.5f);
		Assert.Equal("7", label.text);
	}

	[Fact]
	public void PosShakeAnimShakesAroundItsRestAndResetTakesANewRest()
	{
		var go = new GameObject("icon");
		go.SetActive(false);
		// The object is enabled only after use_real_time is off and the position is set, and the
		// assertions show that (1, 2, 3) is taken as the rest point.
		var shake = go.AddComponent<PosShakeAnim>();
		shake.use_real_time = false;
		go.transform.localPosition = new Vector3(1, 2, 3);
		go.SetActive(true);

		// The y values fit rest + 10·sin(2π·t) with a 1 s cycle: 2 + 10 = 12 at 0.25 s, 2 − 10 =
		// −8 at 0.75 s, and 2 again at 1 s.
		EngineHost.RunFrame(0.25f);
		Assert.Equal(12, go.transform.localPosition.y, 3);
		EngineHost.RunFrame(0.5f);
		Assert.Equal(-8, go.transform.localPosition.y, 3);
		EngineHost.RunFrame(0.25f);
		Assert.Equal(2, go.transform.localPosition.y, 3);

		go.transform.localPosition = new Vector3(5, 0, 0);
		// Reset takes the current position as the new rest point: x stays at 5 and y swings to 0 +
		// 10 at 0.25 s.
		shake.Reset();
		EngineHost.RunFrame(0.25f);
		Assert.Equal(5, go.transform.localPosition.x);
		Assert.Equal(10, go.transform.localPosition.y, 3);
	}

	[Fact]
	public void PosShakeAnimSavesAndLoadsItsSettings()
	{
		var a = new GameObject("a").AddComponent<PosShakeAnim>();
		a.offset = new Vector3(1, 2, 3);
		a.cycle = 0.5f;
		a.use_real_time = false;
		var ms = new MemoryStream();
		a.Save(null, new BinaryWriter(ms));
		// 17 bytes matches BinaryWriter's sizes for three floats of offset, one float for cycle
		// and one byte for the bool.
		Assert.Equal(17, ms.Length);

		var b = new GameObject("b").AddComponent<PosShakeAnim>();
		// Load reads from the start of the stream, so the stream is rewound after saving.
		ms.Position = 0;
		b.Load(null, new BinaryReader(ms));
		Assert.Equal(3, b.offset.z);
		Assert.Equal(0.5f, b.cycle);
		Assert.False(b.use_real_time);
	}
}
