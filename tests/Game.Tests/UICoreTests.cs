/*
 * Tests for the UI core: how events climb to window logic, how a listener drives its handler's
 * lifecycle, how layout and graphic rebuilds are queued and sized, what hierarchy facts a UIState
 * works out, and how settings are saved and loaded. Each test starts with StartTests.LoadScene and
 * builds its own GameObjects with Node. It then steps frames with EngineHost.RunFrame where the
 * behaviour needs the per-frame update.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UICoreTests
{
	// A window logic that records what its listener tells it.
	class Recorder : UIEventHandler
	{
		/// <summary>
		/// Each lifecycle callback adds its own name; events add the event type plus the sender's
		/// name, so tests can assert the exact call order.
		/// </summary>
		public readonly List<string> Log = new List<string>();
		protected override void OnHandleEvent(UIBehaviour sender, string type, UIEventData eventData) { Log.Add(type + (sender != null ? " " + sender.name : "")); }
		protected override void OnInit() { Log.Add("Init"); }
		protected override void OnShow() { Log.Add("Show"); }
		protected override void OnHide() { Log.Add("Hide"); }
		protected override void OnTerm() { Log.Add("Term"); }
		protected override void OnUpdate() { Log.Add("Update"); }
	}

	/// <summary>
	/// Builds a RectTransform node of the given size with a UIState attached; SetParent with false
	/// keeps the new node's local values instead of converting from world space.
	/// </summary>
	static GameObject Node(string name, Transform parent, Vector2 size)
	{
		var go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		((RectTransform)go.transform).sizeDelta = size;
		go.AddComponent<UIState>();
		return go;
	}

	static UIState State(GameObject go) { return go.GetComponent<UIState>(); }

	[Fact]
	public void BroadcastsReachTheStaticEventThenTheNearestListener()
	{
		StartTests.LoadScene();
		var root = Node("win", null, new Vector2(100, 100));
		var handler = new Recorder();
		// Listens on the static broadcast so its entry lands in the same log as the handler's,
		// which makes the relative order checkable.
		UIBehaviour.BroadcastEventHandler spy = (s, type, d) => handler.Log.Add("static " + type);
		root.AddComponent<UIEventListener>().SetHandler(handler);
		var btn = Node("btn", Node("row", root.transform, Vector2.one).transform, Vector2.one).AddComponent<Button>();
		// Drops the Init, Show and OnEnable entries that attaching the handler already logged.
		handler.Log.Clear();
		UIBehaviour.BordcastEvent += spy;
		// The finally block unsubscribes the spy even if the call throws, so the static event does
		// not keep it for later tests.
		try {
			btn.OnPointerRepeat(new PointerEventData(null));
		} finally {
			UIBehaviour.BordcastEvent -= spy;
		}
		// The static event fires first; then the listener two levels above the button receives the
		// event, even though the button's own parent has no listener.
		Assert.Equal(new[] { "static Repeat", "Repeat btn" }, handler.Log);
	}

	[Fact]
	public void TheListenerDrivesItsHandlerThroughInitShowHideTermAndUpdate()
	{
		StartTests.LoadScene();
		var go = Node("win", null, new Vector2(100, 100));
		var listener = go.AddComponent<UIEventListener>();
		var h = new Recorder();
		listener.SetHandler(h);
		// Attaching a handler to an already active object runs Init and Show at once, and then the
		// enable event.
		Assert.Equal(new[] { "Init", "Show", "OnEnable win" }, h.Log);
		EngineHost.RunFrame(0.03f);
		go.SetActive(false);
		EngineHost.RunFrame(0.03f);
		go.SetActive(true);
		// Skip(3) passes over the three entries checked above.
		Assert.Equal(new[] { "Update", "Hide", "OnDisable win", "Show", "OnEnable win" }, h.Log.Skip(3));

		h.Log.Clear();
		listener.SetHandler(new Recorder());
		// Replacing the handler hides and terminates the old one, and the old handler also sees
		// disable and destroy events.
		Assert.Equal(new[] { "Hide", "OnDisable win", "Term", "OnDestroy win" }, h.Log);
		Assert.False(h.Visible);
	}

	[Fact]
	public void TheLayoutPassSizesEachRootWidthThenHeightFromItsContent()
	{
		StartTests.LoadScene();
		EngineHost.RunFrame(0);
		var root = Node("root", mygui2.UIChain.PanelRoot, new Vector2(10, 10));
		var row = root.AddComponent<DampHorizontalLayoutGroup>();
		row.padding.left = row.padding.right = 10;
		row.padding.top = row.padding.bottom = 5;
		State(root).useContentSize = UseContentSize.Both;
		var c1 = Node("c1", root.transform, new Vector2(40, 20));
		Node("c2", root.transform, new Vector2(60, 30));
		var fill = Node("fill", c1.transform, new Vector2(5, 5));
		State(fill).useContentSize = UseContentSize.ParentWidth;

		EngineHost.RunFrame(0.03f);  // App.FireLateUpdate2 runs the canvas update
		// Width 10 + 40 + 60 + 10 = 120 and height 5 + max(20, 30) + 5 = 40, with no spacing
		// between children in this sum.
		Assert.Equal(new Vector2(120, 40), root.GetComponent<RectTransform>().rect.size);
		Assert.Equal(new Vector2(40, 5), fill.GetComponent<RectTransform>().rect.size);  // width from its parent, height kept
	}

	[Fact]
	public void ALayoutRootIsQueuedOncePerCycleAndPaddingComesOffTheParentSize()
	{
		StartTests.LoadScene();
		var root = Node("root", null, new Vector2(300, 50));
		var row = root.AddComponent<DampHorizontalLayoutGroup>();
		row.padding.left = row.padding.right = 10;
		var a = Node("a", root.transform, new Vector2(20, 20));
		var b = Node("b", root.transform, new Vector2(20, 20));
		// Taking the list here empties whatever earlier setup had queued.
		UIState.GetSortedLayoutRebuildList();  // a new cycle

		State(a).SetLayoutDirty();
		State(a).SetLayoutDirty();
		State(b).SetLayoutDirty();
		// Three dirty marks on two children give one entry, for their shared layout root, and
		// taking the list clears the root's dirty flag.
		Assert.Equal(new[] { State(root) }, UIState.GetSortedLayoutRebuildList());
		Assert.False(State(root).IsLayoutDirty);

		State(b).useContentSize = UseContentSize.ParentWidth;
		State(b).ignoreLayout = true;  // its own root now
		State(b).RebuildSelfLayout(true);
		// With ignoreLayout set, b sizes itself from the parent: 300 minus padding 10 and 10 gives
		// 280.
		Assert.Equal(280, b.GetComponent<RectTransform>().rect.width);
	}

	[Fact]
	public void ADirtyGraphicIsRebuiltOncePerCycleWhileActive()
	{
		StartTests.LoadScene();
		EngineHost.RunFrame(0);
		var img = Node("img", mygui2.UIChain.PanelRoot, new Vector2(20, 10)).AddComponent<RawImage>();
		EngineHost.RunFrame(0.03f);
		img.color = new Color(1, 0, 0);
		img.uvRect = new Rect(0, 0, 0.5f, 1);
		var list = UIState.GetGraphicRebuildList();
		// Two property changes on the same graphic still queue its state only once.
		Assert.Equal(new[] { img.state }, list);
		list.Clear();

		img.color = new Color(0, 1, 0);
		EngineHost.RunFrame(0.03f);
		var v = img.canvasRenderer.vertices;
		Assert.Equal(4, v.Length);
		Assert.Equal(new Color32(0, 255, 0, 255), v[0].color);
		// The quad for the 20 by 10 image is centred on its pivot, so the corner at index 2 lies
		// at half size, (10, 5).
		Assert.Equal(new Vector3(10, 5, 0), v[2].position);

		img.enabled = false;
		// A disabled graphic that is rebuilt directly gives an empty mesh.
		img.state.Rebuild(CanvasUpdate.PreRender);
		Assert.Empty(img.canvasRenderer.vertices);
	}

	[Fact]
	public void HierarchyFactsCountMasksFindCanvasesAndFollowAReparent()
	{
		StartTests.LoadScene();
		var canvas = new GameObject("canvas", typeof(RectTransform));
		canvas.AddComponent<Canvas>();
		var m1 = Node("m1", canvas.transform, Vector2.one);
		m1.AddComponent<Mask>();
		var plain = new GameObject("plain", typeof(RectTransform));
		plain.transform.SetParent(m1.transform, false);
		var m2 = Node("m2", plain.transform, Vector2.one);
		m2.AddComponent<Mask>();
		var x = State(Node("x", m2.transform, Vector2.one));

		// Both masks are counted, though the plain object between them had no UIState when x was
		// built.
		Assert.Equal(2, x.maskDepth);
		Assert.NotNull(plain.GetComponent<UIState>());  // the chain upward got a state on the plain parent
		Assert.Equal(canvas.GetComponent<Canvas>(), x.firstCanvas);
		Assert.Equal(canvas.GetComponent<Canvas>(), x.FindRootCanvas());

		x.transform.SetParent(canvas.transform, false);
		// Reparenting recomputes the mask depth and the parent state; the canvas has no mask, so
		// the depth drops to 0.
		Assert.Equal(0, x.maskDepth);
		Assert.Equal(State(canvas), x.parent);
	}

	[Fact]
	public void ClearTmpGoDestroysTheRegisteredObjectsAndDropsTheData()
	{
		StartTests.LoadScene();
		var root = Node("root", null, Vector2.one);
		var item = State(Node("item", root.transform, Vector2.one));
		var keep = new GameObject("keep");
		GameObject g1 = new GameObject("g1"), g2 = new GameObject("g2");
		item.AddTmpGo(g1);
		item.AddTmpGo(g2);
		item.data = 7;
		// The call starts from the root and still reaches the child item's registered objects.
		UIState.ClearTmpGo(root);
		// Unity's overloaded equality reports destroyed objects as null; keep was never
		// registered, so it survives.
		Assert.True(g1 == null && g2 == null);
		Assert.True(keep != null);
		Assert.Null(item.data);
	}

	[Fact]
	public void SettingsRoundTripThroughAStreamAndAPropertyDictionary()
	{
		StartTests.LoadScene();
		var go = Node("a", null, Vector2.one);
		var state = State(go);
		var listener = go.AddComponent<UIEventListener>();
		state.ignoreLayout = true;
		state.useContentSize = UseContentSize.Width;
		state.keepSide = KeepSide.FreePos;
		listener.enabled = false;
		var ms = new MemoryStream();
		var io = new GraphicsTests.Resources();
		state.Save(io, new BinaryWriter(ms));
		listener.Save(io, new BinaryWriter(ms));
		// The state and the listener write their settings one after another into the same stream.
		Assert.Equal(new byte[] { 1, 1, 5, 0 }, ms.ToArray());

		var copy = Node("b", null, Vector2.one);
		var copyListener = copy.AddComponent<UIEventListener>();
		ms.Position = 0;
		var br = new BinaryReader(ms);
		// Reads must follow the order of the writes, because both components share one reader.
		State(copy).Load(io, br);
		copyListener.Load(io, br);
		Assert.True(State(copy).ignoreLayout);
		Assert.Equal(KeepSide.FreePos, State(copy).keepSide);
		Assert.False(copyListener.enabled);
		// Loading restores the fields but does not run initialisation.
		Assert.False(State(copy).HasInit);

		var props = new Dictionary<string, object>();
		state.SaveProperties(props);
		var other = State(Node("c", null, Vector2.one));
		other.LoadProperties(props);
		Assert.True(other.ignoreLayout);
		// Loading from an empty dictionary throws, so every saved key is required when loading.
		Assert.Throws<KeyNotFoundException>(() => other.LoadProperties(new Dictionary<string, object>()));
	}
}
