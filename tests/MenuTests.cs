using System.Linq;
using UI.AppMenu.Carousel;
using UI.AppMenu.Styles;
using UnityEngine;
using Xunit;

// Menus and views: the menu state machine of the local configuration, its transitions, the standard menu, the web view,
// the carousel and the buttons between them, as the host's clicks, drags and keys reach them.
public class MenuTests : PlayerTest
{
	static ApplicationManager StartMenu(bool showedIntro)
	{
		PlayerPrefs.SetInt(UIManager.INTRO_SHOWN_KEY, showedIntro ? 1 : 0);
		ApplicationManager app = StartApp();
		Assert.True(FramesUntil(() => !UIManager.Transitioning && UIManager.CurrentState != UIManager.MENU_STATE_NONE), app.State + " " + UIManager.CurrentState + " " + UIManager.Transitioning);
		return app;
	}

	static string[] Shown()
	{
		GameObject root = GameObject.Find("Element Root");
		return root == null ? new string[0] : root.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name != "").Select(t => t.name.Replace("(Clone)", "")).OrderBy(n => n).ToArray();
	}

	[Fact]
	public void FirstStartShowsTheIntroWhosePagesSwipeAndSkip()
	{
		StartMenu(false);
		Assert.Equal("Intro", UIManager.CurrentState);
		// The controller shows the first page its filter leaves (page one is filtered out by the configuration).
		Assert.True(FramesUntil(() => Shown().Contains("Intro Page 2")));
		Settle();
		UISprite[] balls = GameObject.Find("Page Indicator").GetComponentsInChildren<UISprite>();
		Assert.Equal(new[] { "pageball_on", "pageball_off" }, balls.Select(b => b.spriteName));

		Player.Drag(new Vector2(900, 1000), new Vector2(100, 1000), 6);
		Assert.True(FramesUntil(() => Shown().Contains("Intro Page 3")));
		Settle();
		Assert.DoesNotContain("Intro Page 2", Shown());
		Assert.Equal(new[] { "pageball_off", "pageball_on" }, balls.Select(b => b.spriteName));
		// No page past the last one.
		Player.Drag(new Vector2(900, 1000), new Vector2(100, 1000), 6);
		Frames(20);
		Assert.Contains("Intro Page 3", Shown());
		// Nor on a vertical swipe.
		Player.Drag(new Vector2(540, 1500), new Vector2(540, 500), 6);
		Frames(20);
		Assert.Contains("Intro Page 3", Shown());

		Click("Done Button");
		Settle();
		Assert.Equal(1, PlayerPrefs.GetInt(UIManager.INTRO_SHOWN_KEY));
		Assert.Equal("Splash", UIManager.CurrentState);
		Assert.Equal(new[] { "Panda", "Splash" }, Shown());
	}

	[Fact]
	public void LaterStartShowsTheSplashOnceThenTheMainMenuAndArHidesTheMenus()
	{
		ApplicationManager app = StartMenu(true);
		Assert.Equal("Splash", UIManager.CurrentState);
		Assert.Equal(1 << LayerMask.NameToLayer(GlobalDataKeys.Layers.BACKGROUND_CAMERA_LAYER), ApplicationManager.BackgroundCamera.cullingMask);
		BitL7Logo logo = Object.FindObjectOfType<BitL7Logo>();
		Assert.Equal(BitL7Logo.State.Burst, logo.state);
		Assert.True(FramesUntil(() => logo.state == BitL7Logo.State.FormMesh, 60));
		Assert.True(FramesUntil(() => logo.state == BitL7Logo.State.Control, 60));

		Click("Start Button");
		Assert.Equal(BitL7Logo.State.Implode, logo.state);
		Settle();
		Assert.Equal(new[] { "CarouselMenu", "Panda" }, Shown());
		Assert.Equal(0, ApplicationManager.BackgroundCamera.cullingMask);

		Click("Scan Button");
		Settle();
		Assert.Equal(ApplicationManager.ApplicationState.AR, app.State);
		Assert.Equal(new[] { "4D", "ARMenu" }, Shown());
		// Android's back key runs the overlay's cancel entry: back to the menu, without the splash this time.
		Player.Key(KeyCode.Escape);
		Frames(3);
		Settle();
		Assert.Equal(ApplicationManager.ApplicationState.Menu, app.State);
		Assert.Equal("CarouselMenu", UIManager.CurrentState);
	}

	[Fact]
	public void TransitionsBlockInputLoadOnlyConfiguredStatesAndDestroyWhatLeaves()
	{
		StartMenu(true);
		UIManager.ChangeMenuState("NoSuchState");
		Assert.Equal("Splash", UIManager.CurrentState);
		Assert.False(UIManager.Transitioning);

		GameObject splash = GameObject.Find("Element Root/Splash(Clone)");
		Click("Start Button");
		Assert.True(UIManager.Transitioning);
		UICamera guiCamera = GameObject.Find("GUI Camera").GetComponent<UICamera>();
		Assert.False(guiCamera.enabled);
		Assert.False(UICamera.Click("Home Button"));
		// The splash plays its intro backwards as its outro (0.5 s), then goes.
		Frames(10);
		Assert.True(splash != null && splash.activeSelf);
		Settle();
		Assert.True(splash == null);
		Assert.True(guiCamera.enabled);
		Assert.Equal("CarouselMenu", UIManager.CurrentState);
	}

	[Fact]
	public void StandardMenuIsGeneratedFromTheConfigurationAndItsButtonsOpenTheirTargets()
	{
		StartMenu(true);
		UIManager.ChangeMenuState("StandardMenu");
		Assert.True(FramesUntil(() => GameObject.Find("0:2 Button") != null));
		Settle();
		Transform menu = GameObject.Find("Element Root/StandardMenu(Clone)").transform;
		Assert.Equal("Explore", menu.Find("0 Header/Element Header(Clone)/Menu Anchor/Element/Label").GetComponent<UILabel>().text);
		Transform website = menu.Find("0:1 Button/Element Button(Clone)/Menu Anchor/Element");
		Assert.Equal("Our website", website.Find("Label").GetComponent<UILabel>().text);
		UITexture icon = website.Find("Icon").GetComponent<UITexture>();
		Assert.NotNull(icon.mainTexture);
		Assert.Equal(new Vector3(0.8f, 0.8f, 1f), icon.transform.localScale);

		// The in-app web view gets the button's URL and the frame's size.
		Click("Element Root/StandardMenu(Clone)/0:1 Button/Element Button(Clone)/Menu Anchor/Element");
		Settle();
		Assert.Equal("WebView", UIManager.CurrentState);
		var web = Object.FindObjectOfType<UI.AppMenu.WebView.WebViewBehavior>();
		Assert.Equal("http://www.example.com/about", web.url);
		Assert.Equal(1000, web.width);
		Assert.True(web.zoom && web.pan);
		Player.Key(KeyCode.Escape);
		Frames(3);
		Settle();
		Assert.Equal("StandardMenu", UIManager.CurrentState);

		// The external one goes to the browser and leaves the menu as it is.
		Click("Element Root/StandardMenu(Clone)/0:2 Button/Element Button(Clone)/Menu Anchor/Element");
		Frames(2);
		Assert.Equal("StandardMenu", UIManager.CurrentState);

		// A card column button opens the carousel on that column.
		ElementSpawner.startingCardColumn = UI.Cards.CardColumnType.Offers;
		Click("Element Root/StandardMenu(Clone)/0:0 Button/Element Button(Clone)/Menu Anchor/Element");
		Settle();
		Assert.Equal(UI.Cards.CardColumnType.Discover, ElementSpawner.startingCardColumn);
		Assert.Equal("CarouselMenu", UIManager.CurrentState);
	}

	[Fact]
	public void CarouselSpawnsTheColumnsRotatesByDragAndSnaps()
	{
		StartMenu(true);
		ElementSpawner.startingCardColumn = UI.Cards.CardColumnType.Favorites;
		Click("Start Button");
		Assert.True(FramesUntil(() => GameObject.Find("2 Spawner Offers") != null));
		Rotator rotator = Object.FindObjectOfType<Rotator>();
		float angle = 0;
		rotator.rotateEvent += a => angle = a;
		// After the columns' intros the carousel turns to the starting column.
		Assert.True(FramesUntil(() => angle == -25f, 120));

		Player.Drag(new Vector2(300, 960), new Vector2(420, 960), 12);
		Assert.True(FramesUntil(() => angle > -25f, 30));
		// Released past half a step, it snaps to the first column.
		Assert.True(FramesUntil(() => angle == 0f, 120));

		Click("Element Root/CarouselMenu(Clone)/Spinner/2 Spawner Offers/Card Column(Clone)/Column");
		Assert.True(FramesUntil(() => angle == -50f, 120));
		Assert.Equal("Offers", GameObject.Find("Element Root/CarouselMenu(Clone)/Spinner/2 Spawner Offers/Card Column(Clone)/Column/Title").GetComponent<UILabel>().text);

		// Leaving the carousel closes the spawner branches by its outro's Close event.
		Click("Menu Button");
		Settle();
		Assert.Equal("StandardMenu", UIManager.CurrentState);
		Assert.Null(GameObject.Find("0 Spawner Discover"));
	}

	[Fact]
	public void StylesFromTheConfigurationReachTheWidgets()
	{
		StartMenu(true);
		UIWidget background = GameObject.Find("Element Root/Panda(Clone)/Background").GetComponent<UIWidget>();
		Assert.Equal(new Color(20 / 255f, 40 / 255f, 60 / 255f, 1f), background.color);
		Assert.Equal(0.8f, Resources.Load<UXAppIconStyle>("_AppMenu/_Styles/_IconScales/menuIcon").scale);
	}

	[Fact]
	public void HomeAndSplashButtonsAndGpsAndPrivacyButtons()
	{
		StartMenu(true);
		Click("Start Button");
		Settle();
		string allowGpsKey = ConfigurationManager.CurrentIdentity.AppBrand + GlobalDataKeys.PlayerPrefKeys.ALLOW_GPS_KEY;
		PlayerPrefs.SetInt(allowGpsKey, 0);
		Click("Allow GPS Button");
		Assert.Equal(1, PlayerPrefs.GetInt(allowGpsKey));
		Click("Privacy Button");
		Assert.Equal("CarouselMenu", UIManager.CurrentState);

		Click("Home Button");
		Settle();
		Assert.Equal("StandardMenu", UIManager.CurrentState);
		Click("Home Button");
		Frames(2);
		Assert.Equal("StandardMenu", UIManager.CurrentState);
		// With the splash on, the splash button stays hidden behind the home button while the menu has groups.
		Assert.Null(GameObject.Find("Splash Button"));
	}
}
