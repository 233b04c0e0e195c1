using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What finishing a level needs besides the knight: the results screen prefab as the UI scene holds
/// it, the colour swatch, and the HUD's objective counter and gear.
/// </summary>
static partial class LevelScene {
	static T Child<T>(GameObject parent, string name) where T : Component {
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	/// <summary>The scene's colour swatch, with the results bars' colours.</summary>
	public static ColorSwatch Swatch() {
		GameObject go = new GameObject("ColorSwatch");
		go.SetActive(false);
		ColorSwatch swatch = go.AddComponent<ColorSwatch>();
		ColorSwatch.ColorName[] names = (ColorSwatch.ColorName[])Enum.GetValues(typeof(ColorSwatch.ColorName));
		swatch.standardColors = new ColorSwatch.ColorMap[names.Length];
		for (int i = 0; i < names.Length; i++) {
			swatch.standardColors[i] = new ColorSwatch.ColorMap { colorName = names[i], color = new Color(i / 100f, 0, 0, 1) };
		}
		go.SetActive(true);
		return swatch;
	}

	static ResultsBarParams Bar(GameObject parent, string name, AudioClip loop) {
		ResultsBarParams bar = Child<ResultsBarParams>(parent, name);
		bar.descriptionLabel = Child<UILabel>(bar.gameObject, "Description");
		bar.descriptionLabel.gameObject.AddComponent<ColorSelector>();
		bar.priceLabel = Child<UILabel>(bar.gameObject, "Price");
		bar.priceLabel.gameObject.AddComponent<ColorSelector>();
		bar.coinIcon = Child<UISprite>(bar.gameObject, "CoinIcon");
		bar.coinFX = new GameObject("CoinFX");
		bar.coinFX.SetActive(false);
		bar.coinCounterLoopSFX = loop;
		bar.delayBetweenCoins = 0.01f;
		return bar;
	}

	/// <summary>
	/// The results screen prefab (inactive, as prefabs are not in the scene) with three bonus bars,
	/// buttons 0 (continue) and 1 (replay), and handed to UIManager; the UI camera that the effects
	/// need is put in the scene.
	/// </summary>
	public static ResultsScreen ResultsPrefab() {
		Swatch();
		new GameObject("UICamera", typeof(Camera), typeof(UICamera));
		GameObject mask = new GameObject("Mask", typeof(UIPanel));
		mask.SetActive(false);
		Singleton<WindowManager>.Instance.uiMaskPrefab = mask;
		GameObject go = new GameObject("ResultsScreen");
		go.SetActive(false);
		ResultsScreen screen = go.AddComponent<ResultsScreen>();
		Child<UIPanel>(go, "Panel");
		screen.titleLabel = Child<UILabel>(go, "Title");
		screen.objectiveIcon = Child<UISprite>(go, "ObjectiveIcon");
		screen.levelGradeIcon = Child<UISprite>(go, "Grade");
		TweenScale stamp = screen.levelGradeIcon.gameObject.AddComponent<TweenScale>();
		stamp.from = Vector3.one * 3f;
		stamp.duration = 0.3f;
		AudioClip loop = new AudioClip { name = "coinCounter" };
		screen.bonusBars = new ResultsBarParams[] { Bar(go, "Bar1", loop), Bar(go, "Bar2", loop), Bar(go, "Bar3", loop) };
		screen.confettiAnchor = new GameObject("ConfettiAnchor");
		screen.confettiAnchor.transform.parent = go.transform;
		screen.hatFound = new GameObject("HatFound");
		screen.hatFound.transform.parent = go.transform;
		screen.completedObjectiveCheck = new GameObject("Check");
		screen.completedObjectiveCheck.transform.parent = go.transform;
		foreach (string fx in new[] { "Confetti", "GotCoins", "Checkmark", "GradeFX" }) {
			GameObject effect = new GameObject(fx);
			effect.SetActive(false);
			if (fx == "Confetti") screen.completedObjectiveFX = effect;
			if (fx == "GotCoins") screen.gotCoinsFX = effect;
			if (fx == "Checkmark") screen.checkmarkFX = effect;
			if (fx == "GradeFX") screen.gradeFX = effect;
		}
		screen.delayBetweenShowingRewardBar = 0.2f;
		for (int value = 0; value < 2; value++) {
			UIDialogBoxButton button = Child<UIDialogBoxButton>(go, "Button" + value);
			button.gameObject.AddComponent<BoxCollider>();
			button.dialogBox = screen;
			button.acceptValue = value;
		}
		Singleton<UIManager>.Instance.resultsPrefab = go;
		Singleton<UIManager>.Instance.levelStartPrefab = LevelStartPrefab();
		return screen;
	}

	/// <summary>The level-start dialog prefab: title, three objective crests, grade and hat.</summary>
	static GameObject LevelStartPrefab() {
		GameObject go = new GameObject("LevelStart");
		go.SetActive(false);
		LevelSelectScreen start = go.AddComponent<LevelSelectScreen>();
		Child<UIPanel>(go, "Panel");
		start.titleText = Child<UILabel>(go, "Title");
		start.stars = new UILevelStartSelection[3];
		for (int i = 0; i < 3; i++) {
			start.stars[i] = Child<UILevelStartSelection>(go, "Crest" + i);
		}
		start.levelGradeIcon = Child<UISprite>(go, "Grade");
		start.foundHat = new GameObject("Hat");
		start.foundHat.transform.parent = go.transform;
		return go;
	}
}

static partial class LevelScene {
	/// <summary>A pickup (coin, gear, ...) the knight runs through at height 1.</summary>
	public static Collectible Pickup(HitRecord.HitType type, float x) {
		GameObject go = Box(type + "Pickup", new Vector3(x, GroundTop + 1f, 0f), new Vector3(0.5f, 0.5f, 1f), Constants.Layers.Default, true, null);
		go.AddComponent<Rigidbody>().isKinematic = true;
		Collectible pickup = go.AddComponent<Collectible>();
		pickup.hitType = type;
		return pickup;
	}

	/// <summary>The level's end trigger at x.</summary>
	public static LevelEnd End(float x) {
		GameObject go = Box("LevelEnd", new Vector3(x, GroundTop + 2f, 0f), new Vector3(1f, 4f, 4f), Constants.Layers.Default, true, null);
		LevelEnd end = go.AddComponent<LevelEnd>();
		end.victoryAnimationDelay = 1f;
		return end;
	}

	/// <summary>
	/// One clip for each victory tune of the music controller, named after its VictoryType, and
	/// the first world's music ("World1").
	/// </summary>
	public static void VictoryMusic() {
		MusicController music = Singleton<MusicController>.Instance;
		music.world1Music = new AudioClip { name = "World1" };
		AudioSet[] sets = { music.victoryMusicSet, music.sRankVictorySet, music.bowlingVictorySet, music.knightmareVictorySet, music.failureMusicSet };
		for (int i = 0; i < sets.Length; i++) {
			sets[i].clips = new AudioClip[] { new AudioClip { name = ((MusicController.VictoryType)i).ToString() } };
		}
	}

	/// <summary>Names of the clips the sound player is playing.</summary>
	public static string[] Playing() {
		List<string> names = new List<string>();
		foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>()) {
			if (source.isPlaying && source.clip != null) {
				names.Add(source.clip.name);
			}
		}
		return names.ToArray();
	}
}

static partial class LevelScene {
	public static readonly Color Red = new Color(1, 0, 0, 1), Yellow = new Color(1, 1, 0, 1), Green = new Color(0, 1, 0, 1);

	/// <summary>The level's HUD with its wind-up gear (bar 200 wide, a looping key animation).</summary>
	public static GearParams Gear() {
		GameObject hud = Inactive("HUD", null);
		HUDManager manager = hud.AddComponent<HUDManager>();
		manager.hudRoot = Inactive("HUD Root", hud.transform);
		GearParams gear = Inactive("Gear", manager.hudRoot.transform).AddComponent<GearParams>();
		manager.gear = gear;
		gear.barSprite = Inactive("Bar", gear.transform).AddComponent<UISprite>();
		gear.barSprite.width = 200;
		gear.redColor = Red;
		gear.yellowColor = Yellow;
		gear.greenColor = Green;
		gear.deathColor = Color.black;
		gear.windDownBarSpeed = 5f;
		gear.windUpBarSpeed = 5f;
		gear.windUpAnimationSpeedMultiplier = 2f;
		gear.windUpKeyDelay = 0.5f;
		gear.glowParticlesDuration = 0.5f;
		gear.keyAnimation = Inactive("Key", gear.transform).AddComponent<Animation>();
		gear.keyAnimation.clip = new AnimationClip { name = "KeyTurn", wrapMode = WrapMode.Loop };
		gear.fakeKeySprite = Inactive("FakeKey", gear.transform);
		gear.glowParticles = Inactive("Glow", gear.transform).AddComponent<ParticleSystem>();
		return gear;
	}
}
