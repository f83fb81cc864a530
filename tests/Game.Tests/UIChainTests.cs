/*
 * Tests for UIChain, which keeps the shown panels in a depth-sorted list and sets each panel's
 * canvas distance, raycast priority, sibling order and dimming from its place in that list.
 * TestPanel subclasses SimplePanel on the common_tips view and logs each callback. Start loads the
 * scene and runs one frame so the chain exists, and Ours filters the chain down to the panels a
 * test made, keeping chain order, because the splash panel is in the chain too.
 */
using System.Collections.Generic;
using System.Linq;
using mygui2;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UIChainTests
{
	// A panel of the game's kind on the common_tips view, with the settings a game panel would give it.
	class TestPanel : SimplePanel
	{
		public readonly List<string> Log = new List<string>();
		/// <summary>
		/// OnPressBack returns this value, so a test decides whether the back key stops at this
		/// panel.
		/// </summary>
		public bool Consumes;

		/// <summary>
		/// hide_alpha acts on the panels below when the flag is HideUI, and self_alpha acts on the
		/// panel itself, as the dimming test shows.
		/// </summary>
		public TestPanel(int depth, ShowMode mode = ShowMode.Normal, HideFlag flag = HideFlag.None, float hide_alpha = 1, float self_alpha = 1)
			: base("panels/common_tips")
		{
			_depth = depth;
			_show_mode = mode;
			_hide_flag = flag;
			_hide_alpha = hide_alpha;
			_self_alpha = self_alpha;
		}

		public GameObject Go { get { return gameObject; } }
		public GameObject Child(string path) { return FindChild(path); }
		public void Text(string path, string text, bool change_active) { SetText(path, text, change_active, 1); }
		// One button, as the error panel keeps.
		protected override void OnInit() { Log.Add("init"); FindChild("btns_list/btn2").SetActive(false); FindChild("btns_list/btn3").SetActive(false); }
		protected override void OnShow() { Log.Add("show"); }
		protected override void OnHide() { Log.Add("hide"); }
		protected override void OnClick(string id) { Log.Add("click " + id); }
		public override void OnClickBelow(string btn_id) { Log.Add("below " + btn_id); }
		public override bool OnPressBack() { Log.Add("back"); return Consumes; }
	}

	// The scene after Main.Start: UIChain is up and the splash panel (depth 5000) is shown.
	static void Start()
	{
		StartTests.LoadScene();
		EngineHost.RunFrame(0);
	}

	static List<PanelInfo> Ours(params TestPanel[] panels)
	{
		return UIChain.PanelList.Where(i => panels.Any(p => p.info == i)).ToList();
	}

	[Fact]
	public void ShownPanelsStaySortedByDepthAndGetOrdersFromTheTopDown()
	{
		Start();
		TestPanel a = new TestPanel(6000), b = new TestPanel(5500), c = new TestPanel(6000);
		a.Show(); b.Show(); c.Show();

		Assert.Equal(new[] { b.info, a.info, c.info }, Ours(a, b, c));  // equal depths: the newest on top
		var list = UIChain.PanelList;
		for (int i = 0; i < list.Count; i++) {
			// For n entries, entry i gets a distance of 100 * (n - i) and priority n - i, so the
			// first and lowest panel is farthest from the camera, and the last gets 100 and 1.
			Assert.Equal(100f * (list.Count - i), list[i].canvas.planeDistance);
			Assert.Equal(list.Count - i, list[i].ray.priority);
			if (i > 0) Assert.True(list[i - 1].rt.GetSiblingIndex() < list[i].rt.GetSiblingIndex());
		}
		Assert.True(a.Visible);
		Assert.Equal(new[] { "init", "show" }, a.Log);

		a.Hide();
		// The checks after Hide run one frame later; by then a is out of the list, its info is
		// cleared and OnHide has been logged.
		EngineHost.RunFrame(0.03f);
		Assert.Equal(new[] { b.info, c.info }, Ours(a, b, c));
		Assert.Null(a.info);
		Assert.Equal(new[] { "init", "show", "hide" }, a.Log);
	}

	[Fact]
	public void HideUiPanelsDimWhatIsBelowThemAndHideSceneFiresOnChange()
	{
		Start();
		int changes = 0;
		Action count = () => changes++;
		// The event is static, so the handler is removed in finally to keep later tests from
		// counting into it.
		UIChain.HideSceneChangeEvent += count;
		try {
			TestPanel low = new TestPanel(5500), mid = new TestPanel(6000, flag: HideFlag.HideUI, hide_alpha: 0.5f);
			TestPanel top = new TestPanel(7000, flag: HideFlag.HideUI, hide_alpha: 0.6f), faint = new TestPanel(7500, self_alpha: 0);
			low.Show(); mid.Show(); top.Show(); faint.Show();

			// Each HideUI panel scales everything below it by 1 - its hide_alpha, and the factors
			// multiply down the stack.
			Assert.Equal(1f, top.info.group.alpha, 3);
			Assert.Equal(0.4f, mid.info.group.alpha, 3);   // 1 - 0.6
			Assert.Equal(0.2f, low.info.group.alpha, 3);   // 0.4 - 0.4 * 0.5
			// A self_alpha of 0 turns the panel's canvas and raycaster off instead of drawing the
			// panel transparent.
			Assert.False(faint.info.canvas.enabled);
			Assert.False(faint.info.ray.enabled);
			Assert.False(UIChain.HideScene);

			// A HideAll panel sets HideScene and switches off the canvases below it; hiding it
			// clears HideScene, and each switch raises the event once, hence 2.
			var cover = new TestPanel(8500, flag: HideFlag.HideAll);
			cover.Show();
			Assert.True(UIChain.HideScene);
			Assert.False(low.info.canvas.enabled);
			cover.Hide();
			Assert.False(UIChain.HideScene);
			Assert.Equal(2, changes);
		} finally {
			UIChain.HideSceneChangeEvent -= count;
		}
	}

	[Fact]
	public void APointerDownReachesThePanelsAboveAndAClickReachesItsPanel()
	{
		Start();
		TestPanel low = new TestPanel(6000), side = new TestPanel(7000), modal = new TestPanel(7500, ShowMode.Modal);
		low.Show(); side.Show();
		// Moving side off the centre leaves low's button uncovered, so the click lands on low, and
		// side, which is above it, is told through OnClickBelow.
		side.Go.GetComponent<RectTransform>().anchoredPosition = new Vector2(300, 0);  // off the centre

		Assert.Equal(low.Child("btns_list/btn1"), EventSystem.current.Click(low.Child("btns_list/btn1")));
		Assert.Contains("click btn1", low.Log);
		Assert.Contains("below btn1", side.Log);
		// Only the panels above the clicked one hear about the click.
		Assert.DoesNotContain(low.Log, s => s.StartsWith("below"));

		modal.Show();  // on top, over the centre: it takes the click
		low.Log.Clear();
		// The modal covers low's button, so the click lands on the modal's own btn1.
		Assert.Equal(modal.Child("btns_list/btn1"), EventSystem.current.Click(low.Child("btns_list/btn1")));
		Assert.Empty(low.Log);
		Assert.Contains("click btn1", modal.Log);

		modal.info.ray.can_input = false;  // as while it fades in: it blocks and takes nothing
		modal.Log.Clear();
		// A panel that can't take input still stops the click: nothing is hit and no panel logs
		// anything.
		Assert.Null(EventSystem.current.Click(low.Child("btns_list/btn1")));
		Assert.Empty(modal.Log);
	}

	[Fact]
	public void TheBackKeyGoesToTheTopBlockingPanel()
	{
		Start();
		TestPanel modal = new TestPanel(6000, ShowMode.Modal) { Consumes = true }, normal = new TestPanel(7000);
		modal.Show(); normal.Show();
		// The modal is the top panel that blocks, so it gets the back key ahead of the higher
		// normal panel, and its true return becomes the result.
		Assert.True(UIChain.OnPressBack());
		Assert.Equal("back", modal.Log.Last());
		Assert.DoesNotContain("back", normal.Log);
		// normal is the top active panel; the full-screen splash panel below it is not.
		Assert.True(UIChain.IsTopActive(normal));
		Assert.False(UIChain.IsTopActive(App.full_screen_panel));
	}

	[Fact]
	public void SetTextWritesAChildTextAndEmptyTextHidesItsParent()
	{
		Start();
		var p = new TestPanel(6000);
		p.Show();
		p.Text("desc", "hello", true);
		Assert.Equal("hello", p.Child("desc").GetComponent<Text>().text);
		// Empty text with change_active hides the parent of the target, here btns_list.
		p.Text("btns_list/btn1", "", true);
		Assert.False(p.Child("btns_list").activeSelf);
	}

	[Fact]
	public void TheErrorPanelShowsItsMessageAndItsButtonCallsBackAndHides()
	{
		Start();
		int called = 0;
		var panel = new ErrorMsgPanel();
		panel.SetErrorMsg("no network", () => called++);
		panel.Show();
		var go = panel.info.go;
		Assert.Equal("no network", go.transform.FindChild("ui_common_tips/desc").GetComponent<Text>().text);
		Assert.False(go.transform.FindChild("ui_common_tips/btns_list/btn2").gameObject.activeSelf);

		// Player.Click takes a path that starts at the panel's canvas; the callback and the hiding
		// show up after the frame.
		Assert.True(Player.Click("ErrorMsgPanel canvas/ui_common_tips/btns_list/btn1"));
		EngineHost.RunFrame(0.03f);
		Assert.Equal(1, called);
		Assert.False(panel.Visible);
		Assert.True(go == null); // destroyed at the frame's end
	}
}
