/*
 * Builds menus by hand on a booted UI scene and checks dialog stacking and the mask, link buttons
 * per store and device, and pad focus with the back key. It also covers click throttling during
 * fades, scrolling panels and cover flow, and the screen layout helpers. Menu boots the host and
 * the UI scene and comes first in each test. Spawn copies a prepared prefab through UIManager, so
 * fields set on the prefab beforehand carry over to the copy. Tests that change static platform,
 * device or screen values restore them in finally blocks, because statics outlive a single test.
 */
using System.Linq;
using UnityEngine;
using Unibill.Impl;
using Xunit;

/// <summary>Dialogs, links, menu navigation by pad and the screen helpers.</summary>
public class MenuTests {
	static void Menu() {
		Host.Boot();
		UIScene.SetUp();
	}

	static T Spawn<T>(T prefab) where T : Component {
		// Returns the component of the same type found on the spawned copy, not the one on the
		// prefab passed in.
		return Singleton<UIManager>.Instance.SpawnPrefab(prefab.gameObject).GetComponent<T>();
	}

	static int Mask() {
		// Reads the depth of the first UIPanel under Mask, including inactive ones, because the
		// mask's panel is hidden when no dialog shows.
		return GameObject.Find("Mask").GetComponentsInChildren<UIPanel>(true)[0].depth;
	}

	[Fact]
	public void DialogsStackWithTheMaskBetweenAndOnlyTheTopTakesClicks() {
		Menu();
		WindowManager windows = Singleton<WindowManager>.Instance;
		UIDialogBox first = Spawn(UIScene.Dialog<UIDialogBox>("First"));
		// The close button cancels the first dialog, and its Pressed child shows only while
		// OnPress holds the button down.
		GameObject firstClose = UIScene.Button(first.gameObject, "Close", first, 0, UIDialogBoxButton.Action.Cancel);
		GameObject pressed = Host.Child(firstClose, "Pressed");
		firstClose.AddComponent<UIButtonActivateWhenPressed>().target = pressed;
		windows.ShowDialog(first);
		EngineHost.RunSeconds(0.5f);
		// The button's pressed look shows only while it is held.
		Assert.False(pressed.activeSelf);
		firstClose.SendMessage("OnPress", true);
		Assert.True(pressed.activeSelf);
		firstClose.SendMessage("OnPress", false);
		Assert.False(pressed.activeSelf);
		// With one dialog open, its panels reach depth 112 and the mask sits below them at 101.
		Assert.Equal(112, first.MaxPanelDepth);
		Assert.Equal(101, Mask());
		Assert.Equal(Vector3.one, first.transform.localScale);

		int answer = -1;
		// The answer arrives through the callback, and the accept button answers 1.
		Singleton<UIManager>.Instance.ShowDialog("RateUs", "AcceptButton", "MaybeLater", null, value => answer = value);
		UIConfirmationBox box = Assert.IsType<UIConfirmationBox>(UIScene.Top());
		// The second dialog stacks above the first: its panels reach 122 and the mask moves to
		// 113, one above the first dialog's 112, so clicks on the first dialog are refused.
		Assert.Equal(122, box.MaxPanelDepth);
		Assert.Equal(113, Mask());
		Assert.False(box.title.activeSelf);
		Assert.False(UIScene.Click(firstClose));
		Assert.True(UIScene.Click(box.acceptButton2));
		Assert.Equal(1, answer);
		Assert.False(box.gameObject.activeSelf);
		// The closed dialog's panel depth returns to 0, and the mask drops to 100 under the first
		// dialog again.
		Assert.Equal(0, box.GetComponent<UIPanel>().depth);
		Assert.True(windows.IsDialogTop(first));
		Assert.Equal(100, Mask());

		// Cancel closes with its tween and answers nothing; the mask goes with the last dialog.
		Assert.True(UIScene.Click(firstClose));
		Assert.Equal(Vector3.zero, first.transform.localScale);
		Assert.False(first.gameObject.activeSelf);
		Assert.False(windows.AnyDialogShowing());
		Assert.False(GameObject.Find("Mask").GetComponentsInChildren<UIPanel>(true)[0].gameObject.activeSelf);

		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void CreditsAndWebLinksOpenTheirPagesForTheStoreAndDevice() {
		Menu();
		// The links are set on the prefab before spawning: a more-games link for each store, a
		// localization link, and a plain web link on a collider.
		UICreditsDialog credits = UIScene.Dialog<UICreditsDialog>("Credits");
		credits.androidMoreGamesString = "https://play.example.com/more";
		credits.amazonMoreGamesString = "https://amazon.example.com/more";
		credits.japaneseLocLink = "https://loc.example.jp";
		GameObject more = UIScene.Button(credits.gameObject, "More", credits, 1);
		GameObject loc = UIScene.Button(credits.gameObject, "Loc", credits, 2);
		GameObject site = Host.Child(credits.gameObject, "Site");
		site.AddComponent<BoxCollider>();
		site.AddComponent<GoToWebLink>().url = "https://www.example.com";
		credits = Spawn(credits);
		Singleton<WindowManager>.Instance.ShowDialog(credits);
		try {
			UIScene.Click(credits.transform.Find("More").gameObject);
			UIScene.Click(credits.transform.Find("Loc").gameObject);
			UIScene.Click(credits.transform.Find("Site").gameObject);
			// After the three default clicks the store and TV flags change. Per the expected list,
			// More and Loc open nothing while TV is set, and More opens the other store's page
			// once the last billing platform is set.
			Unibiller.BillingPlatform = BillingPlatform.AmazonAppstore;
			PlatformDevice.IsTV = true;
			UIScene.Click(credits.transform.Find("More").gameObject);
			UIScene.Click(credits.transform.Find("Loc").gameObject);
			Unibiller.BillingPlatform = BillingPlatform.Amazon;
			UIScene.Click(credits.transform.Find("More").gameObject);
		} finally {
			// The static platform and device flags are restored even if a click throws.
			Unibiller.BillingPlatform = BillingPlatform.GooglePlay;
			PlatformDevice.IsTV = false;
		}
		// Opened URLs are recorded in the order they were opened.
		Assert.Equal(new[] { "https://play.example.com/more", "https://loc.example.jp", "https://www.example.com", "https://amazon.example.com/more" }, Application.OpenedURLs);
		// The links leave the dialog open.
		Assert.True(Singleton<WindowManager>.Instance.IsDialogTop(credits));
	}

	static FocusableSprite Focus(string name, UIDialogBox dialog = null) {
		// Builds a focus target with a collider and a sprite that shows focus, optionally tied to
		// a dialog.
		GameObject go = new GameObject(name);
		go.AddComponent<BoxCollider>();
		FocusableSprite focus = go.AddComponent<FocusableSprite>();
		focus.focusSprite = go.AddComponent<UISprite>();
		focus.parentDialog = dialog;
		return focus;
	}

	[Fact]
	public void ThePadMovesFocusClicksTheFocusedButtonAndBackAnswersTheTopDialog() {
		Menu();
		new GameObject("Input").AddComponent<TouchController>();
		FocusableSprite play = Focus("Play");
		FocusableSprite store = Focus("Store");
		play.focusedByDefault = true;
		play.focusRight = store;
		store.focusLeft = play;
		store.gameObject.AddComponent<GoToWebLink>().url = "https://store.example.com";
		// One frame lets the default focus settle on Play, which shows the buttonGreen sprite.
		EngineHost.RunFrame();
		Assert.True(play.Focused);
		Assert.Equal("buttonGreen", play.focusSprite.spriteName);

		// Tilting right for two frames and then releasing moves focus along play.focusRight, and
		// the unfocused Play goes back to buttonBrown.
		Input.SetAxis("Horizontal", 1f);
		EngineHost.RunFrames(2);
		Input.SetAxis("Horizontal", 0f);
		EngineHost.RunFrames(2);
		Assert.False(play.Focused);
		Assert.True(store.Focused);
		Assert.Equal("buttonBrown", play.focusSprite.spriteName);
		// Jump clicks the focused button, which opens the store link.
		UIScene.Press("Jump");
		Assert.Equal(new[] { "https://store.example.com" }, Application.OpenedURLs);

		// With a dialog up, only its own controls move and the back key answers it alone.
		UIDialogBox dialog = Spawn(UIScene.Dialog<UIDialogBox>("Quit"));
		// The dialog's No button and a menu-level handler both respond to Back, but only the
		// dialog's should answer while the dialog is up.
		GameObject no = UIScene.Button(dialog.gameObject, "No", dialog, 0, UIDialogBoxButton.Action.Cancel);
		no.AddComponent<RespondToBackKey>().parentDialog = dialog;
		GameObject menuBack = new GameObject("MenuBack");
		menuBack.AddComponent<BoxCollider>();
		menuBack.AddComponent<RespondToBackKey>();
		menuBack.AddComponent<GoToWebLink>().url = "https://back.example.com";
		Singleton<WindowManager>.Instance.ShowDialog(dialog);
		EngineHost.RunSeconds(0.5f);
		// Store stays focused, because the left tilt does not reach controls outside the open
		// dialog.
		Input.SetAxis("Horizontal", -1f);
		EngineHost.RunFrames(2);
		Input.SetAxis("Horizontal", 0f);
		Assert.True(store.Focused);
		// Back closes the dialog through its No button without opening the menu's back link; a
		// second Back, after the dialog is gone, opens that link.
		UIScene.Press("Back");
		EngineHost.RunSeconds(0.5f);
		Assert.False(Singleton<WindowManager>.Instance.AnyDialogShowing());
		Assert.Single(Application.OpenedURLs);
		EngineHost.RunSeconds(0.5f);
		UIScene.Press("Back");
		Assert.Equal("https://back.example.com", Application.OpenedURLs.Last());

		// A selector hands focus on to its first shown target; that button's tween runs only while it is focused.
		FocusableTween options = new GameObject("Options", typeof(BoxCollider)).AddComponent<FocusableTween>();
		TweenScale grow = options.gameObject.AddComponent<TweenScale>();
		grow.to = new Vector3(2f, 2f, 2f);
		grow.enabled = false;
		options.tween = grow;
		options.focusLeft = store;
		options.gameObject.AddComponent<GoToWebLink>().url = "https://options.example.com";
		FocusSelector selector = new GameObject("Selector").AddComponent<FocusSelector>();
		// The first target is deactivated, so the selector hands focus on to the options button.
		selector.potentialFocusTargets = new Focusable[] { Focus("Hidden"), options };
		selector.potentialFocusTargets[0].gameObject.SetActive(false);
		store.focusRight = selector;
		EngineHost.RunSeconds(0.5f);
		Pad("Horizontal", 1f);
		Assert.True(options.Focused);
		Assert.False(store.Focused);
		EngineHost.RunSeconds(0.5f);
		// Half a second of focus grows the options button toward scale 2, and a range of 1.5 to
		// 1.7 shows the tween partway through.
		Assert.InRange(options.transform.localScale.x, 1.5f, 1.7f);
		UIScene.Press("Jump");
		Assert.Equal("https://options.example.com", Application.OpenedURLs.Last());
		// Moving focus away disables the tween and resets the scale to one.
		Pad("Horizontal", -1f);
		Assert.True(store.Focused);
		Assert.False(options.tween.enabled);
		Assert.Equal(Vector3.one, options.transform.localScale);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>Tilts the pad's stick for two frames, then lets it go.</summary>
	static void Pad(string axis, float value) {
		// Releasing before returning leaves the axis at zero for the steps that follow.
		Input.SetAxis(axis, value);
		EngineHost.RunFrames(2);
		Input.SetAxis(axis, 0f);
		EngineHost.RunFrames(2);
	}

	[Fact]
	public void OneClickGetsThroughPerIntervalAndNoneDuringAScreenFade() {
		Menu();
		// ProposeClick admits one collider per interval. A repeat from the same collider passes;
		// another collider fails until 0.25 seconds have passed or ClearClickFocus is called.
		ClickFocusManager clicks = Singleton<ClickFocusManager>.Instance;
		CameraTransitionController fade = Singleton<CameraTransitionController>.Instance;
		fade.SnapFromBlack();
		EngineHost.RunFrame();
		Collider a = new GameObject("A").AddComponent<BoxCollider>();
		Collider b = new GameObject("B").AddComponent<BoxCollider>();
		Assert.True(clicks.ProposeClick(a));
		Assert.False(clicks.ProposeClick(b));
		Assert.True(clicks.ProposeClick(a));
		EngineHost.RunSeconds(0.25f);
		Assert.True(clicks.ProposeClick(b));
		clicks.ClearClickFocus();
		Assert.True(clicks.ProposeClick(a));
		EngineHost.RunSeconds(0.25f);
		// No click passes while the screen fades to black or once it is black, and SnapFromBlack
		// lets clicks through again.
		fade.ToBlack();
		Assert.False(clicks.ProposeClick(b));
		EngineHost.RunSeconds(1f);
		Assert.False(clicks.ProposeClick(b));
		fade.SnapFromBlack();
		Assert.True(clicks.ProposeClick(b));
	}

	static GameObject[] Items(ScrollingPanel panel, int count, Vector3 step) {
		// Places count children step apart, each with a sprite and marked as a selectable child of
		// the panel.
		return Enumerable.Range(0, count).Select(i => {
			GameObject item = Host.Child(panel.gameObject, "Item" + i);
			item.transform.localPosition = step * i;
			item.AddComponent<UISprite>();
			item.AddComponent<ScrollingPanelContents>().includeAsSelectableChild = true;
			return item;
		}).ToArray();
	}

	static T Panel<T>(string name) where T : ScrollingPanel {
		// The clip panel is 300 by 100, and the scroller snaps horizontally to its children with a
		// spring of 8.
		GameObject clip = UIScene.Prefab(name);
		UIPanel panel = clip.AddComponent<UIPanel>();
		panel.baseClipRegion = new Vector4(0, 0, 300, 100);
		T scroller = UIScene.Add<T>(clip, "Contents");
		scroller.scrollHorizontal = true;
		scroller.applyConstraint = ScrollingPanel.ConstraintType.SnapToChildren;
		scroller.informChildrenOfSelection = true;
		scroller.useSpring = true;
		scroller.springAmount = 8f;
		return scroller;
	}

	[Fact]
	public void ScrollingPanelsSnapToTheChildTheArrowOrFocusPicks() {
		Menu();
		ScrollingPanel panel = Panel<ScrollingPanel>("Achievements");
		GameObject[] items = Items(panel, 3, new Vector3(100f, 0f, 0f));
		GameObject arrowObject = Host.Child(panel.transform.parent.gameObject, "Right");
		ScrollingPanelArrow arrow = arrowObject.AddComponent<ScrollingPanelArrow>();
		arrow.scrollingPanel = panel;
		arrow.initialRepeatDelay = 0.5f;
		arrow.repeatDelay = 0.2f;
		panel.transform.parent.gameObject.SetActive(true);
		EngineHost.RunFrames(2);
		Assert.Same(items[0], panel.SelectedChild);

		// A press and release of the arrow selects the next child; the panel then scrolls by -100,
		// and the clip offset moves by +100 to match.
		arrow.OnPress(true);
		arrow.OnPress(false);
		EngineHost.RunSeconds(3f);
		Assert.Same(items[1], panel.SelectedChild);
		Assert.Equal(-100f, panel.ScrollOffset.x, 2);
		Assert.Equal(100f, panel.GetComponentInParent<UIPanel>().clipOffset.x, 2);

		// Held down, the arrow steps on after its delay and stops at the last child.
		arrow.OnPress(true);
		// Held for one second, the arrow repeats every 0.2 seconds after its 0.5-second initial
		// delay, but selection stops at the third and last child, at -200.
		EngineHost.RunSeconds(1f);
		arrow.OnPress(false);
		EngineHost.RunSeconds(3f);
		Assert.Same(items[2], panel.SelectedChild);
		Assert.Equal(-200f, panel.ScrollOffset.x, 2);

		// A drag on a child that stops between children springs back to the nearest (the UI camera maps one pixel to one unit).
		Camera ui = new GameObject("UI Camera", typeof(Camera), typeof(GuiCamera)).GetComponent<Camera>();
		ui.orthographic = true;
		ui.transform.position = new Vector3(0f, 0f, -10f);
		EngineHost.RunFrame();
		UICamera.currentCamera = ui;
		UICamera.currentTouch = new UICamera.MouseOrTouch { pos = new Vector2(900f, 360f) };
		UICamera.lastHit = new RaycastHit { point = new Vector3(900f, 360f, 0f) };
		items[2].SendMessage("OnPress", true);
		// Dragging 70 pixels right from -200 gives -130. On release, -130 is nearer child 1 at
		// -100 than child 2 at -200, so the panel springs there.
		UICamera.currentTouch.pos.x += 70f;
		items[2].SendMessage("OnDrag", Vector2.zero);
		Assert.Equal(-130f, panel.ScrollOffset.x, 2);
		items[2].SendMessage("OnPress", false);
		EngineHost.RunSeconds(3f);
		Assert.Same(items[1], panel.SelectedChild);
		Assert.Equal(-100f, panel.ScrollOffset.x, 2);

		// On the pad, up and down on the achievements list step it a child at a time; on a scroll bar they move the bar.
		new GameObject("Input").AddComponent<TouchController>();
		// A vertical list without a spring, with rows 100 apart, which FocusableAchievements
		// scrolls by 100 per pad step.
		ScrollingPanel list = Panel<ScrollingPanel>("List");
		list.scrollHorizontal = false;
		list.scrollVertical = true;
		list.useSpring = false;
		GameObject[] rows = Items(list, 3, new Vector3(0f, -100f, 0f));
		list.transform.parent.gameObject.SetActive(true);
		FocusableAchievements achievements = new GameObject("Achievements").AddComponent<FocusableAchievements>();
		achievements.scrollingPanel = list;
		achievements.scrollAmount = 100f;
		achievements.focusUp = achievements.focusDown = achievements;
		achievements.focusedByDefault = true;
		FocusableScrollBar bar = new GameObject("Bar").AddComponent<FocusableScrollBar>();
		bar.scrollBar = bar.gameObject.AddComponent<UIScrollBar>();
		bar.focusUp = bar.focusDown = bar;
		achievements.focusRight = bar;
		EngineHost.RunFrames(2);
		// Down selects row 1 and scrolls the list to y 100, and up returns to row 0.
		Pad("Vertical", -1f);
		Assert.Same(rows[1], list.SelectedChild);
		Assert.Equal(100f, list.ScrollOffset.y, 2);
		Pad("Vertical", 1f);
		Assert.Same(rows[0], list.SelectedChild);
		// Right moves focus to the scroll bar, where down, down and up leave the bar's value at
		// 0.1.
		Pad("Horizontal", 1f);
		Pad("Vertical", -1f);
		Pad("Vertical", -1f);
		Pad("Vertical", 1f);
		Assert.Equal(0.1f, bar.scrollBar.value, 3);
		Assert.Empty(EngineHost.Errors);

		// ScrollToTop puts its scroll view back at the top on start, and on each enable only with resetOnEnable.
		GameObject mail = new GameObject("Mail", typeof(UIPanel), typeof(UIScrollView));
		ScrollToTop top = mail.AddComponent<ScrollToTop>();
		mail.transform.localPosition = new Vector3(0f, 150f, 0f);
		EngineHost.RunFrame();
		// The first frame runs Start, which puts the view back at the top.
		Assert.Equal(Vector3.zero, mail.transform.localPosition);
		mail.transform.localPosition = new Vector3(0f, 150f, 0f);
		mail.SetActive(false);
		mail.SetActive(true);
		// Without resetOnEnable, enabling again keeps the moved position.
		Assert.Equal(150f, mail.transform.localPosition.y);
		top.resetOnEnable = true;
		mail.SetActive(false);
		mail.SetActive(true);
		Assert.Equal(Vector3.zero, mail.transform.localPosition);
	}

	[Fact]
	public void CoverFlowShrinksAndDarkensChildrenAwayFromTheCentre() {
		Menu();
		// Cover flow at amount 400, with minimum scale 0.5 and black at its darkest: farther
		// children are smaller, the third is darker, and the centred child draws above the rest.
		CoverFlowPanel flow = Panel<CoverFlowPanel>("Flow");
		flow.amount = 400f;
		flow.minimumScaleAmount = 0.5f;
		flow.tintAtDarkest = Color.black;
		GameObject[] items = Items(flow, 3, new Vector3(100f, 0f, 0f));
		flow.transform.parent.gameObject.SetActive(true);
		EngineHost.RunFrames(2);
		Assert.Same(items[0], flow.SelectedChild);
		Assert.Equal(1f, items[0].transform.localScale.x, 3);
		Assert.True(items[1].transform.localScale.x < 1f);
		Assert.True(items[2].transform.localScale.x < items[1].transform.localScale.x);
		Assert.True(items[2].GetComponent<UISprite>().color.r < 1f);
		Assert.True(items[0].GetComponent<UISprite>().depth > items[2].GetComponent<UISprite>().depth);
	}

	[Fact]
	public void ScreenHelpersPlaceStretchAndShowByStoreTvAndQuality() {
		Menu();
		// A HUD root holding a tagged relative-position child, a stretched sprite, platform and
		// quality filters, and an FPS label.
		GameObject root = UIScene.Prefab("Hud");
		GameObject corner = Host.Child(root, "Corner");
		corner.tag = "GUIRelativePosition";
		corner.transform.localPosition = new Vector3(0.5f, 0.25f, 3f);
		root.AddComponent<GUIRelativePositioner>();
		UISprite fill = UIScene.Add<UISprite>(root, "Back");
		StretchToFit stretch = fill.gameObject.AddComponent<StretchToFit>();
		stretch.stretchHorizontal = true;
		GameObject amazonOnly = Host.Child(root, "AmazonOnly");
		amazonOnly.AddComponent<ShowOnPlatform>().amazon = true;
		GameObject everywhere = Host.Child(root, "Everywhere");
		ShowOnPlatform show = everywhere.AddComponent<ShowOnPlatform>();
		show.android = show.amazon = true;
		GameObject fancy = Host.Child(root, "Fancy");
		fancy.AddComponent<RemoveOnQuality>().qualityToRemoveFrom = QualityControlManager.DeviceQuality.Medium;
		UILabel fps = UIScene.Add<UILabel>(root, "FPS");
		fps.gameObject.AddComponent<FPSCounter>().label = fps;
		root.SetActive(true);
		EngineHost.RunSeconds(1.2f);
		// The relative position 0.5, 0.25 maps to 0.5 × 1280 = 640 and 0.25 × 720 = 180 on the
		// 1280 by 720 screen, and z stays at 3.
		Assert.Equal(new Vector3(640f, 180f, 3f), corner.transform.localPosition);
		// The horizontally stretched sprite is expected to be 1281 wide on the 1280-wide screen.
		Assert.Equal(1281, fill.width);
		// On the default store, the object flagged for one store only is hidden, while the one
		// flagged for both stays; the quality filter leaves Fancy active here.
		Assert.False(amazonOnly.activeSelf);
		Assert.True(everywhere.activeSelf);
		Assert.True(fancy.activeSelf);
		// After 1.2 seconds on the stepped host, the FPS counter shows 30.00.
		Assert.Equal("30.00", fps.text);

		// On a TV, an object flagged only for android is hidden.
		PlatformDevice.IsTV = true;
		try {
			GameObject tv = UIScene.Prefab("TV");
			GameObject phoneOnly = Host.Child(tv, "PhoneOnly");
			phoneOnly.AddComponent<ShowOnPlatform>().android = true;
			tv.SetActive(true);
			EngineHost.RunFrame();
			Assert.False(phoneOnly.activeSelf);
		} finally {
			PlatformDevice.IsTV = false;
		}

		// A 1024 by 768 screen makes FOVAspect apply its iPadFieldOfView of 45 on enable, and the
		// screen is set back to 1280 by 720 afterward.
		Screen.width = 1024;
		Screen.height = 768;
		try {
			GameObject cameraObject = UIScene.Prefab("Camera");
			cameraObject.AddComponent<Camera>();
			cameraObject.AddComponent<FOVAspect>().iPadFieldOfView = 45f;
			cameraObject.SetActive(true);
			Assert.Equal(45f, cameraObject.GetComponent<Camera>().fieldOfView);
		} finally {
			Screen.width = 1280;
			Screen.height = 720;
		}
	}

	[Fact]
	public void AScrollingPanelHoldsItsCentreOffsetAndItsArrowPassesOverAPanelWithNothingToSelect() {
		Menu();
		ScrollingPanel panel = Panel<ScrollingPanel>("Offset");
		// A centerOffset of -40 shifts every resting offset by -40, so child 0 rests at -40 and
		// child 1 at -140.
		panel.centerOffset = new Vector3(-40f, 0f, 0f);
		GameObject[] items = Items(panel, 3, new Vector3(100f, 0f, 0f));
		ScrollingPanelArrow arrow = Host.Child(panel.transform.parent.gameObject, "Right").AddComponent<ScrollingPanelArrow>();
		arrow.scrollingPanel = panel;
		panel.transform.parent.gameObject.SetActive(true);
		EngineHost.RunFrames(2);
		// Selected at once on enable, by the spring after the arrow, or again at once: each child sits at the offset.
		Assert.Equal(-40f, panel.ScrollOffset.x, 2);
		arrow.OnPress(true);
		arrow.OnPress(false);
		EngineHost.RunSeconds(3f);
		Assert.Same(items[1], panel.SelectedChild);
		Assert.Equal(-140f, panel.ScrollOffset.x, 2);
		panel.ReselectChild();
		Assert.Equal(-140f, panel.ScrollOffset.x, 2);
		// Nudged a little, it springs back to the same child.
		panel.Scroll(10f, 0f);
		panel.SnapToBounds(false);
		EngineHost.RunSeconds(3f);
		Assert.Same(items[1], panel.SelectedChild);
		Assert.Equal(-140f, panel.ScrollOffset.x, 2);

		// With every child inactive the arrow has nothing to select, so the press leaves child 1
		// selected and logs no error.
		foreach (GameObject item in items) {
			item.SetActive(false);
		}
		arrow.OnPress(true);
		EngineHost.RunFrame();
		arrow.OnPress(false);
		Assert.Same(items[1], panel.SelectedChild);
		Assert.Empty(EngineHost.Errors);
	}
}
