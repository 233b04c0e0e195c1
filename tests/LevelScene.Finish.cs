using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// What finishing a level needs beside the knight: pickups, the level end, the music's clips, the
/// HUD's gear, and the results (and level-start) prefabs with the UI camera, mask and colour swatch.
/// </summary>
static partial class LevelScene {
	public static readonly Color GearRed = new Color(1, 0, 0, 1), GearYellow = new Color(1, 1, 0, 1), GearGreen = new Color(0, 1, 0, 1);

	/// <summary>A pickup (coin, gear, key, ...) the knight runs through at height 1.</summary>
	public static Collectible FinishPickup(HitRecord.HitType type, float x) {
		GameObject go = Box(type + "Pickup", new Vector3(x, GroundTop + 1f, 0f), new Vector3(0.5f, 0.5f, 1f), Constants.Layers.Default, true, null);
		go.AddComponent<Rigidbody>().isKinematic = true;
		Collectible pickup = go.AddComponent<Collectible>();
		pickup.hitType = type;
		return pickup;
	}

	public static LevelEnd FinishLine(float x) {
		LevelEnd end = Box("LevelEnd", new Vector3(x, GroundTop + 2f, 0f), new Vector3(1f, 4f, 4f), Constants.Layers.Default, true, null).AddComponent<LevelEnd>();
		end.victoryAnimationDelay = 1f;
		return end;
	}

	/// <summary>The first world's music ("World1") and a clip for each victory tune, named after its VictoryType.</summary>
	public static void FinishMusic() {
		MusicController music = Singleton<MusicController>.Instance;
		music.world1Music = new AudioClip { name = "World1" };
		AudioSet[] sets = { music.victoryMusicSet, music.sRankVictorySet, music.bowlingVictorySet, music.knightmareVictorySet, music.failureMusicSet };
		for (int i = 0; i < sets.Length; i++) {
			sets[i].clips = new AudioClip[] { new AudioClip { name = ((MusicController.VictoryType)i).ToString(), length = 30f } };
		}
	}

	/// <summary>Names of the clips playing.</summary>
	public static string[] PlayingClips() {
		return UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying && s.clip != null).Select(s => s.clip.name).ToArray();
	}

	/// <summary>The level's HUD with its wind-up gear (bar 200 wide, a looping key animation).</summary>
	public static GearParams GearHud() {
		HUDManager manager = Inactive("HUD", null).AddComponent<HUDManager>();
		manager.hudRoot = Inactive("HUD Root", manager.transform);
		GearParams gear = manager.gear = Inactive("Gear", manager.hudRoot.transform).AddComponent<GearParams>();
		gear.barSprite = Inactive("Bar", gear.transform).AddComponent<UISprite>();
		gear.barSprite.width = 200;
		gear.redColor = GearRed;
		gear.yellowColor = GearYellow;
		gear.greenColor = GearGreen;
		gear.windDownBarSpeed = gear.windUpBarSpeed = 5f;
		gear.windUpAnimationSpeedMultiplier = 2f;
		gear.windUpKeyDelay = gear.glowParticlesDuration = 0.5f;
		gear.keyAnimation = Inactive("Key", gear.transform).AddComponent<Animation>();
		gear.keyAnimation.clip = new AnimationClip { name = "KeyTurn", wrapMode = WrapMode.Loop };
		gear.fakeKeySprite = Inactive("FakeKey", gear.transform);
		gear.glowParticles = Inactive("Glow", gear.transform).AddComponent<ParticleSystem>();
		return gear;
	}

	static GameObject FinishPart(GameObject parent, string name) {
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.parent = parent.transform;
		} else {
			go.SetActive(false);
		}
		return go;
	}

	static T FinishPart<T>(GameObject parent, string name) where T : Component {
		return FinishPart(parent, name).AddComponent<T>();
	}

	static ResultsBarParams ResultsBar(GameObject parent, string name, AudioClip loop) {
		ResultsBarParams bar = FinishPart<ResultsBarParams>(parent, name);
		bar.descriptionLabel = FinishPart<UILabel>(bar.gameObject, "Description");
		bar.descriptionLabel.gameObject.AddComponent<ColorSelector>();
		bar.priceLabel = FinishPart<UILabel>(bar.gameObject, "Price");
		bar.priceLabel.gameObject.AddComponent<ColorSelector>();
		bar.coinIcon = FinishPart<UISprite>(bar.gameObject, "CoinIcon");
		bar.coinFX = FinishPart(null, "CoinFX");
		bar.coinCounterLoopSFX = loop;
		bar.delayBetweenCoins = 0.01f;
		return bar;
	}

	/// <summary>
	/// The results screen prefab (kept inactive: prefabs are not in the scene) with three bonus
	/// bars and the buttons 0 (continue) and 1 (replay), and the level-start prefab, handed to
	/// UIManager; the UI camera, the dialog mask and the colour swatch go in the scene.
	/// </summary>
	public static ResultsScreen ResultsPrefab() {
		ColorSwatch swatch = FinishPart<ColorSwatch>(null, "ColorSwatch");
		swatch.standardColors = ((ColorSwatch.ColorName[])Enum.GetValues(typeof(ColorSwatch.ColorName)))
			.Select(n => new ColorSwatch.ColorMap { colorName = n, color = new Color((int)n / 100f, 0, 0, 1) }).ToArray();
		swatch.gameObject.SetActive(true);
		new GameObject("UICamera", typeof(Camera), typeof(UICamera));
		Singleton<WindowManager>.Instance.uiMaskPrefab = FinishPart<UIPanel>(null, "Mask").gameObject;

		ResultsScreen screen = FinishPart<ResultsScreen>(null, "ResultsScreen");
		GameObject go = screen.gameObject;
		FinishPart<UIPanel>(go, "Panel");
		screen.titleLabel = FinishPart<UILabel>(go, "Title");
		screen.objectiveIcon = FinishPart<UISprite>(go, "ObjectiveIcon");
		screen.levelGradeIcon = FinishPart<UISprite>(go, "Grade");
		TweenScale stamp = screen.levelGradeIcon.gameObject.AddComponent<TweenScale>();
		stamp.from = Vector3.one * 3f;
		stamp.duration = 0.3f;
		AudioClip loop = new AudioClip { name = "coinCounter" };
		screen.bonusBars = new ResultsBarParams[] { ResultsBar(go, "Bar1", loop), ResultsBar(go, "Bar2", loop), ResultsBar(go, "Bar3", loop) };
		screen.confettiAnchor = FinishPart(go, "ConfettiAnchor");
		screen.hatFound = FinishPart(go, "HatFound");
		screen.completedObjectiveCheck = FinishPart(go, "Check");
		screen.completedObjectiveFX = FinishPart(null, "Confetti");
		screen.checkmarkFX = FinishPart(null, "Checkmark");
		screen.gradeFX = FinishPart(null, "GradeFX");
		screen.delayBetweenShowingRewardBar = 0.2f;
		for (int value = 0; value < 2; value++) {
			UIDialogBoxButton button = FinishPart<UIDialogBoxButton>(go, "Button" + value);
			button.gameObject.AddComponent<BoxCollider>();
			button.dialogBox = screen;
			button.acceptValue = value;
		}
		Singleton<UIManager>.Instance.resultsPrefab = go;

		LevelSelectScreen start = FinishPart<LevelSelectScreen>(null, "LevelStart");
		FinishPart<UIPanel>(start.gameObject, "Panel");
		start.titleText = FinishPart<UILabel>(start.gameObject, "Title");
		start.stars = Enumerable.Range(0, 3).Select(i => FinishPart<UILevelStartSelection>(start.gameObject, "Crest" + i)).ToArray();
		start.levelGradeIcon = FinishPart<UISprite>(start.gameObject, "Grade");
		start.foundHat = FinishPart(start.gameObject, "Hat");
		Singleton<UIManager>.Instance.levelStartPrefab = start.gameObject;
		return screen;
	}
}
