/*
 * Tests for UI helper extensions: finding and creating components, path strings, pointer geometry,
 * inset and range maths, copies of UI objects, 2D raycasting, named coroutine tasks and alpha
 * fades. The geometry tests assume a 1280 by 720 screen, with anchored positions measured from its
 * centre. The task and fade tests step time through EngineHost.RunFrame and read values between
 * frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UIHelpersTests
{
	/// <summary>
	/// Creates a RectTransform with the given size and anchored position; with a null parent it
	/// sits at the root of the scene.
	/// </summary>
	static RectTransform Rect(string name, Transform parent, Vector2 size, Vector2 pos)
	{
		var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
		rt.SetParent(parent, false);
		rt.sizeDelta = size;
		rt.anchoredPosition = pos;
		return rt;
	}

	[Fact]
	public void ComponentsAreFoundOrMadeAndNodesNamedByPath()
	{
		StartTests.LoadScene();
		var canvas = Rect("Canvas", null, Vector2.one, Vector2.zero).gameObject;
		var btn = Rect("Btn", Rect("Panel", canvas.transform, Vector2.one, Vector2.zero), Vector2.one, Vector2.zero).gameObject;
		var g1 = canvas.GetOrCreateComponentInChild<CanvasGroup>("icon");
		Assert.Same(g1, canvas.GetOrCreateComponentInChild<CanvasGroup>("icon"));
		// Two children: Panel and the single icon created by the first call, which the second call
		// finds again.
		Assert.Equal(2, canvas.transform.childCount);
		Assert.IsType<RectTransform>(g1.transform);
		Assert.Equal("Canvas/Panel/Btn", btn.GetPath());
		// The unique key lists names from the leaf up to the root, each followed by a slash.
		Assert.Equal("Btn/Panel/Canvas/", btn.GetUniKeyByPath());
		Assert.Contains("    name:Btn, comps:RectTransform", ugui_ext.DumpGo(canvas));
	}

	[Fact]
	public void PointerPositionsFlipYAndHitTheRect()
	{
		StartTests.LoadScene();
		var rt = Rect("r", null, new Vector2(100, 100), new Vector2(500 - 640, 500 - 360));  // centred at (500,500) on screen
		// Y is flipped against the 720-pixel height: 80 becomes 640.
		Assert.Equal(new Vector2(20, 720 - 80), new PointerEventData(null) { position = new Vector2(20, 80) }.GetPositionYDown());
		// The rect covers 450 to 550 on both axes, so (520, 530) is inside and x = 600 is outside.
		Assert.True(new PointerEventData(null) { position = new Vector2(520, 530) }.IsInRect(rt));
		Assert.False(new PointerEventData(null) { position = new Vector2(600, 500) }.IsInRect(rt));
	}

	[Fact]
	public void InsetsRangesOffsetsAndColourKeysConvert()
	{
		StartTests.LoadScene();
		var rt = Rect("r", null, new Vector2(100, 50), new Vector2(50, -25));
		Assert.Equal(Vector2.zero, rt.GetInset());
		// The position is the current anchored position moved by the inset: 50 + 110 = 160 on x,
		// with y unchanged.
		Assert.Equal(new Vector2(160, -25), rt.GetPosByInset(new Vector2(110, 0)));
		// Ranges that only touch at 10 do not count as overlapping.
		Assert.False(new Range2(0, 10).ContainsAny(new Range2(10, 20)));
		Assert.True(new Range2(0, 10).ContainsAll(new Range2(0, 10)));
		var r = Range2.FromRect(new UnityEngine.Rect(0, 10, 5, 20), false, true);
		// With these flags the rect's y span 10 to 30 comes back negated, as -30 to -10.
		Assert.Equal((-30f, -10f), (r.min, r.max));
		var rc = new RectOffset(1, 2, 3, 4);
		rc.Extend(5, 6, false);
		// Top 3 + 5 = 8 and bottom 4 + 6 = 10.
		Assert.Equal((8, 10), (rc.top, rc.bottom));
		// The key packs r, g and b as 1 + 2 * 256 + 3 * 65536 = 197121; alpha is left out.
		Assert.Equal(197121u, new Color32(1, 2, 3, 9).GetColorKey());
	}

	[Fact]
	public void AChildIsInsideARectOnlyWithinItsErrorMargin()
	{
		StartTests.LoadScene();
		var root = Rect("root", null, new Vector2(100, 100), Vector2.zero);
		var inside = Rect("in", root, new Vector2(50, 50), new Vector2(20, 0));
		var edge = Rect("edge", root, new Vector2(50, 50), new Vector2(28, 0));  // 3 past the right side
		var far = Rect("far", root, new Vector2(50, 50), new Vector2(500, 0));
		var b = ugui_ext.CalculateRelativeRectTransformBounds(root, inside);
		// The child at x 20 with width 50 spans -5 to 45 within the root, and -25 to 25 on y.
		Assert.Equal(new Vector3(-5, -25, 0), b.min);
		Assert.Equal(new Vector3(45, 25, 0), b.max);
		Assert.True(ugui_ext.Contains(root, inside, 0));
		Assert.False(ugui_ext.Contains(root, edge, 0));
		// The edge child reaches 53, which passes with a margin of 0.1 but not 0; the far child
		// fails even with the margin.
		Assert.True(ugui_ext.Contains(root, edge, 0.1f));
		Assert.False(ugui_ext.Contains(root, far, 0.1f));
	}

	class Owner : MonoBehaviour, IExtraResourceOwner
	{
		public void CollectExtraResources(List<object> list) { list.Add("tex"); }
	}

	[Fact]
	public void ACopyIsShownBesideTheOriginalWithoutInputOrLayout()
	{
		StartTests.LoadScene();
		var parent = Rect("p", null, Vector2.one, Vector2.zero);
		Rect("first", parent, Vector2.one, Vector2.zero);
		var go = Rect("item", parent, new Vector2(30, 40), new Vector2(5, 6)).gameObject;
		go.AddComponent<UIState>();
		var child = Rect("icon", go.transform, Vector2.one, Vector2.zero).gameObject;
		child.AddComponent<Owner>();
		child.SetActive(false);

		var copy = go.CreateCopy();
		// The copy is placed just before the original, which moves from index 1 to 2.
		Assert.Equal(1, copy.transform.GetSiblingIndex());
		Assert.Equal(2, go.transform.GetSiblingIndex());
		Assert.Equal(new Vector2(5, 6), ((RectTransform)copy.transform).anchoredPosition);
		Assert.True(copy.GetComponent<UIState>().ignoreLayout);
		Assert.False(copy.GetComponent<CanvasGroup>().interactable);
		// The resource is collected even though the child that owns it is inactive.
		Assert.Equal(new object[] { "tex" }, copy.GetComponent<ObjRefBehaviour>().GetList());
	}

	class Clicked : MonoBehaviour, IPointerClickHandler
	{
		public int Count;
		public void OnPointerClick(PointerEventData eventData) { Count++; }
	}

	[Fact]
	public void APointerRaysThroughTheCameraOnto2DColliders()
	{
		StartTests.LoadScene();
		new GameObject("events").AddComponent<EventSystem>();
		var cam = new GameObject("cam");
		cam.transform.position = new Vector3(0, 0, -10);
		cam.AddComponent<Camera>().orthographic = true;
		var ray = cam.AddComponent<Physics2DRaycaster>();
		var box = new GameObject("box");
		box.AddComponent<BoxCollider2D>();
		var clicked = box.AddComponent<Clicked>();

		var hits = new List<RaycastResult>();
		var data = new PointerEventData(EventSystem.current) { position = new Vector2(640, 360) };
		ray.Raycast(data, hits);
		Assert.Single(hits);
		// Seen from z = -10, the box at the origin is hit at distance 10 at the screen centre.
		Assert.Equal((box, 10f, 0), (hits[0].gameObject, hits[0].distance, hits[0].index));
		Assert.Equal(new Vector3(0, 0, 0), data.worldPosition);

		// Click returns the object it hit and sends it one click.
		Assert.Equal(box, EventSystem.current.Click(new Vector2(640, 360)));
		Assert.Equal(1, clicked.Count);
		Assert.Null(EventSystem.current.Click(new Vector2(640, 360 + 200)));  // 200 px = 0.55 units up: off the unit box
		ray.enabled = false;
		// A disabled raycaster is taken out of the manager's list.
		Assert.DoesNotContain(ray, RaycasterManager.GetRaycasters());
	}

	/// <summary>
	/// An endless coroutine that appends its id once per step.
	/// </summary>
	IEnumerator Count(List<int> steps, int id)
	{
		for (;;) {
			steps.Add(id);
			yield return null;
		}
	}

	[Fact]
	public void NamedTasksRunEachFrameRestartByNameAndStopWhenDisabled()
	{
		StartTests.LoadScene();
		var go = new GameObject("tweened");
		var steps = new List<int>();
		go.Tween("a", Count(steps, 1));
		go.Tween("a", Count(steps, 2));  // the same name restarts the task
		go.Tween("b", Count(steps, 3));
		for (int i = 0; i < 3; i++) EngineHost.RunFrame(0.03f);
		// Task 1 never runs, because task 2 replaced it under the same name; each frame then steps
		// 2 and then 3.
		Assert.Equal(new[] { 2, 3, 2, 3, 2, 3 }, steps);

		go.GetComponent<MultipTaskBehaviour>().StopTask("b");
		EngineHost.RunFrame(0.03f);
		Assert.Equal(2, steps[steps.Count - 1]);
		go.GetComponent<MultipTaskBehaviour>().enabled = false;
		go.GetComponent<MultipTaskBehaviour>().enabled = true;
		int count = steps.Count;
		EngineHost.RunFrame(0.03f);
		Assert.Equal(count, steps.Count);  // disabling stopped them for good

		var single = go.AddComponent<SingleTaskBehaviour>();
		single.StartTask(Count(steps, 4));
		single.StartTask(Count(steps, 5));
		EngineHost.RunFrame(0.03f);
		Assert.Equal(5, steps[steps.Count - 1]);
		// The second StartTask replaces the first, so one frame adds a single step, from task 5.
		Assert.Equal(count + 1, steps.Count);
	}

	[Fact]
	public void AlphaFadesLerpOverTimeAndLandOnTheTarget()
	{
		StartTests.LoadScene();
		var go = new GameObject("faded");
		var group = go.AddComponent<CanvasGroup>();
		go.Tween("fade", group.ChangeAlpha(0.5f, 1, false));
		EngineHost.RunFrame(0.25f);  // the first step starts the clock
		EngineHost.RunFrame(0.25f);
		// The fade runs from 1 to 0.5 over 1 second; after 0.25 seconds alpha is 1 - 0.5 * 0.25 =
		// 0.875.
		Assert.Equal(0.875f, group.alpha, 4);
		EngineHost.RunFrame(1f);
		// A frame past the duration leaves alpha exactly on the target.
		Assert.Equal(0.5f, group.alpha, 4);

		go.Tween("fade", group.ChangeAlpha(true, 1));
		EngineHost.RunFrame(0.5f);
		// The fade-in starts from 0 and keeps the group non-interactive until it ends.
		Assert.Equal((0f, false), (group.alpha, group.interactable));
		EngineHost.RunFrame(1f);
		Assert.Equal((1f, true), (group.alpha, group.interactable));

		var cr = go.AddComponent<CanvasRenderer>();
		go.Tween("fade", cr.ChangeAlpha(0.2f, 1f, 2f, false));
		EngineHost.RunFrame(1f);
		EngineHost.RunFrame(1f);
		// Going from 0.2 to 1 over 2 seconds, one second in gives 0.2 + 0.8 * 0.5 = 0.6.
		Assert.Equal(0.6f, cr.GetAlpha(), 4);
	}
}
