/*
 * Tests for the pet card widgets. Each test starts with EngineHost.Reset in the constructor and
 * ends in Dispose, which checks that the engine caught no exceptions. A card's panning is observed
 * through its content RectTransform and its uvRect, which Uv prints to three decimals, and Drag
 * drives the same handler sequence that an event system would. The static PetCardRender.config is
 * cleared for each test because the tests in this assembly run one at a time but share statics.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// PetCardRender (a card texture panned through its ScrollRect) and PetCardSwitcher (a cross-fade between two cards).
public class PetCardTests : System.IDisposable
{
	const float DT = 1 / 30f;

	public PetCardTests()
	{
		// xUnit builds a new instance for each test, so this setup runs before every test.
		EngineHost.Reset(Path.GetTempPath(), "002_UnityEngine/Resources", false);
		// With config null, each card falls back to its texture's own size, as the second test
		// shows.
		PetCardRender.config = null;
	}

	/// <summary>
	/// xUnit calls Dispose after each test, so any exception the engine caught during a test fails
	/// that test.
	/// </summary>
	public void Dispose() { Assert.Empty(EngineHost.Exceptions); }

	static RectTransform Content(PetCardRender card) { return (RectTransform)card.transform.FindChild("content"); }
	static string Uv(Rect r) { return string.Format("{0:0.###},{1:0.###},{2:0.###},{3:0.###}", r.x, r.y, r.width, r.height); }

	// Drags the card by dx as the event system does: press, begin, one move, a frame, release.
	static void Drag(PetCardRender card, float dx)
	{
		var data = new PointerEventData(null) { button = PointerEventData.InputButton.Left, position = new Vector2(640, 360), drag_flags = PointerEventData.DragFlags.Horizontal };
		var go = card.gameObject;
		ExecuteEvents.ExecuteHierarchy<IInitializePotentialDragHandler>(go, data, (h, d) => h.OnInitializePotentialDrag((PointerEventData)d));
		ExecuteEvents.ExecuteHierarchy<IBeginDragHandler>(go, data, (h, d) => h.OnBeginDrag((PointerEventData)d));
		data.position += new Vector2(dx, 0);
		ExecuteEvents.ExecuteHierarchy<IDragHandler>(go, data, (h, d) => h.OnDrag((PointerEventData)d));
		EngineHost.RunFrame(DT);
		ExecuteEvents.ExecuteHierarchy<IEndDragHandler>(go, data, (h, d) => h.OnEndDrag((PointerEventData)d));
	}

	[Fact]
	public void ACardIsSizedByItsPetsConfigAndShowsThePartOfTheTextureUnderTheView()
	{
		// The first two numbers give the content size and the last two its anchored position, as
		// the asserts below show.
		PetCardRender.config = new Dictionary<string, string> { { "1023.1", "400,400,0.5,0.5,100,0" } };
		var card = GraphicsTests.Make<PetCardRender>(200, 200);
		// The trailing number of the name is the pet id, and the card's default type is 1, so the
		// key looked up is 1023.1.
		card.texture = new Texture2D(512, 512) { name = "Pet_1023" };
		var content = Content(card);
		Assert.Same(content, card.GetComponent<ScrollRect>().content);
		Assert.Equal(new Vector2(400, 400), content.sizeDelta);
		Assert.Equal(new Vector2(100, 0), content.anchoredPosition);
		// With 400 of content in a 200 view, the visible share is 0.5 in each direction. If the
		// content were centred, the view would see 100..300 across, giving u = 0.25; the content
		// sits 100 to the right, so the view sees 0..200 and u = 0, while v stays 0.25.
		Assert.Equal("0,0.25,0.5,0.5", Uv(card.uvRect));

		// Dragging left by 100 brings the content back to the centre, so u = 0.25.
		Drag(card, -100);
		Assert.Equal("0.25,0.25,0.5,0.5", Uv(card.uvRect));
		// Forcing a canvas update rebuilds the mesh, so the vertex uvs can be read.
		CanvasUpdateRegistry.instance.PerformUpdate();
		var centre = card.canvasRenderer.vertices.Skip(16).First();
		Assert.Equal("0.3,0.3", string.Format("{0:0.###},{1:0.###}", centre.uv0.x, centre.uv0.y));
	}

	[Fact]
	public void WithoutItsConfigACardTakesTheTexturesSizeCentredAndOnlyAnAnimatedCardTakesTheStartPanAndClicks()
	{
		var root = new GameObject("panel", typeof(RectTransform));
		// The raycaster and EventSystem are here for the Click checks below.
		root.AddComponent<GraphicRaycaster>();
		new GameObject("events").AddComponent<EventSystem>();
		var card = GraphicsTests.Make<PetCardRender>(200, 200, root.transform);
		card.texture = new Texture2D(400, 100) { name = "pet7" };
		// Without a config entry, the content takes the texture's 400x100 size with no offset;
		// centred, the 200-wide view sees 100..300 of 400, so u = 0.25.
		Assert.Equal(new Vector2(400, 100), Content(card).sizeDelta);
		Assert.Equal(Vector2.zero, Content(card).anchoredPosition);
		Assert.Equal("0.25,0,0.5,1", Uv(card.uvRect)); // the short content is padded to the view's height

		// The key is "<pet id>.<type>"; no such key (a name without a trailing number is pet 0) or a value without 6 numbers gets the default.
		PetCardRender.config = new Dictionary<string, string> { { "7.2", "400,400,0,0,50,60" }, { "7.1", "300,300" }, { "12.1", "100,100,0,0,0,0" } };
		card.texture = new Texture2D(512, 512) { name = "pet12_b" };
		Assert.Equal(new Vector2(512, 512), Content(card).sizeDelta);
		card.texture = new Texture2D(256, 256) { name = "pet7" };
		Assert.Equal(new Vector2(256, 256), Content(card).sizeDelta);
		((IPropertiesOwner)card).LoadProperties(new Dictionary<string, object> { { "m_type", PetCardType.Type2 }, { "m_PlayAnim", true } });
		// After the switch to Type2 with animation on, the next texture looks up 7.2, which has
		// all six numbers: size 400x400 and a start pan of (50, 60).
		card.texture = new Texture2D(512, 512) { name = "pet7" };
		Assert.Equal(new Vector2(400, 400), Content(card).sizeDelta);
		Assert.Equal(new Vector2(50, 60), Content(card).anchoredPosition);
		// An animated card answers a click itself.
		Assert.Same(card.gameObject, EventSystem.current.Click(card.gameObject));

		((IPropertiesOwner)card).LoadProperties(new Dictionary<string, object> { { "m_type", PetCardType.Type2 }, { "m_PlayAnim", false } });
		// After toggling enabled, the settings loaded just before take effect: with animation off,
		// the content goes back to no offset and the card no longer takes clicks.
		card.enabled = false;
		card.enabled = true;
		Assert.Equal(Vector2.zero, Content(card).anchoredPosition);
		Assert.Null(EventSystem.current.Click(card.gameObject));
	}

	[Fact]
	public void ACardFadesToItsTargetAlphaAndDropsItsTextureOnceHidden()
	{
		var card = GraphicsTests.Make<PetCardRender>(200, 200);
		card.texture = new Texture2D(8, 8);
		// Alpha moves toward 0 by 2 per second, so after 0.25 s it is 1 - 2 * 0.25 = 0.5.
		card.SetTargetAlpha(0, 2);
		EngineHost.RunFrame(0.25f);
		Assert.Equal(0.5f, card.canvasRenderer.GetAlpha(), 3);
		Assert.NotNull(card.texture);
		// Another 0.5 s would reach -0.5, so alpha stops at 0, and reaching 0 drops the texture.
		EngineHost.RunFrame(0.5f);
		Assert.Equal(0f, card.canvasRenderer.GetAlpha());
		Assert.Null(card.texture);
	}

	[Fact]
	public void TheSwitcherFadesTheNewCardInOverTheOldOne()
	{
		// Adding the switcher builds two child cards; after the first second, card 1 is fully
		// shown and card 0 is hidden.
		var sw = new GameObject("switcher", typeof(RectTransform)).AddComponent<PetCardSwitcher>();
		var card0 = sw.transform.FindChild("card 0").GetComponent<PetCardRender>();
		var card1 = sw.transform.FindChild("card 1").GetComponent<PetCardRender>();
		EngineHost.RunFrame(1f);
		Assert.Equal(0f, card0.canvasRenderer.GetAlpha());
		Assert.Equal(1f, card1.canvasRenderer.GetAlpha());

		var a = new Texture2D(8, 8);
		// The new texture goes to the hidden card. The shown card moves to sibling index 0,
		// beneath the other, and both change by 1 per second, so they cross at 0.5 after half a
		// second.
		sw.SetTexture(a);
		Assert.Same(a, sw.texutre);
		Assert.Equal(0, card1.transform.GetSiblingIndex());
		EngineHost.RunFrame(0.5f);
		Assert.Equal(0.5f, card0.canvasRenderer.GetAlpha(), 3);
		Assert.Equal(0.5f, card1.canvasRenderer.GetAlpha(), 3);

		// The next texture goes the other way: card 0 drops to the bottom and fades out, and once
		// hidden it loses its texture.
		sw.SetTexture(new Texture2D(8, 8));
		Assert.Equal(0, card0.transform.GetSiblingIndex());
		EngineHost.RunFrame(1f);
		Assert.Equal(0f, card0.canvasRenderer.GetAlpha());
		Assert.Null(card0.texture);
		Assert.Equal(1f, card1.canvasRenderer.GetAlpha());
	}

	// A loaded texture with a resource id, as the game's loaders hand one over.
	class Dyn : IDynTexture
	{
		/// <summary>
		/// Always done, with its texture made up front, so the listener calls are ignored; the
		/// colours are white and the image type is its default.
		/// </summary>
		public Dyn(string id) { res_id = id; Texture = new Texture2D(8, 8) { name = id }; }
		public string res_id { get; private set; }
		public Texture Texture { get; private set; }
		public ImageType ImageType { get { return default(ImageType); } }
		public Color ImageColor { get { return Color.white; } }
		public Color ImageColor2 { get { return Color.white; } }
		public Color ImageColor3 { get { return Color.white; } }
		public bool IsDone { get { return true; } }
		public void AddListener(Action callback) { }
		public void RemoveListener(Action callback) { }
	}

	[Fact]
	public void TheSwitcherIgnoresTheResourceItAlreadyShows()
	{
		var sw = new GameObject("switcher", typeof(RectTransform)).AddComponent<PetCardSwitcher>();
		var card0 = sw.transform.FindChild("card 0").GetComponent<PetCardRender>();
		sw.SetDynTexture(new Dyn("pet5"));
		// This call carries the same res_id as the one shown and changes nothing, so card 0 keeps
		// the first texture.
		sw.SetDynTexture(new Dyn("pet5"));
		Assert.Same(card0.texture, sw.texutre);
		Assert.Equal("pet5", card0.DynTexture.res_id);
		// A new id goes to the other card, and card 0 still holds pet5.
		sw.SetDynTexture(new Dyn("pet6"));
		Assert.Equal("pet6", sw.texutre.name);
		Assert.Equal("pet5", card0.DynTexture.res_id);
	}

	// Resource strip/restore and settings

	[Fact]
	public void ACardDropsItsTextureToAnIdGetsItBackResizedAndSavesItsSettingsOnce()
	{
		var res = new GraphicsTests.Resources();
		var card = GraphicsTests.Make<PetCardRender>(200, 200);
		card.texture = new Texture2D(400, 300) { name = "pet3" };
		((IResourceOwner)card).ClearResource(res);
		// ClearResource lets go of the texture. LoadResource gets it back from the resources under
		// the texture's name and sizes the content by the config in force at that point, here
		// 600x600.
		Assert.Null(card.texture);
		PetCardRender.config = new Dictionary<string, string> { { "3.1", "600,600,0.5,0.5,0,0" } };
		((IResourceOwner)card).LoadResource(res);
		Assert.Same(res.byId["pet3"], card.texture);
		Assert.Equal(new Vector2(600, 600), Content(card).sizeDelta);

		var props = new Dictionary<string, object>();
		((IPropertiesOwner)card).SaveProperties(props);
		// Saving writes the defaults: Type1 with animation on.
		Assert.Equal(PetCardType.Type1, props["m_type"]);
		Assert.Equal(true, props["m_PlayAnim"]);
		// Keys are added rather than overwritten, so saving twice into one dictionary throws;
		// loading needs both keys to be present.
		Assert.Throws<System.ArgumentException>(() => ((IPropertiesOwner)card).SaveProperties(props));
		Assert.Throws<KeyNotFoundException>(() => ((IPropertiesOwner)card).LoadProperties(new Dictionary<string, object>()));
	}
}
