/*
 * Tests for the belnotix components, each building a small scene, stepping it with
 * EngineHost.RunFrame and checking the outcome. The spline tests build a parent with named
 * children through Path3 and compare the sampled nodes with hand-computed Catmull-Rom positions.
 * The camera tests attach effects to Camera objects and check what a render blits or which
 * handlers it raises. Every test except the weather-preset one calls Reset before building
 * anything, and the static event subscription is removed in a finally block so no later test sees
 * the handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using belnotix;
using scenario;
using UnityEngine;
using Xunit;

// 001_belnotix: spline paths, the grayscale image effect, weather presets, trigger collection, render broadcast.
public class BelnotixTests
{
	static void Reset() { EngineHost.Reset(Path.GetTempPath(), Path.GetTempPath(), false); }

	/// <summary>
	/// Builds a root with one child per name, created in argument order, so a caller can pass the
	/// names unsorted; A, B and C are placed at x = 0, 10 and 20, and any other name throws
	/// KeyNotFoundException from the lookup.
	/// </summary>
	static GameObject Path3(params string[] names)
	{
		var root = new GameObject("path");
		var pos = new Dictionary<string, Vector3> { { "A", new Vector3(0, 0, 0) }, { "B", new Vector3(10, 0, 0) }, { "C", new Vector3(20, 0, 0) } };
		foreach (var n in names)
			new GameObject(n).transform.SetParent(root.transform, false);
		foreach (Transform t in root.transform) t.position = pos[t.name];
		return root;
	}

	[Fact]
	public void SplineBuilderWalksACatmullRomPathThroughTheChildrenSortedByName()
	{
		Reset();
		// The children are created as C, A, B, but the expected x values below come out in A, B, C
		// order, so the builder sorts the children by name.
		var root = Path3("C", "A", "B");
		float s = (float)Math.Sin(Math.PI / 4), c = (float)Math.Cos(Math.PI / 4);
		root.transform.FindChild("B").rotation = new Quaternion(0, s, 0, c); // 90 degrees about y

		var nodes = SplineBuilder.BuildAll(root, 5, false);

		// The step of 5 splits each 10-long segment in two, giving nodes at t = 0, 0.5 and 1, so B
		// appears twice. At t = 0.5 on A to B, with A repeated as the point before it and C after
		// it, Catmull-Rom gives 0.5 * (10 * 0.5 + 20 * 0.25 - 10 * 0.125) = 4.375; B to C, with C
		// repeated, gives 15.625.
		Assert.Equal(new[] { 0f, 4.375f, 10f, 10f, 15.625f, 20f }, nodes.Select(n => (float)Math.Round(n.pos.x, 3)));
		// Only the first node of each segment is a key, so the final node at C is not marked.
		Assert.Equal(new[] { true, false, false, true, false, false }, nodes.Select(n => n.is_key));
		var half = nodes[1].rot; // halfway from A to B: 45 degrees
		// A 45-degree turn about y has a quaternion with y = sin(π/8) and w = cos(π/8), because a
		// quaternion uses half the angle.
		Assert.Equal(Math.Sin(Math.PI / 8), half.y, 4);
		Assert.Equal(Math.Cos(Math.PI / 8), half.w, 4);
	}

	[Fact]
	public void SplinePathsNeedTwoNodesLoopBackAndStepByTimeInBuildPath()
	{
		Reset();
		// A single child is not a path, so both entry points return null rather than an empty
		// result.
		Assert.Null(SplineBuilder.BuildAll(Path3("A"), 5, false));
		Assert.Null(SplineBuilder.BuildPath(Path3("A"), 5, false));

		// With looping on, a third segment from C back to A closes the path, so the last node is
		// at x = 0 and there are three key nodes instead of two.
		var loop = SplineBuilder.BuildAll(Path3("A", "B", "C"), 5, true);
		Assert.Equal(0f, loop.Last().pos.x, 3);
		Assert.Equal(3, loop.Count(n => n.is_key));

		// BuildPath scales its step by the frame time, so in a 0.5 s frame a step of 4 covers the
		// same distance as BuildAll's step of 2, and the first five enumerated nodes match.
		EngineHost.RunFrame(0.5f);
		var timed = SplineBuilder.BuildPath(Path3("A", "B", "C"), 4, false); // 4 * 0.5 per step
		var byDistance = SplineBuilder.BuildAll(Path3("A", "B", "C"), 2, false);
		for (int i = 0; i < 5; i++)
		{
			Assert.True(timed.MoveNext());
			Assert.Equal(byDistance[i].pos.x, timed.Current.pos.x, 4);
		}
	}

	[Fact]
	public void CameraBlankBlitsTheCameraImageThroughItsClampedGrayscaleMaterial()
	{
		Reset();
		var go = new GameObject("cam", typeof(Camera));
		var target = new RenderTexture(64, 32, 0, RenderTextureFormat.ARGB32);
		go.GetComponent<Camera>().targetTexture = target;
		var blank = go.AddComponent<CameraBlank>();
		// Out-of-range amounts are clamped, so 1.7 reaches the material's _LuminosityAmount as 1.
		blank.grayScaleAmount = 1.7f;

		EngineHost.RunFrame(0.1f);

		// After one frame the camera renders through the effect, which blits the camera image into
		// the target with its own material; the source has the target's 64-pixel width.
		Assert.Same(blank.material, target.blitMaterial);
		Assert.Equal(1f, blank.material.GetFloat("_LuminosityAmount"));
		Assert.Equal("Custom/imageTest", blank.material.shader.name);
		Assert.Equal(HideFlags.HideAndDontSave, blank.material.hideFlags);
		Assert.Equal(64, target.blitSource.width);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void CameraBlankCopiesUnchangedInARenderBeforeStartAndRemakesItsMaterialAfterDisable()
	{
		Reset();
		var go = new GameObject("cam", typeof(Camera));
		var cam = go.GetComponent<Camera>();
		cam.targetTexture = new RenderTexture(8, 8, 0, RenderTextureFormat.ARGB32);
		var blank = go.AddComponent<CameraBlank>();
		cam.Render(); // before Start has looked the shader up
		// Without a material yet, the render still copies the image across: a blit source is set,
		// but no material is used.
		Assert.NotNull(cam.targetTexture.blitSource);
		Assert.Null(cam.targetTexture.blitMaterial);

		EngineHost.RunFrame(0.1f);
		var first = blank.material;
		// Disabling destroys the material, so the old reference compares false as a destroyed
		// Unity object, and reading material again gives a different instance.
		blank.enabled = false;
		Assert.False(first);
		Assert.NotSame(first, blank.material);
	}

	[Fact]
	public void WeatherPresetCopiesAreDeepAndMasksMirrorTheTypes()
	{
		var seed = new SceneWeatherItem { type = WeatherType.Snow, hour = 5, fog_mode = FogMode.Linear, ext_floats = new[] { 1f, 2f },
			ext_colors = new[] { new Color(0, 0, 1) }, sun_light_tex = new SunLightTexItem(), bonfire_tex_range = 3 };
		var dst = new SceneWeatherItem();
		dst.CopyFrom(seed);
		// Changing the seed's array after the copy must not reach dst, which shows that the arrays
		// were copied rather than shared.
		seed.ext_floats[0] = 9;

		Assert.Equal(5, dst.hour);
		Assert.Equal(WeatherType.Snow, dst.type);
		Assert.Equal(3, dst.bonfire_tex_range);
		Assert.Equal(new[] { 1f, 2f }, dst.ext_floats);
		Assert.Equal(1f, dst.ext_colors[0].b);
		Assert.NotSame(seed.sun_light_tex, dst.sun_light_tex);
		Assert.Throws<NullReferenceException>(() => dst.CopyFrom(new SceneWeatherItem())); // arrays built in code are null

		var moon = new MoonConfigItem();
		moon.CopyFrom(new MoonConfigItem { day = 14, tex_order_by = 2 });
		Assert.Equal((14, 2), (moon.day, moon.tex_order_by));
		// Each mask is a single bit (1, 2, 4, 8), one per weather type, and COUNT equals the
		// number of types.
		Assert.Equal(new[] { 1, 2, 4, 8 }, new[] { WeatherTypeMask.Sunny, WeatherTypeMask.Cloudy, WeatherTypeMask.Rain, WeatherTypeMask.Snow }.Select(m => (int)m));
		Assert.Equal(4, (int)WeatherType.COUNT);
	}

	static BoxCollider Box(string name, Vector3 pos, bool trigger = false)
	{
		var go = new GameObject(name);
		go.transform.position = pos;
		var box = go.AddComponent<BoxCollider>();
		box.isTrigger = trigger;
		return box;
	}

	[Fact]
	public void BoxBehaviourHoldsTheCollidersInsideItsTriggerEachPhysicsStep()
	{
		Reset();
		// The trigger spans -2 to 2 on each axis: a is inside, b's centre sits on the x face at -2
		// and still counts, and far is well outside.
		var trigger = Box("box", Vector3.zero, true);
		trigger.size = new Vector3(4, 4, 4);
		var box = trigger.gameObject.AddComponent<BoxBehaviour>();
		var a = Box("a", new Vector3(1, 0, 0));
		var b = Box("b", new Vector3(-2, 1, 0));
		var far = Box("far", new Vector3(9, 0, 0));
		// Nothing is collected before the first physics step.
		Assert.False(box.HasUpdate);

		EngineHost.RunFrame(0.02f);
		Assert.True(box.HasUpdate);
		// The list holds only the colliders that overlap the trigger, not the trigger itself; here
		// they come in the order a, then b.
		Assert.Equal(new Collider[] { a, b }, box.GetCurrentList());

		// Each physics step rebuilds the list, so moving b away drops it on the next frame.
		b.transform.position = new Vector3(0, 9, 0);
		EngineHost.RunFrame(0.02f);
		Assert.Equal(new Collider[] { a }, box.GetCurrentList());
	}

	[Fact]
	public void CameraAlphaEffectRaisesItsStaticEventOnEachRenderOfItsCamera()
	{
		Reset();
		var heard = new List<CameraAlphaEffect>();
		Action<CameraAlphaEffect> h = heard.Add;
		// The event is static, so the handler is removed in finally to keep later tests from
		// adding to this list.
		CameraAlphaEffect.OnPostRenderEvent += h;
		try
		{
			var e1 = new GameObject("c1").AddComponent<CameraAlphaEffect>();
			var e2 = new GameObject("c2").AddComponent<CameraAlphaEffect>();
			// Adding the effect brings its own Camera.
			Assert.NotNull(e1.GetComponent<Camera>());
			// Cameras render in depth order, so e2 at -1 is heard before e1.
			e2.GetComponent<Camera>().depth = -1;
			EngineHost.RunFrame(0.1f);
			Assert.Equal(new[] { e2, e1 }, heard);

			// A disabled camera does not render, so on the next frame only e2 raises the event.
			e1.GetComponent<Camera>().enabled = false;
			EngineHost.RunFrame(0.1f);
			Assert.Equal(new[] { e2, e1, e2 }, heard);
		}
		finally { CameraAlphaEffect.OnPostRenderEvent -= h; }
	}
}
