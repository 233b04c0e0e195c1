/*
 * Checks the title scene's sign-in button flow and the backend alias that a sign-in produces.
 * StartScene resets the sign-in state, boots with a chosen billing platform, hand-builds the mask
 * and confirmation-box prefabs the dialog code spawns, and then adds the button. Click and
 * ShownDialogButton drive the dialog that the button opens. The tests assert when the button is
 * shown, that only accepting its dialog signs in, and which alias type the store platform selects.
 */
using UnityEngine;
using Unibill.Impl;
using Xunit;

public class SignInTests {
	// A start on a device whose player signed in on an earlier start, or never did; then the sign-in
	// button and the manager as the title scene holds them, and the confirmation box prefab the UI spawns.
	static GooglePlaySignInButton StartScene(BillingPlatform store, bool signedIn) {
		// Signing out first makes every start independent of any sign-in state a previous test
		// left behind.
		PlatformSignIn.SignOut();
		if (signedIn) {
			PlatformSignIn.SignIn(true);
		}
		// The callback sets the billing platform as part of boot, so the game starts with the
		// chosen store already in place.
		Assert.True(Host.StartGame(Host.NewSaveFolder(), () => Unibiller.BillingPlatform = store));
		new GameObject("SignIn").AddComponent<SignInManager>();

		GameObject mask = new GameObject("Mask");
		mask.AddComponent<UIPanel>();
		// Prefabs are kept inactive so their own components never run. Only the copies the UI
		// spawns are live.
		mask.SetActive(false);
		Singleton<WindowManager>.Instance.uiMaskPrefab = mask;

		GameObject box = new GameObject("ConfirmBox");
		box.SetActive(false);
		box.AddComponent<UIPanel>();
		UIConfirmationBox confirm = box.AddComponent<UIConfirmationBox>();
		confirm.descriptionLabel = Host.Child(box, "Description").AddComponent<UILabel>();
		confirm.acceptButton1 = Button(box, "Accept", confirm, UIDialogBoxButton.Action.Accept);
		confirm.acceptLabel = confirm.acceptButton1.AddComponent<UILabel>();
		// Both accept buttons use the Accept action. The tests expect Accept2 to stay hidden for
		// this prompt.
		confirm.acceptButton2 = Button(box, "Accept2", confirm, UIDialogBoxButton.Action.Accept);
		confirm.accept2Label = confirm.acceptButton2.AddComponent<UILabel>();
		confirm.title = Host.Child(box, "Title");
		confirm.titleLabel = confirm.title.AddComponent<UILabel>();
		Button(box, "Close", confirm, UIDialogBoxButton.Action.Cancel);
		Singleton<UIManager>.Instance.confirmBoxPrefab = box;

		GameObject button = new GameObject("GooglePlaySignIn");
		button.AddComponent<BoxCollider>();
		GooglePlaySignInButton signIn = button.AddComponent<GooglePlaySignInButton>();
		// One frame runs so the button's active state reflects this start before it is returned.
		EngineHost.RunFrame();
		return signIn;
	}

	static GameObject Button(GameObject box, string name, UIDialogBox dialog, UIDialogBoxButton.Action action) {
		GameObject go = Host.Child(box, name);
		go.AddComponent<BoxCollider>();
		UIDialogBoxButton button = go.AddComponent<UIDialogBoxButton>();
		button.dialogBox = dialog;
		button.action = action;
		return go;
	}

	// Clicks as the UI camera does, after the click-focus delay.
	static void Click(GameObject go) {
		EngineHost.RunSeconds(0.3f);
		go.SendMessage("OnClick");
	}

	static GameObject ShownDialogButton(string name) {
		UIConfirmationBox box = Object.FindObjectOfType<UIConfirmationBox>();
		Assert.NotNull(box);
		// The description check ties the found box to the sign-in prompt rather than to some other
		// confirmation.
		Assert.Equal(Localization.Localize("PushGoogleLogin"), box.descriptionLabel.text);
		// transform.Find with a plain name looks only at direct children, which is where Button
		// placed them.
		return box.transform.Find(name).gameObject;
	}

	[Fact]
	public void AFirstStartShowsTheButtonAndAcceptingItsDialogSignsInHidesItAndAssignsTheAlias() {
		var log = Host.CaptureLog();
		GooglePlaySignInButton button = StartScene(BillingPlatform.GooglePlay, false);
		Assert.True(button.gameObject.activeSelf);

		Click(button.gameObject);
		// Clicking the button only opens the dialog. The player is still signed out at this point.
		Assert.False(PlatformSignIn.SignedIn);
		GameObject accept = ShownDialogButton("Accept");
		Assert.False(ShownDialogButton("Accept2").activeSelf);
		Click(accept);
		Assert.True(PlatformSignIn.SignedIn);
		// Accepting removes the box, so no confirmation box remains.
		Assert.Null(Object.FindObjectOfType<UIConfirmationBox>());

		// 1.1 s runs just past the button's one-second check, after which it has hidden itself.
		EngineHost.RunSeconds(1.1f);
		Assert.False(button.gameObject.activeSelf);
		Assert.Equal(PlatformSignIn.LocalPlayerId, Singleton<BackendInterface>.Instance.GetAlias(BackendInterface.AliasType.GooglePlus));
		Assert.Contains("Logged in.  Player id is: " + PlatformSignIn.LocalPlayerId, log.ToString());
		Assert.Contains("Analytics: ConnectedToGooglePlay", log.ToString());
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheButtonShowsOnlyOnGooglePlayWhileSignedOut() {
		// Amazon billing hides the button even when the player is signed out, and a device that is
		// already signed in hides it too.
		Assert.False(StartScene(BillingPlatform.Amazon, false).gameObject.activeSelf);
		Assert.False(StartScene(BillingPlatform.GooglePlay, true).gameObject.activeSelf);

		// Signed in elsewhere: the button goes at its next check, a second after the last.
		GooglePlaySignInButton button = StartScene(BillingPlatform.GooglePlay, false);
		PlatformSignIn.SignIn(true);
		// A single frame is not enough. The button keeps showing until its next check, which the
		// one-second run reaches.
		EngineHost.RunFrame();
		Assert.True(button.gameObject.activeSelf);
		EngineHost.RunSeconds(1f);
		Assert.False(button.gameObject.activeSelf);

		// Closing the dialog without accepting leaves the player signed out.
		button = StartScene(BillingPlatform.GooglePlay, false);
		Click(button.gameObject);
		Click(ShownDialogButton("Close"));
		// This uses the same 1.1 s wait as the accept test, so the button has had its check and
		// still stays on.
		EngineHost.RunSeconds(1.1f);
		Assert.False(PlatformSignIn.SignedIn);
		Assert.True(button.gameObject.activeSelf);
	}

	[Fact]
	public void TheAliasWaitsForTheFirstSyncAndTakesTheStoresType() {
		var log = Host.CaptureLog();
		// Booted directly, with the billing platform then set to Amazon, so the test can check
		// which alias type the store selects.
		Host.Boot();
		Unibiller.BillingPlatform = BillingPlatform.Amazon;
		PlatformSignIn.SignOut();
		new GameObject("SignIn").AddComponent<SignInManager>();
		BackendInterface backend = Singleton<BackendInterface>.Instance;

		// Signing in before the backend's first sync leaves no alias yet. The frame that follows
		// assigns it under GameCircle, and GooglePlus stays empty.
		PlatformTools.Instance.SignIn(true);
		Assert.False(backend.FirstSyncComplete);
		Assert.Null(backend.GetAlias(BackendInterface.AliasType.GameCircle));
		EngineHost.RunFrame();
		Assert.Equal(PlatformSignIn.LocalPlayerId, backend.GetAlias(BackendInterface.AliasType.GameCircle));
		Assert.Null(backend.GetAlias(BackendInterface.AliasType.GooglePlus));
		Assert.Contains("Analytics: ConnectedToGameCircle", log.ToString());
		// BillingPlatform is static, so it is put back to GooglePlay for the tests that follow.
		Unibiller.BillingPlatform = BillingPlatform.GooglePlay;
	}
}
