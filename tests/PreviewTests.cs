/*
 * Tests the store's preview knight and the swatch-driven UI colours. The first test builds a
 * colour swatch, then a label and a button coloured through selectors, then a preview knight with
 * animation, drag rotation and hit handling. It checks the colours, idle/run switching and facing,
 * a one-inch drag turning the knight half way, and how each hit is answered. The second test
 * checks that the key unwinds at a steady rate and stops at speed zero, and that a blockable hit
 * lands when the shield is down. PreviewHitListener records the HitResponse and ActionSuccessful
 * messages so the tests can count them.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>What an enemy hears back from the knight it hit, and what the knight tells itself.</summary>
class PreviewHitListener : MonoBehaviour {
	/// <summary>
	/// Holds one entry per HitResponse message, in the order they arrive.
	/// </summary>
	public List<bool> responses = new List<bool>();
	public int actions;
	/// <summary>
	/// Both handlers are private and nothing here calls them; they are reached by message name.
	/// </summary>
	void HitResponse(bool tookHit) { responses.Add(tookHit); }
	void ActionSuccessful(Vector3 at) { actions++; }
}

public class PreviewTests {
	/// <summary>
	/// Replaces all touches with a single finger 0 at the given x and y 100, then advances one
	/// frame so DragRotate reads it.
	/// </summary>
	static void Touch(TouchPhase phase, float x) {
		Input.touches.Clear();
		Input.touches.Add(new Touch { fingerId = 0, phase = phase, position = new Vector2(x, 100f) });
		EngineHost.RunFrame();
	}

	[Fact]
	public void PreviewKnightTurnsAnimatesAndTakesHitsAndTheSwatchColoursTheUI() {
		StoreScenes.StartGame();
		GameObject swatchObj = new GameObject("Swatch");
		// Unity delays Awake and OnEnable on an inactive object until it is activated, so the
		// colour table is already filled when the swatch starts.
		swatchObj.SetActive(false);
		ColorSwatch swatch = swatchObj.AddComponent<ColorSwatch>();
		swatch.standardColors = new[] {
			new ColorSwatch.ColorMap { colorName = ColorSwatch.ColorName.ArmoryTitle, color = Color.red },
			new ColorSwatch.ColorMap { colorName = ColorSwatch.ColorName.MoneyNumbers, color = Color.green },
			new ColorSwatch.ColorMap { colorName = ColorSwatch.ColorName.DialogButtonBackground, color = Color.blue }
		};
		swatchObj.SetActive(true);
		GameObject title = new GameObject("Title");
		UILabel label = title.AddComponent<UILabel>();
		ColorSelector selector = title.AddComponent<ColorSelector>();
		selector.standardColor = ColorSwatch.ColorName.ArmoryTitle;
		GameObject button = new GameObject("Button");
		UIButtonColor buttonColor = button.AddComponent<UIButtonColor>();
		ColorSelectorUIButton buttonSelector = button.AddComponent<ColorSelectorUIButton>();
		buttonSelector.normalColor = ColorSwatch.ColorName.DialogButtonBackground;
		buttonSelector.hoverColor = ColorSwatch.ColorName.ArmoryTitle;
		buttonSelector.pressedColor = ColorSwatch.ColorName.MoneyNumbers;

		GameObject knight = new GameObject("DummyKnight");
		// Kept inactive until the animator, clips, drag limits and volumes are all assigned.
		knight.SetActive(false);
		Animation anim = knight.AddComponent<Animation>();
		DummyKnightAnimation dummyAnim = knight.AddComponent<DummyKnightAnimation>();
		dummyAnim.animator = anim;
		dummyAnim.runAnimation = new AnimationClip { name = "Run" };
		dummyAnim.idleAnimation = new AnimationClip { name = "Idle" };
		dummyAnim.key = Host.Child(knight, "Key").transform;
		dummyAnim.keyUnwindSpeed = 90f;
		DragRotate drag = knight.AddComponent<DragRotate>();
		drag.m_minAngle = 0f;
		drag.m_maxAngle = 360f;
		drag.m_useAxis = DragRotate.Axis.Up;
		drag.m_maxDisplacementSizeInches = new Vector2(2f, 0f);
		drag.m_loop = true;
		DummyKnightMotion motion = knight.AddComponent<DummyKnightMotion>();
		PreviewHitListener self = knight.AddComponent<PreviewHitListener>();
		motion.shieldUpVolume = Host.Child(knight, "Shield");
		motion.shieldUpVolume.AddComponent<BoxCollider>();
		motion.swordVolume = Host.Child(knight, "Sword");
		motion.swordVolume.AddComponent<BoxCollider>();
		knight.SetActive(true);
		EngineHost.RunFrame();

		Assert.Equal(Color.red, label.color);
		// Following the selector's map, normal maps to blue, hover to red and pressed to green.
		Assert.Equal(Color.blue, buttonColor.defaultColor);
		Assert.Equal(Color.red, buttonColor.hover);
		Assert.Equal(Color.green, buttonColor.pressed);
		// The label is checked with no frame in between, so setting SelectedColor recolours it at
		// once.
		selector.SelectedColor = ColorSwatch.ColorName.MoneyNumbers;
		Assert.Equal(Color.green, label.color);

		Assert.True(anim.IsPlaying("idle"));
		dummyAnim.RunLeft();
		Assert.True(anim.IsPlaying("run"));
		// An unturned transform faces +z, so a forward z of -1 means RunLeft turned the knight 180
		// degrees.
		Assert.Equal(-1f, knight.transform.forward.z, 3);
		dummyAnim.Stop();
		Assert.True(anim.IsPlaying("idle"));
		Assert.NotEqual(Quaternion.identity, dummyAnim.key.localRotation);

		// A finger dragged one inch of the two-inch span turns the knight half way round.
		Touch(TouchPhase.Began, 100f);
		Touch(TouchPhase.Moved, 180f);
		// Screen.dpi pixels make one inch, so the finger ends one inch right of where it began.
		// That is half of the 2-inch span, so 0 to 360 degrees maps to 180.
		Touch(TouchPhase.Moved, 100f + Screen.dpi);
		Touch(TouchPhase.Ended, 100f + Screen.dpi);
		Input.touches.Clear();
		Assert.Equal(180f, drag.Angle, 1);
		Assert.Equal(-1f, knight.transform.forward.z, 3);

		// Shield up against something blockable: the knight gains charge and the other misses.
		GameObject enemy = new GameObject("Enemy");
		PreviewHitListener other = enemy.AddComponent<PreviewHitListener>();
		// The shield volume is still active from setup, so only the shield meets this hit. The
		// enemy's response is false and the knight's action count becomes 1.
		motion.swordVolume.SetActive(false);
		knight.SendMessage("Hit", new HitRecord(enemy, HitRecord.HitType.ShieldBlockable));
		Assert.Equal(1, self.actions);
		// Sword out, the enemy struck by the sword itself: an attack that lands.
		motion.shieldUpVolume.SetActive(false);
		motion.swordVolume.SetActive(true);
		// The record names the sword's own collider as the one that struck, and the action count
		// rises to 2.
		knight.SendMessage("Hit", new HitRecord(enemy, HitRecord.HitType.Enemy) { Collider = motion.swordVolume.collider });
		Assert.Equal(2, self.actions);
		// Nothing raised: the enemy lands its hit.
		motion.swordVolume.SetActive(false);
		knight.SendMessage("Hit", new HitRecord(enemy, HitRecord.HitType.Enemy));
		// The responses read: blocked, then sword hit, then unguarded. Only the last lands.
		Assert.Equal(new[] { false, false, true }, other.responses);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ThePreviewKeyTurnsSteadilyAndStopsAndABlockableHitLandsWithTheShieldDown() {
		Host.Boot();
		GameObject knight = new GameObject("DummyKnight");
		// This knight has no Animation component; only the key and the shield volume are used.
		DummyKnightAnimation dummyAnim = knight.AddComponent<DummyKnightAnimation>();
		dummyAnim.key = Host.Child(knight, "Key").transform;
		dummyAnim.keyUnwindSpeed = 90f;
		DummyKnightMotion motion = knight.AddComponent<DummyKnightMotion>();
		motion.shieldUpVolume = Host.Child(knight, "Shield");
		motion.shieldUpVolume.SetActive(false);
		EngineHost.RunSeconds(1f);
		// At 90 degrees per second for one second, the key turns by 90 degrees.
		Assert.Equal(90f, Quaternion.Angle(Quaternion.identity, dummyAnim.key.localRotation), 0);
		// With the speed set to zero the rotation must stay exactly the same over the next five
		// frames.
		dummyAnim.keyUnwindSpeed = 0f;
		Quaternion stopped = dummyAnim.key.localRotation;
		EngineHost.RunFrames(5);
		Assert.Equal(stopped, dummyAnim.key.localRotation);

		PreviewHitListener other = new GameObject("Enemy").AddComponent<PreviewHitListener>();
		// The shield volume was turned off, so a blockable hit gets true and lands.
		knight.SendMessage("Hit", new HitRecord(other.gameObject, HitRecord.HitType.ShieldBlockable));
		Assert.Equal(new[] { true }, other.responses);
		Assert.Empty(EngineHost.Errors);
	}
}
