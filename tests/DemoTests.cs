/*
 * Runs each demo component in the simulated engine and checks what the held mouse button does to
 * it. Demo builds the scene object and fills the template fields that every demo shares, each test
 * fills the demo's own fields, and Hold and Engine.Run then advance game time. Scene, Engine and
 * Input are static and shared across calls, so the order of Step, Hold and Run decides what each
 * assertion sees. Every demo test ends in EscapeQuitsAndTheNextSceneLoads, which counts on the
 * 3-second timer that Demo sets.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The five interactive demo scenes: a held mouse button drives each, Escape quits, and the
/// next scene loads after timeToNextScene.</summary>
public class DemoTests {
	/// <summary>
	/// Scene.Persistent runs before the component is made, and the scene named Next is registered
	/// so the template's timed load has a target. An empty audios array leaves the template nothing
	/// to fade.
	/// </summary>
	static T Demo<T>(string name) where T : DemoTemplate {
		Scene.Persistent();
		Engine.AddScene("Next");
		T demo = Scene.Make(name).AddComponent<T>();
		demo.nextScene = "Next";
		demo.timeToNextScene = 3f;
		demo.audios = new AudioSource[0];
		return demo;
	}

	/// <summary>
	/// The button state is set before the engine runs, so it holds from the first frame of the run.
	/// </summary>
	static void Hold(bool held, float seconds) {
		Input.SetMouseButton(0, held);
		Engine.Run(seconds);
	}

	/// <summary>
	/// Escape only raises the quit request, and the scene still changes on its timer. Running to
	/// 4.2 seconds of game time puts the load 1.2 s past the 3-second timeToNextScene. For example,
	/// the Ruins test has used about 0.95 s by this point, so it runs about 3.25 s more.
	/// </summary>
	static void EscapeQuitsAndTheNextSceneLoads() {
		Assert.False(Engine.QuitRequested);
		Scene.Press(KeyCode.Escape);
		Assert.True(Engine.QuitRequested);
		Engine.Run(4.2f - Time.time);
		Assert.Equal("Next", Engine.LoadedScene);
	}


	[Fact]
	public void CavesPushWhileTheButtonIsHeldAndShakeOnTheirOwn() {
		DemoCaves demo = Demo<DemoCaves>("DemoCaves");
		demo.character = Scene.Make("Hero").AddComponent<Animator>();
		demo.cameraControl = Scene.Make("Main Camera").AddComponent<CameraControl>();
		demo.particles = Scene.Make("Dust").AddComponent<ParticleSystem>();
		demo.pushDuration = 0.4f;
		demo.pushCooldown = 0.2f;
		demo.pushSound = new[] { new AudioClip("push", 0.1f) };
		// Intensity, duration and cooldown have equal min and max, so their random picks are
		// fixed. Unity's integer Random.Range excludes its upper bound, so the 3-to-4 burst always
		// emits 3 particles.
		demo.shakeIntensityMin = demo.shakeIntensityMax = 0.3f;
		demo.shakeDurationMin = demo.shakeDurationMax = 0.2f;
		demo.shakeParticleBurstMin = 3;
		demo.shakeParticleBurstMax = 4;
		demo.shakeCooldownMin = demo.shakeCooldownMax = 0.5f;
		demo.shakeSound = new[] { new AudioClip("rumble", 0.1f) };
		Engine.Step();
		// Pushing is asserted true 0.3 s into the hold, inside the 0.4 s pushDuration, and the
		// push clip has played once.
		Hold(true, 0.3f);
		Assert.True(demo.character.GetBool("Pushing"));
		Assert.Equal(new[] { "push" }, Scene.Played());
		// At about 0.5 s the 0.4 s push has ended, and the first shake has come after its 0.5 s
		// cooldown.
		Engine.Run(0.2f);
		Assert.False(demo.character.GetBool("Pushing"));
		Assert.Equal(3, demo.particles.emitted);
		Assert.Equal(0.3f, demo.cameraControl.shakeIntensity);
		Assert.Equal("rumble", Scene.Played().Last());
		// The button is still held past the 0.4 s push and the 0.2 s cooldown, so a second push
		// has begun.
		Engine.Run(0.2f);
		Assert.True(demo.character.GetBool("Pushing"));
		Hold(false, 0.7f);
		Assert.False(demo.character.GetBool("Pushing"));
		// Without a particle system the shakes still sound and go on.
		demo.particles = null;
		// Each cycle is a 0.5 s cooldown plus a 0.2 s shake, so 1.1 s leaves room for at least two
		// more rumbles, hence more than one added.
		int rumbles = Scene.Played().Count(n => n == "rumble");
		Engine.Run(1.1f);
		Assert.True(Scene.Played().Count(n => n == "rumble") > rumbles + 1);
		EscapeQuitsAndTheNextSceneLoads();
	}

	[Fact]
	public void DesertSpeedsUpAndLoudensWhileTheButtonIsHeld() {
		DemoDesert demo = Demo<DemoDesert>("DemoDesert");
		demo.cameraControl = Scene.Make("Camera");
		demo.ambientAudio = new[] { Scene.Make("Wind").AddComponent<AudioSource>() };
		demo.minSpeed = 1f;
		demo.maxSpeed = 5f;
		demo.maxVolume = 1f;
		demo.acceleration = 8f;
		demo.drag = 8f;
		// After one step the wind is silent. Acceleration 8 covers the 4-unit gap from minSpeed 1
		// to maxSpeed 5 in 0.5 s, inside the 0.6 s hold, and drag 8 brings it back just as fast.
		Engine.Step();
		Assert.Equal(0f, demo.ambientAudio[0].volume);
		Hold(true, 0.6f);
		Assert.Equal(1f, demo.ambientAudio[0].volume);
		Assert.True(demo.cameraControl.transform.position.z > 1f);
		Hold(false, 0.6f);
		Assert.Equal(0f, demo.ambientAudio[0].volume);
		EscapeQuitsAndTheNextSceneLoads();
	}

	[Fact]
	public void ForestGlowsAndSwellsWhileTheButtonIsHeld() {
		DemoForest demo = Demo<DemoForest>("DemoForest");
		demo.particles = Scene.Make("Fireflies").AddComponent<ParticleSystem>();
		demo.lights = new[] { Scene.Make("Glow").AddComponent<Light>() };
		demo.particleAudio = new[] { Scene.Make("Hum").AddComponent<AudioSource>() };
		demo.character = Scene.Make("Hero").AddComponent<Animator>();
		demo.minEmission = 1f;
		demo.maxEmission = 10f;
		demo.maxVolume = 1f;
		demo.lifeTime = 1f;
		demo.maxIntensity = 2f;
		// Before any input the character is in LyingDown and emission sits at minEmission.
		Engine.Step();
		Assert.Equal("LyingDown", demo.character.state);
		Assert.Equal(1f, demo.particles.emissionRate);
		// Emission is at maxEmission by the end of the 0.5 s hold. Volume and light are only near
		// half way over the 1 s lifeTime: about 0.5 of maxVolume 1 and about 1 of maxIntensity 2.
		Hold(true, 0.5f);
		Assert.Equal(10f, demo.particles.emissionRate);
		Assert.InRange(demo.particleAudio[0].volume, 0.45f, 0.55f);
		Assert.InRange(demo.lights[0].intensity, 0.9f, 1.1f);
		Hold(false, 0.6f);
		Assert.Equal(1f, demo.particles.emissionRate);
		Assert.Equal(0f, demo.particleAudio[0].volume);
		Assert.Equal(0f, demo.lights[0].intensity);
		EscapeQuitsAndTheNextSceneLoads();
	}

	[Fact]
	public void RuinsRaiseSpikesUnderTheWalkerWhenTheButtonIsHeld() {
		DemoRuins demo = Demo<DemoRuins>("DemoRuins");
		GameObject hero = Scene.Make("Hero");
		demo.character = hero.AddComponent<Animator>();
		demo.controller = hero.AddComponent<CharacterController>();
		demo.cameraControl = Scene.Make("Camera");
		demo.spikes = Scene.Make("Spikes", 0f, -2f);
		demo.spikesScaleMin = demo.spikesScaleMax = 1f;
		demo.particles = Scene.Make("Dust").AddComponent<ParticleSystem>();
		demo.particlesBurstMin = 2;
		demo.particlesBurstMax = 3;
		demo.spikesSound = new[] { new AudioClip("stab", 0.1f) };
		demo.hurtDuration = 0.3f;
		demo.hurtCooldown = 0.2f;
		demo.walkSpeed = 2f;
		// With no input the hero walks for 0.5 s at walkSpeed 2, and the camera follows on x. The
		// spikes are asserted to sit at the hero's depth.
		Engine.Run(0.5f);
		Assert.True(demo.character.GetFloat("WalkSpeed") > 1f && demo.cameraControl.transform.position.x > 0.3f);
		Assert.True(hero.transform.position.z < -0.3f);
		Assert.Equal(hero.transform.position.z, demo.spikes.transform.position.z);
		// A 0.15 s hold is enough for one strike: a clone of the spikes is found at y 0, up from
		// -2, stab plays once, and the burst is the minimum 2 (the integer range excludes 3).
		Hold(true, 0.15f);
		GameObject risen = GameObject.Find("Spikes(Clone)");
		Assert.Equal(0f, risen.transform.position.y, 4);
		Assert.Equal(new[] { "stab" }, Scene.Played());
		Assert.Equal(2, demo.particles.emitted);
		Assert.True(demo.character.GetBool("Hurt"));
		// Hurt has cleared once hurtDuration 0.3 s has passed with the button released.
		Hold(false, 0.3f);
		Assert.False(demo.character.GetBool("Hurt"));
		EscapeQuitsAndTheNextSceneLoads();
	}

	[Fact]
	public void WatersChurnFasterWhileTheButtonIsHeld() {
		DemoWaters demo = Demo<DemoWaters>("DemoWaters");
		demo.particles = Scene.Make("Spray").AddComponent<ParticleSystem>();
		demo.cameraControl = Scene.Make("Camera", 0f, 0f, -10f);
		demo.pivot = Scene.Make("Pivot");
		demo.continuousSound = new[] { Scene.Make("Waves").AddComponent<AudioSource>() };
		demo.oneShotSound = new[] { new AudioClip("splash", 0.1f) };
		demo.character = Scene.Make("Hero").AddComponent<Animator>();
		demo.minEmission = 1f;
		demo.maxEmission = 10f;
		demo.maxVolume = 1f;
		demo.minOneShotCooldown = demo.maxOneShotCooldown = 0.5f;
		demo.minIntensity = 0.5f;
		demo.maxIntensity = 2f;
		demo.accelerationItensity = demo.slowdownItensity = 3f;
		demo.minSpeed = 1f;
		demo.maxSpeed = 3f;
		demo.accelerationSpeed = demo.slowdownSpeed = 4f;
		// Speed closes 1 to 3 at 4 per second and intensity closes 0.5 to 2 at 3 per second, both
		// in 0.5 s, inside the 0.6 s hold.
		Engine.Step();
		Assert.Equal("Drowning", demo.character.state);
		Hold(true, 0.6f);
		Assert.Equal(10f, demo.particles.emissionRate);
		Assert.Equal(1f, demo.continuousSound[0].volume);
		// Min and max one-shot cooldown are both 0.5 s, and exactly one splash falls in the 0.6 s
		// hold.
		Assert.Equal(new[] { "splash" }, Scene.Played());
		// The pivot has moved away from the origin, and the camera is asserted to face it exactly.
		Vector3 look = (demo.pivot.transform.position - demo.cameraControl.transform.position).normalized;
		Assert.True(demo.pivot.transform.position != Vector3.zero && demo.cameraControl.transform.forward == look);
		Hold(false, 0.6f);
		Assert.Equal(1f, demo.particles.emissionRate);
		Assert.Equal(0f, demo.continuousSound[0].volume);
		EscapeQuitsAndTheNextSceneLoads();
	}

	[Fact]
	public void TemplateFadesItsAudioAndMovesToTheNextScene() {
		// With timeToNextScene at 1 s, at 1.5 s nothing has loaded yet, the music is near half
		// volume and the state is LOADING. So the fade runs for about a second before the load,
		// which has happened by 2.1 s. The demo then compares equal to null, as Unity does for
		// destroyed objects.
		DemoTemplate demo = Demo<DemoTemplate>("Demo");
		demo.timeToNextScene = 1f;
		demo.audios = new[] { Scene.Make("Music").AddComponent<AudioSource>() };
		Engine.Run(1.5f);
		Assert.Equal("", Engine.LoadedScene);
		Assert.InRange(demo.audios[0].volume, 0.4f, 0.6f);
		Assert.Equal(GameMaster.GameState.LOADING, GameMaster.gameState);
		Engine.Run(0.6f);
		Assert.Equal("Next", Engine.LoadedScene);
		Assert.True(demo == null);
	}
}
