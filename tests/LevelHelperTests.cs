/*
 * Builds small scenes by hand on a booted host to check the standalone helpers. These cover shadow
 * placement, blinking, particle culling by camera distance, and toggles for emitters, spinners and
 * scrolling UVs. They also cover sine motion, lightmap tinting, pool reset, and animators driven
 * by real time. Objects are placed first and two frames are run so the helpers start; then
 * positions, colours and enabled flags are read, and later steps move objects or send the toggle
 * messages and run on. The second test pauses Time.timeScale to tell real-time animation apart
 * from level time.
 */
using UnityEngine;
using Xunit;

public class LevelHelperTests {
	[Fact]
	public void HelpersKeepTheShadowFlashParticlesSpinScrollAndSineStateTheGameReads() {
		Host.Boot();
		GameObject ground = new GameObject("Ground");
		// The ground box is 1 unit tall with its centre lowered by 0.5, so its top lies at y 0.
		LevelScene.BoxOn(ground, new Vector3(20f, 1f, 4f), false, (int)Constants.Layers.SolidToPlayer).center = new Vector3(0f, -0.5f, 0f);
		Transform caster = LevelScene.Point("Caster", new Vector3(0f, 1f, 0f));
		// With a maxShadowHeight of 2 and the caster 1 unit above the ground, the caster is
		// halfway up: scale and opacity are both expected at 0.5, and the shadow sits 0.005 above
		// the ground top.
		DotShadow shadow = LevelScene.Placed<DotShadow>("Shadow", Vector3.zero, s => {
			s.caster = caster;
			s.shadowRenderer = s.gameObject.AddComponent<MeshRenderer>();
			s.maxShadowHeight = 2f;
		});
		UISprite blink = LevelScene.Placed<UISprite>("Blink", Vector3.zero);
		blink.gameObject.AddComponent<FlashVisiblity>().visibleTime = 0.5f;
		GameObject cameraObject = new GameObject("Camera");
		cameraObject.tag = "MainCamera";
		// The camera starts at x 30, far from the embers at x 10, whose emitter and system are
		// expected off; moving the camera to x 5 turns them on.
		cameraObject.transform.position = new Vector3(30f, 0f, -20f);
		ParticleVisibilityManager near = LevelScene.Placed<ParticleVisibilityManager>("Embers", new Vector3(10f, 0f, 5f), p => {
			p.emitter = p.gameObject.AddComponent<ParticleEmitter>();
			p.system = p.gameObject.AddComponent<ParticleSystem>();
		});
		ParticleEmitter smoke = new GameObject("Smoke").AddComponent<ParticleEmitter>();
		smoke.gameObject.AddComponent<StopEmitAfterTime>().lifeTime = 1f;
		ParticleToggle toggle = LevelScene.Placed<ParticleToggle>("Vents", Vector3.zero, t => t.emitters = new[] { smoke, near.emitter });
		Spin fan = new GameObject("Fan").AddComponent<Spin>();
		ToggleSpin spinSwitch = LevelScene.Placed<ToggleSpin>("Fan switch", Vector3.zero, t => {
			t.spinners = new[] { fan };
			t.toggleBackAfterSeconds = 1f;
		});
		ScrollingUVs river = new GameObject("River").AddComponent<ScrollingUVs>();
		river.gameObject.AddComponent<MeshRenderer>();
		river.uvAnimationRate = new Vector2(0.5f, -2f);
		ToggleScrollUVs riverSwitch = LevelScene.Placed<ToggleScrollUVs>("River switch", Vector3.zero, t => {
			t.scrolling = new[] { river };
			t.on = true;
		});
		SineMotion bob = LevelScene.Placed<SineMotion>("Bob", new Vector3(5f, 2f, 0f), s => {
			s.minMagnitude = s.maxMagnitude = new Vector3(0f, 1f, 0f);
			s.minFrequency = s.maxFrequency = new Vector3(0f, 2f, 0f);
		});
		Texture2D lightmap = new Texture2D(1, 1);
		Color lit = new Color(0.2f, 0.4f, 0.6f, 1f);
		lightmap.SetPixel(0, 0, lit);
		// The lightmap's single texel holds the lit colour. The lit floor at x 50 uses it, while
		// the unlit floor at x 60 has no lightmap index set.
		LightmapSettings.lightmaps = new[] { new LightmapData { lightmapFar = lightmap } };
		LevelScene.Placed<MeshCollider>("Lit floor", new Vector3(50f, -0.5f, 0f), f => f.gameObject.AddComponent<MeshRenderer>().lightmapIndex = 0);
		LevelScene.Placed<MeshCollider>("Unlit floor", new Vector3(60f, -0.5f, 0f), f => f.gameObject.AddComponent<MeshRenderer>());
		LightmapTint torch = LevelScene.Placed<LightmapTint>("Torch", new Vector3(50f, 1f, 0f), t => t.targetRenderers = new Renderer[] { t.gameObject.AddComponent<MeshRenderer>() });
		ObjectPool pool = new GameObject("Pool").AddComponent<ObjectPool>();
		GameObject burst = LevelScene.Prefab("Burst", typeof(ParticleSystem), typeof(ParticleResetOnPoolAllocate));
		burst.GetComponent<ParticleResetOnPoolAllocate>().particleSys = burst.GetComponent<ParticleSystem>();
		// One burst is allocated in advance, so the next PoolInstantiate hands out that instance.
		pool.Allocate(burst, 1);

		EngineHost.RunFrames(2);
		Color tint = torch.renderer.material.GetColor("_Color");
		// Two frames in, the torch's blue is still above the texel's 0.6 while it fades toward it.
		Assert.InRange(tint.b, 0.61f, 0.99f);
		ParticleSystem sparks = pool.PoolInstantiate(burst, Vector3.zero, Quaternion.identity).GetComponent<ParticleSystem>();
		// The sparks are stopped before going back to the pool, and taking the same instance out
		// again must restart them through ParticleResetOnPoolAllocate.
		sparks.Stop();
		pool.PoolDestroy(sparks.gameObject);
		Assert.Same(sparks, pool.PoolInstantiate(burst, Vector3.zero, Quaternion.identity).GetComponent<ParticleResetOnPoolAllocate>().particleSys);
		Assert.True(sparks.isPlaying);
		Assert.Equal(new Vector3(0f, 0.005f, 0f), shadow.transform.position);
		Assert.Equal(0.5f, shadow.transform.localScale.x, 3);
		Assert.Equal(0.5f, shadow.shadowRenderer.material.GetFloat("_Opacity"), 3);
		Assert.False(fan.enabled);
		Assert.False(blink.enabled);
		Assert.False(near.emitter.emit);
		Assert.False(near.system.isPlaying);

		// Raising the caster to y 3 takes it past maxShadowHeight, so the shadow renderer turns
		// off.
		caster.position = new Vector3(0f, 3f, 0f);
		cameraObject.transform.position = new Vector3(5f, 0f, -20f);
		// The switch turns its fan on, and with toggleBackAfterSeconds at 1 the fan is off again
		// by the end of the later 0.8-second run.
		spinSwitch.SendMessage("ToggleOnOff");
		// Over a floor with no lightmap the fade toward the last texel runs on to its end.
		torch.transform.position = new Vector3(60f, 1f, 0f);
		EngineHost.RunSeconds(0.5f);
		Assert.False(shadow.shadowRenderer.enabled);
		Assert.True(blink.enabled);
		Assert.True(near.emitter.emit);
		Assert.True(near.system.isPlaying);
		Assert.True(fan.enabled);
		Assert.NotEqual(Quaternion.identity, fan.transform.rotation);
		Vector2 offset = river.renderer.material.mainTextureOffset;
		// Half a second at a U rate of 0.5 moves the x offset by about 0.25.
		Assert.InRange(offset.x, 0.2f, 0.3f);
		Assert.InRange(offset.y, -0.2f, -0.05f);
		// The bob's y follows 2 plus the sine of fixed time times the frequency 2, with magnitude
		// 1, checked to one decimal.
		Assert.Equal(2f + Mathf.Sin(Time.fixedTime * 2f), bob.transform.position.y, 1);

		// ToggleOnOff turns every listed emitter off at once. SetOnOff true turns them on again,
		// yet the smoke is still off 0.8 seconds later, its one-second StopEmitAfterTime lifeTime
		// having run out.
		toggle.SendMessage("ToggleOnOff");
		Assert.False(smoke.emit);
		Assert.False(near.emitter.emit);
		toggle.SendMessage("SetOnOff", true);
		riverSwitch.SendMessage("SetOnOff", false);
		EngineHost.RunSeconds(0.8f);
		Assert.False(smoke.emit);
		Assert.False(fan.enabled);
		// With the river switch off, the offset stays at its earlier value.
		Assert.Equal(offset, river.renderer.material.mainTextureOffset);
		Assert.Equal(lit, torch.renderer.material.GetColor("_Color"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void RealTimeAnimatorsRunWhileTimeIsPausedAndSynchronizedOnesJoinTheLevelsTime() {
		Host.Boot();
		// RealTimeAnimator drives the banner's looping clip, so its time must advance by the 2
		// real seconds while timeScale is 0.
		Animation banner = new GameObject("Banner").AddComponent<Animation>();
		banner.AddClip(new AnimationClip { name = "wave", length = 10f, wrapMode = WrapMode.Loop }, "wave");
		banner.clip = banner["wave"].clip;
		banner.gameObject.AddComponent<RealTimeAnimator>();
		ParticleSystem confetti = new GameObject("Confetti").AddComponent<ParticleSystem>();
		confetti.gameObject.AddComponent<RealTimeParticleAnimator>();
		GameObject torches = new GameObject("Torches");
		Animation flame = LevelScene.Point("Flame", Vector3.zero, torches.transform).gameObject.AddComponent<Animation>();
		flame.AddClip(new AnimationClip { name = "burn", length = 10f, wrapMode = WrapMode.Loop }, "burn");
		flame.clip = flame["burn"].clip;
		flame.Play();
		SynchronizedAnimator sync = torches.AddComponent<SynchronizedAnimator>();
		EngineHost.RunSeconds(1f);
		Time.timeScale = 0f;
		float before = banner["wave"].time;
		EngineHost.RunSeconds(2f);
		Assert.Equal(before + 2f, banner["wave"].time, 1);
		// The confetti has run 1 second at normal speed and 2 seconds paused, about 3 in all.
		Assert.InRange(confetti.time, 2.9f, 3.1f);
		Time.timeScale = 1f;
		EngineHost.RunSeconds(0.5f);
		// When the animator becomes visible, the child flame's clip time is set to the time since
		// the level loaded.
		sync.SendMessage("OnBecameVisible");
		Assert.Equal(Time.timeSinceLevelLoad, flame["burn"].time);
		Assert.Empty(EngineHost.Errors);
	}
}
