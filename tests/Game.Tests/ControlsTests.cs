/*
 * Drives the UI controls with pointer, submit, drag and repeat events sent through the Unity event
 * system. Each test checks both the direct callbacks and the broadcasts that reach the
 * UIEventListener at the panel root. The constructor resets the engine host, creates the
 * EventSystem and the root, and routes every broadcast into the Screen record. Dispose then fails
 * the test if anything threw or logged an error. Controls are built through Add, which spreads
 * them over the screen, and the last section saves a whole panel's settings through
 * GraphicsTests.Resources and loads them into a twin panel.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Buttons, toggles, groups, tabs, number inputs and drag, driven by pointer events as the event system delivers them.
public class ControlsTests : System.IDisposable
{
	// The screen logic of a panel: the broadcasts that reach the UIEventListener at the root, as "type sender".
	class Screen : IUIEventHandler
	{
		/// <summary>
		/// One "type sender-name" entry per broadcast, in order of arrival; Data holds the matching
		/// UIEventData at the same index.
		/// </summary>
		public readonly List<string> Events = new List<string>();
		public readonly List<UIEventData> Data = new List<UIEventData>();
		/// <summary>
		/// While set, every PreChange is canceled, which is how the tests veto toggle and group
		/// changes.
		/// </summary>
		public bool Veto;
		public void HandleEvent(UIBehaviour sender, string type, UIEventData data)
		{
			Events.Add(type + " " + sender.name);
			Data.Add(data);
			if (type == "PreChange" && Veto) data.canceled = true;
		}
		public void HandleUpdate() { }
	}

	GameObject root;
	readonly List<string> errors = new List<string>();
	Screen screen = new Screen();

	public ControlsTests()
	{
		// Parsing no arguments gives the options whose data and resources paths the reset uses.
		var o = Player.Parse(new string[0]);
		EngineHost.Reset(o.DataPath, o.ResourcesPath, false);
		new GameObject("UI EventSystem").AddComponent<EventSystem>();
		// Errors and exceptions logged during the test are collected here and checked in Dispose.
		Application.logMessageReceived += (msg, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(msg); };
		root = new GameObject("panel", typeof(RectTransform));
		root.AddComponent<GraphicRaycaster>();
		root.AddComponent<UIEventListener>().SetHandler(screen);
		// The record starts empty for each test body.
		screen.Events.Clear();
		screen.Data.Clear();
	}

	// No control may throw or log an error on the way.
	public void Dispose()
	{
		// xUnit calls Dispose after each test, so these checks cover everything the test did.
		Assert.Empty(EngineHost.Exceptions);
		Assert.Empty(errors);
	}

	// Each new object gets a screen spot of its own, so a click at its centre meets nothing else.
	int placed;
	T Add<T>(string name, GameObject parent, bool active = true) where T : Component
	{
		var go = new GameObject(name, typeof(RectTransform));
		// Activity is set before parenting, so an object created inactive stays disabled until the
		// test has configured it and turns it on.
		go.SetActive(active);
		go.transform.SetParent(parent.transform, false);
		// Ten spots per row, 110 apart, starting at (60, 60): the twelfth object (placed 11) sits
		// at (170, 170).
		go.transform.position = new Vector3(60 + placed % 10 * 110, 60 + placed / 10 * 110, 0);
		placed++;
		return go.AddComponent<T>();
	}

	static PointerEventData Pointer(float x = 0, float y = 0, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
	{
		// eligibleForClick is set so a pointer click built from this data counts as a click; the
		// position defaults to the origin.
		return new PointerEventData(EventSystem.current) { button = button, position = new Vector2(x, y), eligibleForClick = true };
	}

	static void Repeat(GameObject go, PointerEventData p)
	{
		// Pointer repeat is not one of ExecuteEvents' built-in handlers, so it is executed with
		// its own callback.
		ExecuteEvents.Execute<IPointerRepeatHandler>(go, p, (h, d) => h.OnPointerRepeat((PointerEventData)d));
	}

	// The settings of src saved in the UI file format through io and loaded into dst, all of the bytes read back.
	internal static void RoundTrip(UIBehaviour[] src, UIBehaviour[] dst, GraphicsTests.Resources io)
	{
		var ms = new MemoryStream();
		var bw = new BinaryWriter(ms);
		foreach (var c in src) c.Save(io, bw);
		ms.Position = 0;
		var br = new BinaryReader(ms);
		foreach (var c in dst) c.Load(io, br);
		// Save and Load must write and read the same number of bytes, or the next component would
		// read another component's bytes.
		Assert.Equal(ms.Length, ms.Position);
	}

	Button NewButton(string name, GameObject parent = null)
	{
		var b = Add<Button>(name, parent ?? root);
		// The Image is the targetGraphic, so colour transitions have a CanvasRenderer the tests
		// can read.
		b.targetGraphic = b.gameObject.AddComponent<Image>();
		return b;
	}

	// ---- Button ----

	[Fact]
	public void ButtonClickReachesOnClickAndTheClickBroadcast()
	{
		var b = NewButton("ok");
		int clicks = 0;
		b.onClick.AddListener(() => clicks++);

		EventSystem.current.Click(b.gameObject);

		Assert.Equal(1, clicks);
		// One click gives one onClick call and one "Click" broadcast that carries its
		// PointerEventData.
		Assert.Equal(new[] { "Click ok" }, screen.Events);
		Assert.NotNull(screen.Data[0].pointerEventData);
		// MakeClick calls onClick from code as well.
		b.MakeClick();
		Assert.Equal(2, clicks);
	}

	[Fact]
	public void ButtonRepeatsWhileHeldAndIgnoresOtherButtonsAndALockedButton()
	{
		var b = NewButton("plus");
		int repeats = 0, clicks = 0;
		b.onRepeat.AddListener(() => repeats++);
		b.onClick.AddListener(() => clicks++);

		// Each left-button repeat raises onRepeat and a "Repeat" broadcast; no click comes with
		// it.
		Repeat(b.gameObject, Pointer());
		Repeat(b.gameObject, Pointer());
		Assert.Equal(2, repeats);
		Assert.Equal(new[] { "Repeat plus", "Repeat plus" }, screen.Events);

		// Right-button clicks and repeats change neither count, and neither does any input once
		// interactable is off.
		ExecuteEvents.Execute(b.gameObject, Pointer(0, 0, PointerEventData.InputButton.Right), ExecuteEvents.pointerClickHandler);
		Repeat(b.gameObject, Pointer(0, 0, PointerEventData.InputButton.Right));
		b.interactable = false;
		EventSystem.current.Click(b.gameObject);
		Repeat(b.gameObject, Pointer());
		Assert.Equal(0, clicks);
		Assert.Equal(2, repeats);
	}

	[Fact]
	public void ButtonSubmitClicksAndHoldsThePressedLookForTheFadeTime()
	{
		var b = NewButton("ok");
		int clicks = 0;
		b.onClick.AddListener(() => clicks++);
		var cr = b.targetGraphic.canvasRenderer;

		// Submit clicks at once and shows the pressed colour, which lasts through 0.08 s and is
		// back to normal by 0.16 s.
		ExecuteEvents.Execute(b.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
		Assert.Equal(1, clicks);
		Assert.Equal(b.colors.pressedColor, cr.GetColor());
		AnimTests.Frames(2, 0.04f);
		Assert.Equal(b.colors.pressedColor, cr.GetColor());
		AnimTests.Frames(2, 0.04f);
		Assert.Equal(b.colors.normalColor, cr.GetColor());
	}

	[Fact]
	public void ADelayedButtonClicksAfterTheDelayOncePerPress()
	{
		var b = NewButton("ok");
		int clicks = 0;
		b.onClick.AddListener(() => clicks++);
		// With a delay, each press schedules its own click: two presses give nothing after 0.06 s
		// and two clicks by 0.15 s.
		b.DelayInvokeTime = 0.1f;

		EventSystem.current.Click(b.gameObject);
		EventSystem.current.Click(b.gameObject);
		AnimTests.Frames(2, 0.03f);
		Assert.Equal(0, clicks);
		AnimTests.Frames(3, 0.03f);
		Assert.Equal(2, clicks);
		Assert.Equal(new[] { "Click ok", "Click ok" }, screen.Events);
	}

	[Fact]
	public void ButtonPropertiesRoundTripTheThreeSprites()
	{
		var b = NewButton("ok");
		// The sprite override flag is on before saving, and the copy must then hold the very same
		// three Sprite objects, not equal ones.
		b.GetComponent<Image>().IsSpriteOverride = true;
		var sprites = new SpriteState { pressedSprite = new Sprite(), highlightedSprite = new Sprite(), disabledSprite = new Sprite() };
		b.spriteState = sprites;
		var props = new Dictionary<string, object>();
		b.SaveProperties(props);

		var copy = NewButton("copy");
		copy.LoadProperties(props);

		Assert.Same(sprites.pressedSprite, copy.spriteState.pressedSprite);
		Assert.Same(sprites.highlightedSprite, copy.spriteState.highlightedSprite);
		Assert.Same(sprites.disabledSprite, copy.spriteState.disabledSprite);
	}

	// ---- ButtonScale ----

	static float ScaleX(Component c) { return c.transform.localScale.x; }

	[Fact]
	public void ButtonScaleShrinksToItsStylesScaleWhilePressedAndGrowsBackOnRelease()
	{
		var b = NewButton("ok");
		b.gameObject.SetActive(false);
		var bs = b.gameObject.AddComponent<ButtonScale>();
		// The style is a private serialized field, set while the object is inactive so it is in
		// place when the object is enabled.
		GraphicsTests.Set(bs, "m_scaleStyle", ButtonScaleStyle.small2);
		b.gameObject.SetActive(true);
		int clicks = 0;
		b.onClick.AddListener(() => clicks++);

		ExecuteEvents.Execute(b.gameObject, Pointer(), ExecuteEvents.pointerEnterHandler);
		// A full click scales the button down to 0.9 by 0.05 s while onClick waits. The click then
		// arrives, and the scale is back to 1 by 0.11 s.
		EventSystem.current.Click(b.gameObject);
		EngineHost.RunFrame(0.05f);
		Assert.Equal(0.9f, ScaleX(bs), 3);
		Assert.Equal(0, clicks);
		EngineHost.RunFrame(0.06f);
		Assert.Equal(1, clicks);
		Assert.Equal(1f, ScaleX(bs), 3);

		// Holding the press eases the scale down to 0.8. On release it eases back 0.1 per 0.05 s,
		// first to 0.9 and then to 1.
		ExecuteEvents.Execute(b.gameObject, Pointer(), ExecuteEvents.pointerDownHandler);
		AnimTests.Frames(3, 0.05f);
		Assert.Equal(0.8f, ScaleX(bs), 3);
		ExecuteEvents.Execute(b.gameObject, Pointer(), ExecuteEvents.pointerUpHandler);
		EngineHost.RunFrame(0.05f);
		Assert.Equal(0.9f, ScaleX(bs), 3);
		EngineHost.RunFrame(0.05f);
		Assert.Equal(1f, ScaleX(bs), 3);
	}

	// ---- Toggle and ToggleGroup ----

	Toggle NewToggle(string name, GameObject parent, ToggleGroup group = null)
	{
		var t = Add<Toggle>(name, parent);
		t.targetGraphic = t.gameObject.AddComponent<Image>();
		// The mark is a child Image, shown or hidden through its CanvasRenderer alpha.
		t.graphic = Add<Image>("mark", t.gameObject);
		if (group != null) t.group = group;
		return t;
	}

	ToggleGroup NewGroup(string name, params string[] toggles)
	{
		var g = Add<ToggleGroup>(name, root);
		foreach (var t in toggles) NewToggle(t, g.gameObject, g);
		// Cleared once the group is built, so the tests see only their own broadcasts.
		screen.Events.Clear();
		return g;
	}

	/// <summary>
	/// T finds a toggle by name; On lists the selected names joined by commas, or gives "" when
	/// none is on.
	/// </summary>
	static Toggle T(ToggleGroup g, string name) { return g.GetAllToggles().First(t => t.name == name); }
	static string On(ToggleGroup g) { return string.Join(",", g.GetSelectedItemList().Select(t => t.name)); }

	[Fact]
	public void AToggleFlipsOnClickShowsItsMarkAndCanBeVetoed()
	{
		var t = NewToggle("sound", root);
		var values = new List<bool>();
		t.onValueChanged.AddListener(values.Add);
		// After one frame, the mark of a toggle that is off is at alpha 0.
		EngineHost.RunFrame(0.03f);
		Assert.Equal(0f, t.graphic.canvasRenderer.GetAlpha());

		// A click turns the toggle on with its mark at full alpha at once, and broadcasts
		// PreChange, Change and then Click.
		EventSystem.current.Click(t.gameObject);
		Assert.True(t.isOn);
		Assert.Equal(1f, t.graphic.canvasRenderer.GetAlpha());
		Assert.Equal(new[] { true }, values);
		Assert.Equal(new[] { "PreChange sound", "Change sound", "Click sound" }, screen.Events);

		screen.Events.Clear();
		// With the veto, PreChange is canceled: isOn stays, no Change follows, but the Click is
		// still broadcast.
		screen.Veto = true;
		EventSystem.current.Click(t.gameObject);
		Assert.True(t.isOn);
		Assert.Equal(new[] { "PreChange sound", "Click sound" }, screen.Events);
	}

	[Fact]
	public void AGroupKeepsOneSelectedAndReportsOneChangePerClick()
	{
		var g = NewGroup("tabs", "a", "b", "c");
		int changes = 0;
		g.onChanged.AddListener(() => changes++);
		// A change made from code counts on onChanged, but it broadcasts nothing and leaves
		// ChangeFromClick false.
		T(g, "a").isOn = true;
		Assert.Equal(1, changes);
		Assert.False(g.ChangeFromClick);
		Assert.Empty(screen.Events);

		// Clicking b turns a off and raises one change. The PreChange and Change broadcasts come
		// from the group, and the item of the Change data is b.
		EventSystem.current.Click(T(g, "b").gameObject);
		Assert.Equal("b", On(g));
		Assert.Equal(0f, T(g, "a").graphic.canvasRenderer.GetAlpha());
		Assert.Equal(2, changes);
		Assert.True(g.ChangeFromClick);
		Assert.Equal(new[] { "PreChange tabs", "Change tabs", "Click b" }, screen.Events);
		Assert.Same(T(g, "b"), screen.Data[1].item);

		// The only one on can't be switched off: the click still arrives.
		screen.Events.Clear();
		EventSystem.current.Click(T(g, "b").gameObject);
		Assert.Equal("b", On(g));
		Assert.Equal(new[] { "Click b" }, screen.Events);

		// A veto and canChange off both leave b selected, and the change count stays at 2.
		screen.Veto = true;
		EventSystem.current.Click(T(g, "c").gameObject);
		Assert.Equal("b", On(g));
		screen.Veto = false;
		g.canChange = false;
		EventSystem.current.Click(T(g, "c").gameObject);
		Assert.Equal("b", On(g));
		Assert.Equal(2, changes);
	}

	[Fact]
	public void AGroupThatAllowsSwitchOffOrMultiSelectLetsTheClickedToggleFlipAlone()
	{
		var g = NewGroup("filters", "a", "b", "c");
		// allowSwitchOff lets a second click on b clear the group. With allowMultiSelect, clicks
		// add toggles, and the list keeps child order: a before c, at indices 0 and 2.
		g.allowSwitchOff = true;
		EventSystem.current.Click(T(g, "b").gameObject);
		EventSystem.current.Click(T(g, "b").gameObject);
		Assert.Equal("", On(g));

		g.allowMultiSelect = true;
		EventSystem.current.Click(T(g, "c").gameObject);
		EventSystem.current.Click(T(g, "a").gameObject);
		Assert.Equal("a,c", On(g));
		Assert.Equal(new[] { 0, 2 }, g.GetSelectedIndexList());
	}

	[Fact]
	public void AGroupIsDrivenAndReadFromCode()
	{
		var g = NewGroup("tabs", "a", "b", "c");
		T(g, "b").data = "page b";
		// SelectItemById matches the toggle's name; the selected data is whatever was stored on
		// that toggle.
		g.SelectItemById("b");
		Assert.Equal(1, g.GetSelectedItemIndex());
		Assert.Equal("b", g.GetSelectedItemId());
		Assert.Equal("page b", g.GetSelectedItemData());
		g.SelectItemByIndex(2);
		// Index 5 is past the three toggles and leaves c selected.
		g.SelectItemByIndex(5);
		Assert.Same(T(g, "c"), g.GetSelectedItem());
		Assert.Equal(1, g.GetSelectedItemCount());

		g.SetAllTogglesOn();
		Assert.Equal(3, g.GetSelectedItemCount());
		g.SetAllTogglesOff();
		Assert.False(g.HasSelection());
		// Selections made from code raise no broadcasts.
		Assert.Empty(screen.Events);
	}

	[Fact]
	public void AGroupRemembersTheLastChoiceAcrossDisableAndEnable()
	{
		// The selection history is static and outlives any one group, so it is cleared first.
		ToggleGroup.ClearSelectionHistory();
		var g = NewGroup("tabs", "a", "b", "c");
		// In ByName mode, the group remembers c when it is disabled and selects it again on
		// enable, even though everything was switched off. ByIndex mode does the same with b.
		g.saveMode = SelectionSaveMode.ByName;
		EventSystem.current.Click(T(g, "c").gameObject);
		g.enabled = false;
		g.SetAllTogglesOff();
		g.enabled = true;
		Assert.Equal("c", On(g));

		g.saveMode = SelectionSaveMode.ByIndex;
		EventSystem.current.Click(T(g, "b").gameObject);
		g.enabled = false;
		g.SetAllTogglesOff();
		g.enabled = true;
		Assert.Equal("b", On(g));

		// Nothing saved: the first one is picked.
		g.enabled = false;
		g.SetAllTogglesOff();
		ToggleGroup.ClearSelectionHistory();
		g.enabled = true;
		Assert.Equal("a", On(g));
	}

	// ---- Tab looks and pages ----

	[Fact]
	public void ToggleAnimEasesTheTabsOfAGroupBetweenTheirOffAndOnLooks()
	{
		var g = NewGroup("tabs", "a", "b");
		var cfg = g.gameObject.AddComponent<ToggleAnimConfig>();
		// On tabs scale to 1.2 and off tabs sit at alpha 0.5. A tab moves on the vertical axis
		// from pos1 0 to pos2 10, and move_to_last makes the clicked tab the last sibling.
		cfg.change_scale = cfg.change_alpha = cfg.move_to_last = true;
		cfg.move_type = ToggleAnimConfig.Axis.Vert;
		cfg.pos1 = 0;
		cfg.pos2 = 10;
		T(g, "a").isOn = true;
		foreach (var t in g.GetAllToggles().ToArray())
		{
			t.gameObject.AddComponent<CanvasGroup>();
			// ToggleAnim is added after a is on, and the assertions show that each tab takes its
			// look at once.
			t.gameObject.AddComponent<ToggleAnim>();
		}
		var a = T(g, "a").GetComponent<RectTransform>();
		var b = T(g, "b").GetComponent<RectTransform>();
		Assert.Equal(1.2f, a.localScale.x, 3);
		Assert.Equal(0.5f, b.GetComponent<CanvasGroup>().alpha, 3);
		EngineHost.RunFrame(0.1f);

		EventSystem.current.Click(b.gameObject);
		Assert.Equal(1, b.GetSiblingIndex());
		// The ease lasts 0.3 s and follows sin(π/2·t/0.3). At 0.15 s the rate is sin(π/4) ≈ 0.707,
		// so b scales to 1 + 0.2 × 0.707 ≈ 1.141 and a to 1.2 − 0.141.
		EngineHost.RunFrame(0.15f);
		float rate = Mathf.Sin(Mathf.PI / 4);
		Assert.Equal(1 + 0.2f * rate, b.localScale.x, 3);
		Assert.Equal(1.2f - 0.2f * rate, a.localScale.x, 3);
		Assert.Equal(10 * rate, b.anchoredPosition.y, 3);
		EngineHost.RunFrame(0.15f);
		Assert.Equal(1.2f, b.localScale.x, 3);
		Assert.Equal(1f, b.GetComponent<CanvasGroup>().alpha, 3);
		Assert.Equal(1f, a.localScale.x, 3);
		Assert.Equal(0.5f, a.GetComponent<CanvasGroup>().alpha, 3);
	}

	[Fact]
	public void ToggleChangeStateColoursItsGraphicWhileTheToggleIsOn()
	{
		var t = NewToggle("t", root);
		var label = Add<Image>("label", root);
		label.color = new Color(0, 0, 0, 1);
		label.gameObject.SetActive(false);
		var cs = label.gameObject.AddComponent<ToggleChangeState>();
		// The private fields are set while the label is inactive. The label takes the red1 style
		// colour while the toggle is on and gets its own black back when the toggle is off.
		GraphicsTests.Set(cs, "m_Toggle", t);
		GraphicsTests.Set(cs, "m_ChangType", ToggleChangeState.ChangType.ChangeColor);
		label.gameObject.SetActive(true);

		EventSystem.current.Click(t.gameObject);
		Assert.Equal(TextStyleUtils.GetColor(TextStyleId.red1), label.color);
		EventSystem.current.Click(t.gameObject);
		Assert.Equal(new Color(0, 0, 0, 1), label.color);
	}

	[Fact]
	public void ToggleSliderSlidesScalesAndFadesItsBarsWithTheToggle()
	{
		var t = NewToggle("switch", root);
		var slider = t.gameObject.AddComponent<ToggleSlider>();
		slider.move_bar = Add<RectTransform>("knob", t.gameObject);
		slider.move_bar.sizeDelta = new Vector2(40, 20);
		slider.size_bar = Add<RectTransform>("fill", t.gameObject);
		slider.alpha_bar = Add<CanvasRenderer>("glow", t.gameObject);
		// After a click, the knob offset, fill scale and glow alpha move linearly over 0.1 s:
		// half-way at 0.05 s (30, 0.5, 0.5) and done at 0.1 s with the knob at 60.
		EngineHost.RunFrame(0.05f);

		EventSystem.current.Click(t.gameObject);
		EngineHost.RunFrame(0.05f);
		Assert.Equal(30f, slider.move_bar.offsetMin.x, 3);
		Assert.Equal(0.5f, slider.size_bar.localScale.x, 3);
		Assert.Equal(0.5f, slider.alpha_bar.GetAlpha(), 3);
		EngineHost.RunFrame(0.05f);
		Assert.Equal(60f, slider.move_bar.offsetMin.x, 3);
		Assert.Equal(1f, slider.alpha_bar.GetAlpha(), 3);
	}

	[Fact]
	public void ViewStackShowsThePageNamedAfterTheSelectedTab()
	{
		var g = NewGroup("tabs", "a", "b");
		var stack = Add<ViewStack>("pages", root);
		var pa = Add<RectTransform>("a", stack.gameObject).gameObject;
		var pb = Add<RectTransform>("b", stack.gameObject).gameObject;
		stack.toggleGroup = g;

		// Selecting b from code shows page b at once, makes it the first sibling and hides page a.
		T(g, "b").isOn = true;
		Assert.True(pb.activeSelf);
		Assert.False(pa.activeSelf);
		Assert.Equal(0, pb.transform.GetSiblingIndex());

		EventSystem.current.Click(T(g, "a").gameObject);
		Assert.True(pa.activeSelf);
		// A click cross-fades the pages, both at alpha 0.5 after 0.0625 s. Once the fade is done,
		// page b is deactivated.
		EngineHost.RunFrame(0.0625f);
		Assert.Equal(0.5f, pa.GetComponent<CanvasGroup>().alpha, 3);
		Assert.Equal(0.5f, pb.GetComponent<CanvasGroup>().alpha, 3);
		AnimTests.Frames(3, 0.0625f);
		Assert.Equal(1f, pa.GetComponent<CanvasGroup>().alpha, 3);
		Assert.False(pb.activeSelf);
	}

	// ---- Number entry ----

	[Fact]
	public void NumberInputStepsByClickAndRepeatAndKeepsItsTextInRange()
	{
		// Created inactive so the input and buttons are wired up before NumberInput is enabled.
		var box = Add<NumberInput>("count", root, false);
		var input = Add<InputField>("input", box.gameObject);
		var add = NewButton("add", box.gameObject);
		var dec = NewButton("dec", box.gameObject);
		GraphicsTests.Set(box, "m_Input", input);
		GraphicsTests.Set(box, "m_BtnAdd", add);
		GraphicsTests.Set(box, "m_BtnDec", dec);
		box.MaxValue = 10;
		box.gameObject.SetActive(true);

		// One click and two repeats take the value from 0 to 5. Typing 150 is clamped to MaxValue
		// 10 and disables add, so a further click does nothing.
		EventSystem.current.Click(add.gameObject);
		Repeat(add.gameObject, Pointer());
		Repeat(add.gameObject, Pointer());
		Assert.Equal("5", input.text);
		input.text = "150";
		Assert.Equal("10", input.text);
		Assert.False(add.interactable);
		EventSystem.current.Click(add.gameObject);
		Assert.Equal(10, box.Value);

		// Lowering MaxValue clamps the shown text again. Text that is not a number reads as 0,
		// which also disables dec, so 0 is the bottom here.
		box.MaxValue = 8;
		Assert.Equal("8", input.text);
		Assert.True(add.interactable == false && dec.interactable);
		input.text = "abc";
		Assert.Equal("0", input.text);
		Assert.False(dec.interactable);
	}

	[Fact]
	public void NumberSliderStepsItsSliderByOneWithinItsRange()
	{
		var box = Add<NumberSlider>("volume", root, false);
		var slider = Add<Slider>("slider", box.gameObject);
		slider.maxValue = 3;
		var add = NewButton("add", box.gameObject);
		var dec = NewButton("dec", box.gameObject);
		GraphicsTests.Set(box, "m_Slider", slider);
		GraphicsTests.Set(box, "m_BtnAdd", add);
		GraphicsTests.Set(box, "m_BtnDec", dec);
		box.gameObject.SetActive(true);

		// Four clicks against maxValue 3 stop at 3 and disable add; one dec click enables both
		// buttons again.
		for (int i = 0; i < 4; i++) EventSystem.current.Click(add.gameObject);
		Assert.Equal(3f, slider.value);
		Assert.False(add.interactable);
		EventSystem.current.Click(dec.gameObject);
		Assert.Equal(2f, slider.value);
		Assert.True(add.interactable && dec.interactable);
	}

	// ---- Pointer and drag relays ----

	// A drag as the event system delivers it: one PointerEventData through begin, each move and end, then a drop where it ends.
	static PointerEventData Drag(GameObject go, GameObject dropOn, params Vector2[] path)
	{
		var p = Pointer(path[0].x, path[0].y);
		ExecuteEvents.ExecuteHierarchy(go, p, ExecuteEvents.beginDragHandler);
		for (int i = 1; i < path.Length; i++)
		{
			// delta is taken before the position moves on, so each drag event carries the step
			// from the previous point.
			p.delta = path[i] - p.position;
			p.position = path[i];
			ExecuteEvents.ExecuteHierarchy(go, p, ExecuteEvents.dragHandler);
		}
		ExecuteEvents.ExecuteHierarchy(go, p, ExecuteEvents.endDragHandler);
		// The drop goes to its target after the drag ends, with the same event data.
		if (dropOn != null) ExecuteEvents.ExecuteHierarchy(dropOn, p, ExecuteEvents.dropHandler);
		return p;
	}

	[Fact]
	public void PointerEventHandlerBroadcastsPressAndRelease()
	{
		var h = Add<PointerEventHandler>("bg", root);
		h.gameObject.AddComponent<Image>();
		EventSystem.current.Click(h.gameObject);
		// A click on it broadcasts Down and then Up; the Up data holds the PointerEventData.
		Assert.Equal(new[] { "Down bg", "Up bg" }, screen.Events);
		Assert.NotNull(screen.Data[1].pointerEventData);
	}

	[Fact]
	public void DragEventHandlerReportsTheDragRateAndCancelsTheClickPastTenPixels()
	{
		var h = Add<DragEventHandler>("card", root);
		((RectTransform)h.transform).sizeDelta = new Vector2(200, 100);
		Drag(h.gameObject, null, new Vector2(100, 100), new Vector2(106, 108));
		// Data[1] belongs to the Drag broadcast. A move of (6, 8) is exactly 10 pixels, not past
		// the limit, so the click stays eligible.
		Assert.True(screen.Data[1].pointerEventData.eligibleForClick);
		screen.Data[1].data = MoveDirection.Up; // as a ScrollRect's edge event leaves the shared data

		screen.Events.Clear();
		// The drag's begin is broadcast as Down. Rates are taken against half the 200 × 100 size:
		// the total move (50, 25) gives (0.5, 0.5) and the last step (44, 17) gives (0.44, 0.34).
		// Past ten pixels, the click is canceled.
		var p = Drag(h.gameObject, null, new Vector2(100, 100), new Vector2(106, 108), new Vector2(150, 125));
		Assert.False(p.eligibleForClick);
		Assert.Equal(new[] { "Down card", "Drag card", "Drag card", "EndDrag card" }, screen.Events);
		var drag = screen.Data.Last().drag_data;
		Assert.Equal(new Vector2(0.5f, 0.5f), drag.GetTotalDragRate());
		Assert.Equal(new Vector2(0.44f, 0.34f), drag.GetDeltaDragRate());
		// The broadcast data comes back with data null, even though the earlier broadcast left a
		// value in it.
		Assert.Null(screen.Data.Last().data);

		// A drag with no begin before it is ignored, so no fifth broadcast comes.
		ExecuteEvents.Execute(h.gameObject, Pointer(), ExecuteEvents.dragHandler);
		Assert.Equal(4, screen.Events.Count);
	}

	[Fact]
	public void DragableAndDropableRaiseTheirStaticEvents()
	{
		var item = Add<Dragable>("item", root);
		var slot = Add<Dropable>("slot", root);
		var seen = new List<string>();
		System.Action<Dragable, PointerEventData> begin = (d, p) => seen.Add("begin " + d.name), drag = (d, p) => seen.Add("drag " + d.name), end = (d, p) => seen.Add("end " + d.name);
		System.Action<Dropable, PointerEventData> drop = (d, p) => seen.Add("drop " + d.name);
		Dragable.OnBeginDragEvent += begin;
		Dragable.OnDragEvent += drag;
		Dragable.OnEndDragEvent += end;
		Dropable.OnDropEvent += drop;
		try
		{
			// The stray drag before any begin raises nothing. The full drag then raises begin,
			// drag and end, followed by the slot's drop.
			ExecuteEvents.Execute(item.gameObject, Pointer(), ExecuteEvents.dragHandler);
			Drag(item.gameObject, slot.gameObject, Vector2.zero, new Vector2(30, 0));
			Assert.Equal(new[] { "begin item", "drag item", "end item", "drop slot" }, seen);
		}
		finally
		{
			// The events are static, so the handlers are removed even when an assertion fails.
			Dragable.OnBeginDragEvent -= begin;
			Dragable.OnDragEvent -= drag;
			Dragable.OnEndDragEvent -= end;
			Dropable.OnDropEvent -= drop;
		}
	}

	// ---- Settings save/load ----

	static object Get(object target, string field)
	{
		// Reads a private field declared on the runtime type itself; unlike Set, it does not
		// search base types.
		return target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
	}

	// One panel's controls, not yet shown: a pressed-scale button, a tab group with a switch toggle, a page stack, a number box.
	UIBehaviour[] Panel(string name)
	{
		// The panel starts inactive, so its controls are not enabled while the test configures
		// them.
		var p = Add<RectTransform>(name, root, false).gameObject;
		var btn = NewButton("btn", p);
		var g = Add<ToggleGroup>("tabs", p);
		var t = NewToggle("a", g.gameObject);
		return new UIBehaviour[] { btn, btn.gameObject.AddComponent<ButtonScale>(), g, t, t.gameObject.AddComponent<ToggleSlider>(),
			Add<ViewStack>("pages", p), Add<NumberInput>("num", p) };
	}

	[Fact]
	public void TheControlsSettingsComeBackFromTheirSavedBytes()
	{
		var src = Panel("src");
		var btn = (Button)src[0];
		var colors = btn.colors;
		colors.pressedColor = new Color(1, 0, 0, 1);
		btn.colors = colors;
		GraphicsTests.Set(src[1], "m_scaleStyle", ButtonScaleStyle.bigger1);
		// The enabled flag is saved too: dst's ButtonScale comes back disabled.
		src[1].enabled = false;
		var g = (ToggleGroup)src[2];
		g.allowSwitchOff = g.allowMultiSelect = true;
		g.canChange = g.selectDefault = false;
		g.saveMode = SelectionSaveMode.ByIndex;
		var t = (Toggle)src[3];
		t.isOn = true;
		t.group = g;
		var ts = (ToggleSlider)src[4];
		ts.move_bar = ts.size_bar = (RectTransform)t.transform;
		ts.alpha_bar = t.graphic.canvasRenderer;
		var stack = (ViewStack)src[5];
		stack.toggleTransition = ViewStack.ToggleTransition.None;
		stack.toggleGroup = g;
		stack.sub_name_arr = new[] { "x", "y" };
		var num = (NumberInput)src[6];
		GraphicsTests.Set(num, "m_Input", Add<InputField>("input", num.gameObject));
		GraphicsTests.Set(num, "m_BtnAdd", btn);
		num.ClickStep = 3;
		num.RepeatStep = 4;
		num.MinValue = 1;
		num.MaxValue = 50;

		var dst = Panel("dst");
		// Components are matched by their position in the two arrays, so src and dst must list the
		// same types in the same order.
		RoundTrip(src, dst, new GraphicsTests.Resources());

		Assert.Equal(new Color(1, 0, 0, 1), ((Button)dst[0]).colors.pressedColor);
		Assert.Equal(ButtonScaleStyle.bigger1, Get(dst[1], "m_scaleStyle"));
		Assert.False(dst[1].enabled);
		var g2 = (ToggleGroup)dst[2];
		Assert.True(g2.allowSwitchOff && g2.allowMultiSelect && !g2.canChange && !g2.selectDefault);
		Assert.Equal(SelectionSaveMode.ByIndex, g2.saveMode);
		// t2.graphic, alpha_bar, the stack's group and the number box's add button come back as
		// the very objects from src, while t2.group is dst's own group.
		var t2 = (Toggle)dst[3];
		Assert.True(t2.isOn);
		Assert.Same(g2, t2.group);
		Assert.Same(t.graphic, t2.graphic);
		Assert.Same(ts.alpha_bar, ((ToggleSlider)dst[4]).alpha_bar);
		var stack2 = (ViewStack)dst[5];
		Assert.Equal(ViewStack.ToggleTransition.None, stack2.toggleTransition);
		Assert.Same(g, stack2.toggleGroup);
		Assert.Equal(new[] { "x", "y" }, stack2.sub_name_arr);
		var num2 = (NumberInput)dst[6];
		Assert.Equal(new[] { 3, 4, 1, 50 }, new[] { num2.ClickStep, num2.RepeatStep, num2.MinValue, num2.MaxValue });
		Assert.Same(btn, Get(num2, "m_BtnAdd"));
	}
}
