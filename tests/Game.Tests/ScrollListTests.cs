/*
 * Builds small UI trees from RectTransforms, each with a UIState, and drives them the way the
 * engine does. Pointer and wheel events go through ExecuteEvents.ExecuteHierarchy from an item up
 * to its ScrollRect, time advances in frames of DT, and layout groups settle through
 * CanvasUpdateRegistry.PerformUpdate. Most tests use one 400x400 view over 1000 units of content,
 * so the content's anchoredPosition.y scrolls from 0 to 600. Broadcasts records the UI events a
 * step sends. Io saves, loads and creates rows for List, which each list test saves with a
 * template row and loads back before use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// ScrollRect, the damped layout groups with their modifiers, and List, driven as the engine and the event system drive them.
public class ScrollListTests
{
	const float DT = 1 / 30f; // the game's frame rate (Application.targetFrameRate)

	static RectTransform Rect(string name, Transform parent, Vector2 size, Vector2 anchor, Vector2 pivot)
	{
		var go = new GameObject(name, typeof(RectTransform));
		var rt = (RectTransform)go.transform;
		// false keeps the local values, so the anchors and size set below are relative to the
		// parent.
		rt.SetParent(parent, false);
		rt.anchorMin = rt.anchorMax = anchor;
		rt.pivot = pivot;
		rt.sizeDelta = size;
		// Every element gets a UIState: Rows reads its data and MakeList sets useContentSize on
		// it.
		go.AddComponent<UIState>();
		return rt;
	}

	// A 400x400 view at the screen centre scrolling a 400x1000 content pinned at its top; items 400x100 at y -100*i.
	static ScrollRect View(int items = 10, Action<ScrollRect> setup = null)
	{
		StartTests.LoadScene();
		var view = Rect("view", null, new Vector2(400, 400), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
		// The view stays inactive until the ScrollRect has its content and settings, so it is
		// enabled only once they are in place; one frame then settles it.
		view.gameObject.SetActive(false);
		var content = Rect("content", view, new Vector2(400, 1000), new Vector2(0.5f, 1), new Vector2(0.5f, 1));
		for (int i = 0; i < items; i++)
			Rect("item" + i, content, new Vector2(400, 100), new Vector2(0.5f, 1), new Vector2(0.5f, 1)).anchoredPosition = new Vector2(0, -100 * i);
		var sr = view.gameObject.AddComponent<ScrollRect>();
		sr.content = content;
		sr.horizontal = false;
		if (setup != null) setup(sr);
		view.gameObject.SetActive(true);
		EngineHost.RunFrame(DT);
		return sr;
	}

	// The pointer as the event system hands it over: pressed at the view's centre, then moved by dy.
	class Finger
	{
		readonly GameObject target;
		readonly PointerEventData data = new PointerEventData(null) { button = PointerEventData.InputButton.Left, position = new Vector2(640, 360) };
		public Finger(ScrollRect sr, PointerEventData.DragFlags flags = PointerEventData.DragFlags.Vertical)
		{
			// Events start at the first item and bubble up to the ScrollRect, as when a row is
			// pressed; the drag flags name the direction the drag was recognised in.
			target = sr.content.GetChild(0).gameObject;
			data.drag_flags = flags;
			// The potential-drag step comes before BeginDrag, in the order the event system sends
			// them.
			ExecuteEvents.ExecuteHierarchy<IInitializePotentialDragHandler>(target, data, (h, d) => h.OnInitializePotentialDrag((PointerEventData)d));
			ExecuteEvents.ExecuteHierarchy<IBeginDragHandler>(target, data, (h, d) => h.OnBeginDrag((PointerEventData)d));
		}
		public Finger To(float dy, int frames = 1)
		{
			// dy is measured from the press point, not from the last move, so To(20).To(40) moves
			// 20 units each time; the frames after each drag let the ScrollRect see the motion
			// over time.
			data.position = new Vector2(640, 360 + dy);
			ExecuteEvents.ExecuteHierarchy<IDragHandler>(target, data, (h, d) => h.OnDrag((PointerEventData)d));
			AnimTests.Frames(frames, DT);
			return this;
		}
		public void Up() { ExecuteEvents.ExecuteHierarchy<IEndDragHandler>(target, data, (h, d) => h.OnEndDrag((PointerEventData)d)); }
	}

	static float Y(ScrollRect sr) { return sr.content.anchoredPosition.y; }

	// The broadcasts a test's code sends, as "type" or "type data".
	static List<string> Broadcasts(Action run)
	{
		var seen = new List<string>();
		// A broadcast whose data has a non-null data field is recorded with it, so an edge event
		// reads "ScrollReachEdge Up".
		UIBehaviour.BroadcastEventHandler spy = (s, type, d) => seen.Add(d != null && d.data != null ? type + " " + d.data : type);
		UIBehaviour.BordcastEvent += spy;
		// The event is static, so the spy is removed in finally and records nothing in later
		// tests.
		try { run(); } finally { UIBehaviour.BordcastEvent -= spy; }
		return seen;
	}

	[Fact]
	public void ADragFollowsThePointerRubberBandsPastTheTopAndSpringsBackWithOneStopAndOneEdge()
	{
		var sr = View();
		var values = new List<Vector2>();
		sr.onValueChanged.AddListener(values.Add);
		new Finger(sr).To(100).Up();
		// Inside the range the content follows the pointer exactly; the normalized value is 1 -
		// 100/600 = 0.8333.
		Assert.Equal(100, Y(sr));
		Assert.Equal(0.8333f, values[0].y, 3);

		// Back to the top with no leftover velocity before the next drag.
		sr.content.anchoredPosition = Vector2.zero;
		sr.StopMovement();
		AnimTests.Frames(1, DT);
		var seen = Broadcasts(() => {
			var f = new Finger(sr).To(-100);
			// Past the top the content lags behind the pointer: 100 units down give only about 48
			// of overshoot.
			Assert.Equal(-48.35f, Y(sr), 2);
			f.Up();
			AnimTests.Frames(60, DT);
		});
		Assert.Equal(0, Y(sr));
		// The edge event may repeat during the spring back, hence Distinct, but the stop is sent
		// exactly once.
		Assert.Equal(new[] { "ScrollReachEdge Up", "ScrollStop" }, seen.Distinct().ToArray());
		Assert.Single(seen, "ScrollStop");

		sr.movementType = ScrollRect.MovementType.Clamped;
		// Clamped allows no overshoot, and a horizontal drag on this vertical-only view moves
		// nothing.
		new Finger(sr).To(-100).Up();
		Assert.Equal(0, Y(sr));
		new Finger(sr, PointerEventData.DragFlags.Horizontal).To(100).Up();
		Assert.Equal(0, Y(sr));
	}

	[Fact]
	public void AfterAFlingTheContentGlidesOnSlowingDownAndStopsAtTheBottomEdge()
	{
		var sr = View();
		// Each step adds 20 units in one 1/30 s frame, about 600 units per second, so the release
		// leaves a speed above 100.
		new Finger(sr).To(20).To(40).To(60).To(80).Up();
		Assert.True(sr.velocity.y > 100);
		AnimTests.Frames(1, DT);
		float y1 = Y(sr), v1 = sr.velocity.y;
		AnimTests.Frames(5, DT);
		// Five frames later the content has gone further while slowing down.
		Assert.True(Y(sr) > y1 && sr.velocity.y < v1);
		AnimTests.Frames(600, DT);
		Assert.Equal(0, sr.velocity.y);
		// After 20 s it has stopped between the release point and the bottom.
		Assert.InRange(Y(sr), 80, 600);

		// Steps of 200 per frame fling it into the end, where it rests exactly at 600, the bottom
		// of the range.
		new Finger(sr).To(100).To(300).To(500).To(700).Up();
		AnimTests.Frames(600, DT);
		Assert.Equal(600, Y(sr));
		Assert.True(sr.IsAtBottom);
	}

	[Fact]
	public void TheWheelScrollsByItsSensitivityAndTheClampedViewStopsAtTheTop()
	{
		var sr = View(10, s => s.scrollSensitivity = 20);
		var wheel = new PointerEventData(null) { scrollDelta = new Vector2(0, -3) };
		// A wheel delta of -3 at sensitivity 20 moves the content up 60.
		ExecuteEvents.ExecuteHierarchy<IScrollHandler>(sr.content.gameObject, wheel, (h, d) => h.OnScroll((PointerEventData)d));
		Assert.Equal(60, Y(sr));

		sr.content.anchoredPosition = Vector2.zero;
		wheel.scrollDelta = new Vector2(0, 3);
		sr.OnScroll(wheel);
		// The other way the wheel goes past the top to -60 when elastic, then springs back;
		// clamped, it stays at 0.
		Assert.Equal(-60, Y(sr));
		AnimTests.Frames(60, DT);
		Assert.Equal(0, Y(sr));
		sr.movementType = ScrollRect.MovementType.Clamped;
		sr.OnScroll(wheel);
		Assert.Equal(0, Y(sr));
	}

	[Fact]
	public void TheNormalizedPositionAndTheScrollbarFollowEachOther()
	{
		Scrollbar bar = null;
		var sr = View(10, s => bar = s.verticalScrollbar = s.gameObject.AddComponent<Scrollbar>());
		// 0 is the bottom, Y 600; 0.5 is halfway, Y 300; and the property reads back the value
		// set.
		sr.verticalNormalizedPosition = 0;
		Assert.Equal(600, Y(sr));
		sr.verticalNormalizedPosition = 0.5f;
		Assert.Equal(300, Y(sr));
		Assert.Equal(0.5f, sr.verticalNormalizedPosition);

		// Setting the bar moves the content: 0.25 gives (1 - 0.25) * 600 = 450.
		bar.value = 0.25f;
		Assert.Equal(450, Y(sr));
		sr.content.anchoredPosition = new Vector2(0, 150);
		AnimTests.Frames(1, DT);
		// Moving the content updates the bar on the next frame: size 400/1000 = 0.4 and value 1 -
		// 150/600 = 0.75.
		Assert.Equal(0.4f, bar.size, 3);
		Assert.Equal(0.75f, bar.value, 3);
	}

	[Fact]
	public void MoveToBringsAnItemIntoViewOrCentresItAndGoesToTheFirstOrLast()
	{
		var sr = View();
		var seen = Broadcasts(() => {
			// Item 5 spans y -500 to -600; bringing it into view lines its bottom up with the
			// view's, so Y = 600 - 400 = 200, reached after one frame, with IsMoveTo cleared a
			// frame later and one ScrollStop sent.
			sr.MoveToTarget(sr.content.GetChild(5).gameObject, false, false);
			AnimTests.Frames(1, DT);
			Assert.Equal(200, Y(sr));
			Assert.True(sr.IsMoveTo);
			AnimTests.Frames(1, DT);
		});
		Assert.False(sr.IsMoveTo);
		Assert.Equal(new[] { "ScrollStop" }, seen);

		// With both flags set, the item's centre, -550, ends at the view's centre after the
		// animation: 550 - 200 = 350.
		sr.MoveToTarget(sr.content.GetChild(5).gameObject, true, true);
		AnimTests.Frames(120, DT);
		Assert.Equal(350, Y(sr));
		// Item 9 ends at the bottom of the range, 600, at once and without frames.
		sr.MoveToTargetNow(sr.content.GetChild(9).gameObject, false, true);
		Assert.Equal(600, Y(sr));
		sr.MoveToFirst(true);
		AnimTests.Frames(120, DT);
		Assert.Equal(0, Y(sr));
		sr.MoveToLast(false);
		AnimTests.Frames(3, DT);
		Assert.Equal(600, Y(sr));
		sr.MoveToLast(false); // already there: nothing moves, and the move-to still ends
		AnimTests.Frames(1, DT);
		Assert.False(sr.IsMoveTo);
	}

	[Fact]
	public void AfterReleaseTheViewSnapsToTheNearestItem()
	{
		// With inertia off the release starts only the snap.
		var sr = View(10, s => { s.itemSnapType = ScrollRect.ItemSnapType.Center; s.inertia = false; });
		// Without a release nothing snaps, though the view's centre, 200, lies between two item
		// centres.
		AnimTests.Frames(10, DT);
		Assert.Equal(0, Y(sr));
		// Released at Y 130 the view's centre is at 330; the nearest item centre is item 3's at
		// 350, so the content ends at 150.
		new Finger(sr).To(130).Up();
		AnimTests.Frames(120, DT);
		Assert.Equal(150, Y(sr));

		sr.itemSnapType = ScrollRect.ItemSnapType.LeftOrBottom;
		// From 150 a drag of -20 leaves the view's bottom at 530; the nearest item bottom is 500,
		// so Y ends at 100.
		new Finger(sr).To(-20).Up();
		AnimTests.Frames(120, DT);
		Assert.Equal(100, Y(sr));
	}

	static ScrollRect ToggleView(ScrollRect.MoveToSelection mode)
	{
		return View(10, s => {
			// All items share one ToggleGroup, whose selection the view follows.
			var group = s.content.gameObject.AddComponent<ToggleGroup>();
			foreach (Transform t in s.content)
				t.gameObject.AddComponent<Toggle>().group = group;
			s.moveToSelection = mode;
		});
	}

	[Fact]
	public void TheViewFollowsTheSelectionAndCanSelectTheItemAtItsCentre()
	{
		var sr = ToggleView(ScrollRect.MoveToSelection.Center);
		// Turning item 7 on centres it: its centre 750 minus half the view, 200, gives 550.
		sr.content.GetChild(7).GetComponent<Toggle>().isOn = true;
		AnimTests.Frames(120, DT);
		Assert.Equal(550, Y(sr));

		sr = ToggleView(ScrollRect.MoveToSelection.CenterAndAutoSelect);
		sr.inertia = false;
		// Released at 250 the view's centre is at 450, item 4's centre, so that item is selected
		// and the group holds it alone.
		new Finger(sr).To(250).Up();
		AnimTests.Frames(120, DT);
		Assert.True(sr.content.GetChild(4).GetComponent<Toggle>().isOn);
		Assert.Equal(new[] { "item4" }, sr.content.GetComponent<ToggleGroup>().GetSelectedItemList().Select(t => t.name));
	}

	[Fact]
	public void EdgeAndGeometryQueriesKeepATenUnitMargin()
	{
		var sr = View();
		// The range ends at 600, but 590 already counts as the bottom and 589 does not: a margin
		// of ten units.
		sr.content.anchoredPosition = new Vector2(0, 590);
		AnimTests.Frames(1, DT);
		Assert.True(sr.IsAtBottom);
		Assert.False(sr.IsAtTop);
		sr.content.anchoredPosition = new Vector2(0, 589);
		AnimTests.Frames(1, DT);
		Assert.False(sr.IsAtBottom);
		sr.content.anchoredPosition = new Vector2(0, 100);
		// At Y 100 the view covers content y -100 to -500, so item 2 (-200 to -300) is visible and
		// item 8 (-800 to -900) is not.
		var rc = sr.GetViewRectInContent();
		Assert.Equal(new Rect(0, -500, 400, 400), rc);
		Assert.True(sr.IsTargetVisible(sr.content.GetChild(2).gameObject, 0));
		Assert.False(sr.IsTargetVisible(sr.content.GetChild(8).gameObject, 0));
		Bounds view, content;
		// In the view's space the view starts at -200, and the content's top is 100 above the
		// view's top of 200.
		sr.GetBounds(out view, out content, true);
		Assert.Equal(new Vector3(-200, -200, 0), view.min);
		Assert.Equal(new Vector3(200, 300, 0), content.max);
	}

	[Fact]
	public void AnIndicatorShowsOnlyWhileTheViewCanStillMoveThatWay()
	{
		var sr = View();
		var arrow = Rect("arrow", null, new Vector2(20, 20), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f)).gameObject;
		arrow.SetActive(false);
		arrow.AddComponent<Image>();
		var button = arrow.AddComponent<Button>();
		var ms = arrow.AddComponent<ScrollRectMoveState>();
		// The component's private fields are set by reflection: it watches this ScrollRect for
		// room to move down.
		GraphicsTests.Set(ms, "m_ScrollRect", sr);
		GraphicsTests.Set(ms, "m_Dir", MoveDirection.Down);
		arrow.SetActive(true);
		// Before a frame has run the arrow is hidden.
		Assert.Equal(0, arrow.GetComponent<CanvasRenderer>().GetAlpha());
		AnimTests.Frames(1, DT);
		// At Y 0 the content can still go down, so the arrow shows and can be pressed; at 600 it
		// cannot, and the arrow hides again.
		Assert.True(button.interactable);
		Assert.Equal(1, arrow.GetComponent<CanvasRenderer>().GetAlpha());
		sr.content.anchoredPosition = new Vector2(0, 600);
		AnimTests.Frames(1, DT);
		Assert.False(button.interactable);
		Assert.Equal(0, arrow.GetComponent<CanvasRenderer>().GetAlpha());
	}

	// A 400x100 row with a damped horizontal group: padding 5, spacing 10, three 100x50 children anchored at its top-left.
	static DampHorizontalOrVerticalLayoutGroup Row(float elasticity)
	{
		StartTests.LoadScene();
		var row = Rect("row", null, new Vector2(400, 100), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
		for (int i = 0; i < 3; i++)
			Rect("c" + i, row, new Vector2(100, 50), new Vector2(0, 1), new Vector2(0.5f, 0.5f));
		// The group is added while the row is inactive, so its settings are in place before it
		// first lays out.
		row.gameObject.SetActive(false);
		var g = row.gameObject.AddComponent<DampHorizontalLayoutGroup>();
		g.padding = new RectOffset(5, 5, 5, 5);
		g.spacing = 10;
		g.elasticity = elasticity;
		row.gameObject.SetActive(true);
		// Runs the layout pass at once, so the first positions can be read without a frame.
		CanvasUpdateRegistry.instance.PerformUpdate();
		return g;
	}

	static Vector2 Pos(Component g, int i) { return ((RectTransform)g.transform.GetChild(i)).anchoredPosition; }

	[Fact]
	public void TheDampedGroupPlacesChildrenByPaddingAndSpacingThenGlidesThemToNewSlotsAndHidesOne()
	{
		var g = Row(0.1f);
		// x: padding 5 plus half a width of 50 gives 55, then each next child 110 further (100
		// wide plus 10 spacing); y: padding 5 plus half of 50 gives -30 from the top-left anchor.
		Assert.Equal(new[] { new Vector2(55, -30), new Vector2(165, -30), new Vector2(275, -30) }, new[] { Pos(g, 0), Pos(g, 1), Pos(g, 2) });

		g.spacing = 20;
		CanvasUpdateRegistry.instance.PerformUpdate();
		// With spacing 20 the slots move to 175 and 295, but the layout pass alone leaves child 1
		// at 165: with elasticity 0.1 children glide to their slots over frames.
		Assert.Equal(new Vector2(165, -30), Pos(g, 1));
		AnimTests.Frames(1, DT);
		Assert.InRange(Pos(g, 2).x, 276, 294);
		AnimTests.Frames(30, DT);
		Assert.InRange(Pos(g, 2).x, 294, 296);
		// Child 0's slot did not change, so its error is zero.
		Assert.Equal(new Vector2(0, 0), g.GetLayoutPosError((RectTransform)g.transform.GetChild(0)));

		var c1 = g.transform.GetChild(1).gameObject;
		// Hiding child 1 makes it inactive and child 2 glides into its slot at 175; showing it
		// again sends child 2 back to 295.
		g.HideItem(c1);
		CanvasUpdateRegistry.instance.PerformUpdate();
		AnimTests.Frames(30, DT);
		Assert.False(c1.activeSelf);
		Assert.InRange(Pos(g, 2).x, 174, 176);
		g.ShowItem(c1);
		CanvasUpdateRegistry.instance.PerformUpdate();
		AnimTests.Frames(30, DT);
		Assert.True(c1.activeSelf);
		Assert.InRange(Pos(g, 2).x, 294, 296);
	}

	[Fact]
	public void WithoutElasticityChildrenSnapAndAHiddenChildStillGoesAway()
	{
		var g = Row(0);
		var c1 = g.transform.GetChild(1).gameObject;
		// With elasticity 0 child 2 jumps to the freed slot, 165, in the same layout pass, and
		// with true as the second argument child 1 is destroyed within two frames.
		g.HideItem(c1, true);
		CanvasUpdateRegistry.instance.PerformUpdate();
		Assert.Equal(new Vector2(165, -30), Pos(g, 2));
		AnimTests.Frames(2, DT);
		// Comparing with null also matches a destroyed object, through the engine's equality.
		Assert.True(c1 == null);
	}

	static Vector3 Target(Component g, int i) { return ((RectTransform)g.transform.GetChild(i)).anchoredPosition3D; }
	static Vector3 Scale(Component g, int i) { return g.transform.GetChild(i).localScale; }

	[Fact]
	public void APolygonModifierPutsTheItemsEvenlyOnACircle()
	{
		var g = Row(0);
		// The modifier puts the three items 120 degrees apart on a circle of radius 100: (0, 100),
		// (-86.6, -50), (86.6, -50).
		var m = g.gameObject.AddComponent<PolygonLayoutModifier>();
		CanvasUpdateRegistry.instance.PerformUpdate();
		Assert.Equal(0, Target(g, 0).x, 3);
		Assert.Equal(100, Target(g, 0).y, 3);
		Assert.Equal(-86.6f, Target(g, 1).x, 1);
		Assert.Equal(-50f, Target(g, 1).y, 1);
		Assert.Equal(86.6f, Target(g, 2).x, 1);
		GraphicsTests.Set(m, "m_Clockwise", true);
		// Clockwise reverses the order, and ReApplyModifier applies it without a new layout pass.
		g.ReApplyModifier();
		Assert.Equal(86.6f, Target(g, 1).x, 1);
	}

	/// <summary>
	/// Tangents equal to the slope make a straight line from v0 at 0 to v1 at 1; Line(0.5f, 1.5f)
	/// gives 1.25 at 0.75.
	/// </summary>
	static AnimationCurve Line(float v0, float v1) { return new AnimationCurve(new Keyframe(0, v0, v1 - v0, v1 - v0), new Keyframe(1, v1, v1 - v0, v1 - v0)); }

	// A horizontal damped row (pivot at its top-left, padding left 150) as the content of the 400x400 view: item i's centre is at
	// x 200 + 110i in the row, and the view spans x 0..400 of it.
	static DampHorizontalOrVerticalLayoutGroup Carousel<T>(Action<T> setup) where T : Component
	{
		// No items: the row made below becomes the view's content.
		var sr = View(0, s => { s.horizontal = true; s.vertical = false; });
		var row = sr.content;
		row.anchorMin = row.anchorMax = row.pivot = new Vector2(0, 1);
		row.sizeDelta = new Vector2(1000, 100);
		for (int i = 0; i < 3; i++)
			Rect("c" + i, row, new Vector2(100, 50), new Vector2(0, 1), new Vector2(0.5f, 0.5f));
		row.gameObject.SetActive(false);
		var g = row.gameObject.AddComponent<DampHorizontalLayoutGroup>();
		g.padding = new RectOffset(150, 0, 0, 0);
		g.spacing = 10;
		g.elasticity = 0;
		// The modifier is added while the row is inactive and set up before the first layout pass.
		var m = row.gameObject.AddComponent<T>();
		GraphicsTests.Set(m, "m_ScrollRect", sr);
		setup(m);
		row.gameObject.SetActive(true);
		CanvasUpdateRegistry.instance.PerformUpdate();
		return g;
	}

	[Fact]
	public void ModifiersShapeTheItemsByWhereTheySitInTheView()
	{
		var g = Carousel<ScaleLayoutModifier>(m => m.Curve = Line(0.5f, 1.5f));
		// The scale follows the item's x over the view's 400 width: item 0 at 200 takes the curve
		// at 0.5, giving 1; item 1 at 310 takes it at 0.775, giving 1.275; item 2 at 420 is past
		// the end and keeps 1.5.
		Assert.Equal(new Vector3(1, 1, 1), Scale(g, 0));
		Assert.Equal(new Vector3(1.275f, 1.275f, 1), Scale(g, 1));
		Assert.Equal(1.5f, Scale(g, 2).x, 3);
		var sr = g.GetComponentInParent<ScrollRect>();
		// Moving the content left 110 puts item 1 at the view's centre, so its scale falls to 1.
		sr.content.anchoredPosition = new Vector2(-110, 0);
		AnimTests.Frames(1, DT);
		Assert.Equal(1, Scale(g, 1).x, 3);

		g = Carousel<CurveLayoutModifier>(m => { GraphicsTests.Set(m, "m_PosAmount", 200f); GraphicsTests.Set(m, "m_PosCurve", Line(0, 1)); GraphicsTests.Set(m, "m_ScaleAmount", 1f); GraphicsTests.Set(m, "m_ScaleCurve", Line(0.2f, 0.2f)); });
		// The slots 200, 310 and 420 come out halved, each moved back by 200 times x/400, and the
		// flat scale curve adds 0.2 to a scale of 1.
		Assert.Equal(new[] { 100f, 155f, 210f }, new[] { Target(g, 0).x, Target(g, 1).x, Target(g, 2).x }.Select(x => (float)Math.Round(x, 3)));
		Assert.Equal(1.2f, Scale(g, 1).x, 3);

		g = Carousel<CircleLayoutModifier>(m => {
			var centre = Rect("centre", m.transform.parent, Vector2.one, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
			// The view's centre is row point (200, -200), so the centre lands at (200, -350); item
			// 0 goes straight above it at distance 300, and item 1 stays on the same circle.
			centre.anchoredPosition = new Vector2(0, -150);
			GraphicsTests.Set(m, "m_Center", centre.transform);
		});
		Assert.Equal(200, Target(g, 0).x, 2);
		Assert.Equal(-50, Target(g, 0).y, 2);
		Assert.Equal(300, (Target(g, 1) - new Vector3(200, -350, 0)).magnitude, 2);
	}

	// The game's serializer as the components use it: components go by reference, items come from a creator of 400x100 rows
	// (with a Toggle in the list's group when it has one) that FreeItem takes out at once.
	class Io : GraphicsTests.Resources, IResourceSaverEx, IResourceLoaderEx, IItemCreator
	{
		/// <summary>
		/// Counts the rows given back, so a test can see how many a call took out.
		/// </summary>
		public int freed;
		public ToggleGroup group;
		public string name { get { return "rows"; } }
		public GameObject CreateItem(string proto_key)
		{
			var go = Rect(proto_key, null, new Vector2(400, 100), new Vector2(0, 1), new Vector2(0.5f, 0.5f)).gameObject;
			// A row gets a Toggle only when the list has a ToggleGroup.
			if (group != null) go.AddComponent<Toggle>();
			return go;
		}
		/// <summary>
		/// Detaching first takes the row out of the list at once, since Destroy only removes it at
		/// the end of the frame.
		/// </summary>
		public void FreeItem(GameObject go) { freed++; go.transform.SetParent(null, false); UnityEngine.Object.Destroy(go); }
		/// <summary>
		/// The hidden base member hands out this object as the creator of rows.
		/// </summary>
		public new IItemCreator ItemCreator { get { return this; } }
	}

	// The view's content as a List of rows under a damped vertical group (sized by its rows), saved with a template row and
	// loaded as the game loads a panel.
	static List MakeList(bool dynamic, bool toggles, Io io)
	{
		var sr = View(0);
		var content = sr.content;
		// The content stays inactive while it becomes a List.
		content.gameObject.SetActive(false);
		// The content's height follows its rows.
		content.GetComponent<UIState>().useContentSize = UseContentSize.Height;
		content.gameObject.AddComponent<DampVerticalLayoutGroup>().elasticity = 0;
		var list = content.gameObject.AddComponent<List>();
		list.item_proto_id = "row";
		// The template row exists only to be saved with the list and is destroyed before Load.
		var template = Rect("template", content, new Vector2(400, 100), new Vector2(0, 1), new Vector2(0.5f, 0.5f));
		if (toggles)
			template.gameObject.AddComponent<Toggle>().group = io.group = content.gameObject.AddComponent<ToggleGroup>();
		list.isDynamic = dynamic;
		var ms = new MemoryStream();
		list.Save(io, new BinaryWriter(ms));
		UnityEngine.Object.DestroyImmediate(template.gameObject);
		ms.Position = 0;
		// Loading reads the saved bytes back, as a panel is loaded.
		list.Load(io, new BinaryReader(ms));
		content.gameObject.SetActive(true);
		return list;
	}

	/// <summary>
	/// The data of each active row, in child order.
	/// </summary>
	static object[] Rows(List list) { return list.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<UIState>().data).ToArray(); }

	[Fact]
	public void AStaticListMakesOneRowPerDataAndFindsRowsByTheirData()
	{
		var io = new Io();
		var list = MakeList(false, true, io);
		var painted = new List<int>();
		// One row per value, named row 0 to row 2.
		list.UpdateItems(new List<int> { 1, 2, 3 }, (go, d) => painted.Add(d));
		Assert.Equal(new[] { "row 0", "row 1", "row 2" }, list.transform.Cast<Transform>().Select(t => t.name));
		Assert.Equal(3, list.ItemCount);
		// Selecting data 2 turns on row 1's toggle, and finding by data returns that same row.
		list.SelectItemByData(2);
		Assert.Equal(2, list.GetFirstSelectedData());
		Assert.Same(list.GetItem(1), list.FindItemByData(2));

		// Adding a row and removing it, then removing row 0, leaves data 2 and 3, which a repaint
		// draws in order.
		list.RemoveItem(list.AddItem());
		list.RemoveItem(0);
		painted.Clear();
		list.RepaintItems();
		Assert.Equal(new[] { 2, 3 }, painted);
		int freed = io.freed;
		// With new data the rows show 4, 5 and 6, two rows are given back through FreeItem, and
		// the group's toggles are exactly those of the current rows.
		list.UpdateItems(new List<int> { 4, 5, 6 }, (go, d) => painted.Add(d));
		Assert.Equal(new object[] { 4, 5, 6 }, Rows(list));
		Assert.Equal(2, io.freed - freed);
		Assert.Equal(list.transform.Cast<Transform>().Select(t => t.GetComponent<Toggle>()), io.group.GetAllToggles());
	}

	[Fact]
	public void AStaticListWithoutTogglesScrollsToItsRowsAndTellsWhichAreInView()
	{
		var list = MakeList(false, false, new Io());
		// Ten rows of 100 in a 400 view: row 0 is in view, row 9 only after moving to the last.
		list.UpdateItems(Enumerable.Range(0, 10).ToList(), (go, d) => { });
		AnimTests.Frames(1, DT);
		Assert.True(list.IsDataVisible(0, 0));
		Assert.False(list.IsDataVisible(9, 0));
		list.MoveToLast(false);
		AnimTests.Frames(3, DT);
		Assert.True(list.IsDataVisible(9, 0));
	}

	[Fact]
	public void ADynamicListMakesOnlyTheRowsInViewAndPadsForTheRest()
	{
		var io = new Io();
		var list = MakeList(true, false, io);
		var data = Enumerable.Range(0, 100).ToList();
		// Of one hundred values only the 4 or 5 rows the view can show are made; 100 units of
		// bottom padding per missing row keep the content 10000 tall.
		list.UpdateItems(data, (go, d) => { });
		Assert.Equal(new object[] { 0, 1, 2, 3 }, Rows(list).Take(4));
		Assert.InRange(Rows(list).Length, 4, 5);
		Assert.Equal(0, list.layoutGroup.padding.top);
		Assert.Equal((100 - Rows(list).Length) * 100, list.layoutGroup.padding.bottom);

		// Scrolled down 1000, the first row shown is data 10, and top padding of 1000 takes the
		// place of rows 0 to 9.
		list.scrollRect.content.anchoredPosition = new Vector2(0, 1000);
		AnimTests.Frames(1, DT);
		Assert.Equal(10, Rows(list)[0]);
		Assert.InRange(Rows(list).Length, 4, 5);
		Assert.Equal(1000, list.layoutGroup.padding.top);
		Assert.Equal(10000f, ((RectTransform)list.transform).rect.height);

		// Removing data 10 takes it out of the data list, and row 11 moves up into view.
		list.RemoveItem((object)10);
		Assert.DoesNotContain(10, Rows(list));
		Assert.Contains(11, Rows(list));
		Assert.Equal(99, list.GetInnerDataList().Count);
	}

	[Fact]
	public void ADynamicListKeepsTheSelectionByDataAndScrollsToAnItem()
	{
		var io = new Io();
		var list = MakeList(true, true, io);
		list.UpdateItems(Enumerable.Range(0, 100).ToList(), (go, d) => { });
		// After the update the first value is selected.
		Assert.Equal(0, list.GetFirstSelectedData());
		// Selection is kept by data, so 50 is selected though no row for it exists yet.
		list.SelectItemByData(50);
		Assert.Equal(50, list.GetFirstSelectedData());
		Assert.False(list.IsDataVisible(50, 0));

		// Moving to item 50 makes its row, which comes up with the toggle on, and 50 stays the
		// only selected value.
		list.MoveToItem(50, false, false);
		AnimTests.Frames(10, DT);
		Assert.True(list.IsDataVisible(50, 0));
		Assert.True(list.FindItemByData(50).GetComponent<Toggle>().isOn);
		Assert.Equal(new object[] { 50 }, list.GetSelectedDataList());
		list.MoveToFirst(true);
		AnimTests.Frames(60, DT);
		Assert.Equal(0, list.scrollRect.content.anchoredPosition.y);
		// Back at the top the first row shown is data 0 again.
		Assert.Equal(0, Rows(list)[0]);
	}

	[Fact]
	public void ANewKindOfDataFliesTheOldRowsOutOnACopyAndTheNewRowsIn()
	{
		var io = new Io();
		var list = MakeList(false, false, io);
		list.UpdateItems(new List<int> { 1, 2, 3, 4, 5 }, (go, d) => { });
		// The flag is static, so finally resets it for the other tests.
		List.enable_fly_anim = true;
		try {
			list.UpdateItems(new List<int> { 6, 7, 8, 9, 10 }, (go, d) => { }, 1);
		} finally {
			List.enable_fly_anim = false;
		}
		// The old rows stay on a copy, a sibling List marked is_clone.
		var copy = list.transform.parent.Cast<Transform>().Select(t => t.GetComponent<List>()).Single(l => l != null && l.is_clone);
		var anim = list.GetComponent<ListSlideAnim>();
		Assert.Equal(0.28f, anim.duration, 3);
		Func<Transform, int, float> alpha = (t, i) => t.GetChild(i).GetComponent<CanvasGroup>().alpha;
		Assert.Equal(1, alpha(copy.transform, 1));
		// At the start the copy's row is opaque, while the new row is transparent and 80 units
		// right of its slot at 200.
		Assert.Equal(0, alpha(list.transform, 1));
		Assert.Equal(280, ((RectTransform)list.transform.GetChild(1)).anchoredPosition.x, 3);
		AnimTests.Frames(9, DT);
		// Nine frames, 0.3 s, is past the 0.28 s duration, so the copy is gone.
		Assert.True(copy == null);
		AnimTests.Frames(9, DT);
		// Nine frames more and the new rows are opaque and in place.
		Assert.Equal(new[] { 1f, 1f, 1f, 1f }, Enumerable.Range(1, 4).Select(i => alpha(list.transform, i)));
		Assert.Equal(200, ((RectTransform)list.transform.GetChild(1)).anchoredPosition.x, 3);
	}

	[Fact]
	public void TheSettingsOfScrollViewsLayoutsModifiersAndListsRoundTripTogether()
	{
		var io = new Io();
		var list = MakeList(true, true, io);
		list.UpdateItems(Enumerable.Range(0, 10).ToList(), (go, d) => { });
		var sr = list.scrollRect;
		sr.itemSnapType = ScrollRect.ItemSnapType.Center;
		sr.decelerationRate = 0.5f;
		var group = list.GetComponent<DampVerticalLayoutGroup>();
		var scale = list.gameObject.AddComponent<ScaleLayoutModifier>();
		scale.Curve = Line(0.5f, 1.5f);
		var state = sr.gameObject.AddComponent<ScrollRectMoveState>();
		// The scroll view, group, modifier, list and move state are saved into one stream and
		// loaded into copies on another object.
		var parts = new UIBehaviour[] { sr, group, scale, list, state };
		Func<UIBehaviour[], byte[]> save = all => {
			var ms = new MemoryStream();
			var bw = new BinaryWriter(ms);
			foreach (var c in all) c.Save(io, bw);
			return ms.ToArray();
		};

		var other = new GameObject("other", typeof(RectTransform));
		var copies = new UIBehaviour[] { other.AddComponent<ScrollRect>(), other.AddComponent<DampVerticalLayoutGroup>(), other.AddComponent<ScaleLayoutModifier>(), other.AddComponent<List>(), other.AddComponent<ScrollRectMoveState>() };
		ControlsTests.RoundTrip(parts, copies, io);
		Assert.Equal(ScrollRect.ItemSnapType.Center, ((ScrollRect)copies[0]).itemSnapType);
		// The curve came through: Line(0.5, 1.5) at 0.75 is 1.25.
		Assert.Equal(1.25f, ((ScaleLayoutModifier)copies[2]).Curve.Evaluate(0.75f), 3);
		Assert.True(((List)copies[3]).isDynamic);
		// The default item size comes from the template row MakeList saved.
		Assert.Equal(new Vector2(400, 100), ((List)copies[3]).GetItemDefaultSize());
		Assert.Equal("row", ((List)copies[3]).item_proto_id);
		Func<UIBehaviour[], UIBehaviour[]> notList = all => all.Where(c => !(c is List)).ToArray();
		// Saving the copies again, the List left aside, gives the same bytes as the originals.
		Assert.Equal(save(notList(parts)), save(notList(copies)));
	}
}
