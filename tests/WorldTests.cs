/*
 * Runs the world scripts against the simulated engine: song and page grants, the instrument and
 * its bird, the bird statue, time stop, the shadow pursuit, warps, scene exits and desert sand.
 * Most tests start from PlayerTests.Start and use its statically imported Pos, State, Controls,
 * Move and Reach. Zone places triggers, so setting Pos moves the player into or out of a script's
 * range. Time advances by frames or seconds through Scene and Engine, and the asserts check state
 * just before and just after each fade or timer ends.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayerMovement.PlayerState;
using static PlayerTests;
using K = UnityEngine.KeyCode;

/// <summary>Songs, pages, time stop, the shadow pursuit, warps and the desert's sand.</summary>
public class WorldTests {
	/// <summary>A zone two units wide around x on the floor, with the script it triggers.</summary>
	static T Zone<T>(string name, float x) where T : Component {
		// The box is centred at (x, 0, 0) and spans 2 by 4 by 4, so a zone at x = 3 covers x from
		// 2 to 4.
		return Scene.Trigger(name, new Vector3(x, 0f, 0f), new Vector3(2f, 4f, 4f)).gameObject.AddComponent<T>();
	}

	[Fact]
	public void SongsAreGivenTakenAndAskedAfterByNumber() {
		Scene.Persistent();
		SongGiverActivation giver = Scene.Make("Giver").AddComponent<SongGiverActivation>();
		SongTakerActivation taker = Scene.Make("Taker").AddComponent<SongTakerActivation>();
		giver.song = taker.song = 2;
		DesertSongGiver desert = Scene.Make("DesertGiver").AddComponent<DesertSongGiver>();
		// One frame lets the new components start before they are activated.
		Scene.Frames(1);
		giver.Activate();
		desert.Activate();
		// The desert giver grants song 3 without any song number set on it.
		Assert.True(GameMaster.HasSong(2) && GameMaster.HasSong(3) && !GameMaster.HasSong(1));
		taker.Activate();
		Assert.False(GameMaster.HasSong(2));
		GameMaster.GiveSong(4);
		// Giving song 4 leaves HasSong(4) false, and taking song 0 leaves song 3 in place.
		GameMaster.TakeSong(0);
		Assert.True(!GameMaster.HasSong(4) && GameMaster.HasSong(3));
	}

	[Fact]
	public void InstrumentFadesAwayGivingSongOneAndTheBirdSingsThenLeaves() {
		Scene.Persistent();
		InstrumentActivation instrument = Scene.Make("Instrument").AddComponent<InstrumentActivation>();
		Renderer look = instrument.gameObject.AddComponent<Renderer>();
		InstrumentBirdActivation bird = Scene.Make("Bird").AddComponent<InstrumentBirdActivation>();
		bird.birdSong = new AudioClip("song", 1f);
		tk2dSprite sprite = bird.gameObject.AddComponent<tk2dSprite>();
		tk2dSpriteAnimator animator = bird.gameObject.AddComponent<tk2dSpriteAnimator>();
		Scene.Frames(1);
		instrument.Activate();
		bird.Activate();
		// Half a second into the one-second fades, the instrument and the bird are both at about
		// half alpha, and the song is not granted yet.
		Engine.Run(0.5f);
		Assert.InRange(look.material.color.a, 0.4f, 0.6f);
		Assert.InRange(sprite.color.a, 0.4f, 0.6f);
		Assert.False(GameMaster.HasSong(1));
		Engine.Run(0.6f);
		// Song one is granted only once the instrument's fade has ended, and the instrument is
		// then deactivated.
		Assert.True(GameMaster.HasSong(1) && !instrument.gameObject.activeSelf);
		Engine.Run(2f);
		Assert.Equal("bird_Open", animator.clipName);
		// The bird opens and plays its song exactly once at a point, then returns to idle.
		Assert.Same(bird.birdSong, AudioSource.playedAtPoint.Single().clip);
		Engine.Run(1f);
		Assert.Equal("bird_Idle", animator.clipName);
		// A second activation fades the bird out over a second and deactivates it.
		bird.Activate();
		Engine.Run(0.5f);
		Assert.InRange(sprite.color.a, 0.4f, 0.6f);
		Engine.Run(0.6f);
		Assert.False(bird.gameObject.activeSelf);
	}

	[Fact]
	public void StatueOpensToAPlayerWithSongOneWhoPlaysSongsAtIt() {
		Start();
		GameObject statue = Scene.Make("Statue", 3f, 2f);
		Animation animation = statue.AddComponent<Animation>();
		AnimationState open = animation.AddClip("passaro_metal_open", 1f);
		animation.AddClip("passaro_metal_cry", 5f);
		AudioSource voice = statue.AddComponent<AudioSource>();
		BirdStatueAnimation bird = statue.AddComponent<BirdStatueAnimation>();
		bird.birdOpen = new AudioClip("open", 1f);
		bird.birdClose = new AudioClip("close", 1f);
		bird.birdCry = new AudioClip("cry", 2f);
		// The listener zone sits on the statue at x = 3, spanning x from 2 to 4.
		SongListener listener = Zone<SongListener>("Listener", 3f);
		listener.songStatue = bird;
		listener.songOneAction = Scene.Cutscene("Song1", "ACTION_OBJECT_ACTIVATE Statue\nACTION_WAIT 1\nACTION_PLAYER_SET_STATE Standing").gameObject;
		// Without song one, the statue ignores the player.
		Pos = new Vector3(3f, 0f, 0f);
		// Three frames let the trigger register the player inside the zone.
		Scene.Frames(3);
		Scene.Press(K.Space);
		Assert.True(State == STANDING && voice.clip == null);
		// The player steps out and back in, so the listener checks the songs again on entry.
		Pos = Vector3.zero;
		Scene.Frames(3);
		GameMaster.GiveSong(1);
		GameMaster.GiveSong(2);
		Pos = new Vector3(3f, 0f, 0f);
		Scene.Frames(3);
		// Entering with song one plays the open sound and runs the open clip forward at speed 1.
		Assert.True(voice.clip == bird.birdOpen && voice.isPlaying && open.speed == 1f);
		Scene.Press(K.Space);
		// The first Space starts playing a song and the second ends it. Reach then waits up to 2.1
		// s for STANDING.
		Assert.Equal(PLAYING_SONG, State);
		Scene.Press(K.Space);
		Assert.Equal(PLAYING_SONG_END, State);
		Assert.True(Reach(STANDING, 2.1f));
		Scene.Press(K.Space);
		Scene.Press(K.W);   // this statue has nothing for song two
		Assert.True(Controls);
		// Q plays song one, whose cutscene takes control while the statue runs its cry clip. The
		// cutscene's wait and standing state give control back within about a second.
		Scene.Press(K.Q);
		Assert.False(Controls);
		Assert.Equal("passaro_metal_cry", animation.playing);
		Assert.True(Scene.Until(() => Controls && State == STANDING, 1.1f));
		Engine.Run(2f);
		Assert.Same(bird.birdCry, AudioSource.playedAtPoint.Single().clip);
		// Leaving closes it, once the cry is over.
		Pos = Vector3.zero;
		// About 3.1 s of the five-second cry have passed, so three more seconds let it end before
		// the close sound plays and the open clip runs backward at speed -1.
		Engine.Run(3f);
		Assert.True(voice.clip == bird.birdClose && open.speed == -1f);
	}

	[Fact]
	public void TutorialListenerRunsItsCutsceneOnceOnTheSongButton() {
		Start();
		TutorialSongListener tutorial = Scene.Make("Tutorial").AddComponent<TutorialSongListener>();
		tutorial.songOneAction = Scene.Cutscene("Lesson", "ACTION_PLAYER_SET_STATE Locked").gameObject;
		Scene.Frames(1);
		// Activation alone puts the player into the song-playing state.
		tutorial.Activate();
		Assert.Equal(PLAYING_SONG, State);
		Scene.Press(K.Q);   // it reads the gamepad button only
		Assert.True(Controls);
		// The PlaySong1 button runs the cutscene, which locks the player.
		Input.PressButton("PlaySong1");
		Scene.Frames(1);
		Assert.False(Controls);
		Move.SetState("Standing");
		// After the player is reset to Standing, the same button does nothing because the cutscene
		// runs only once.
		Input.PressButton("PlaySong1");
		Scene.Frames(1);
		Assert.True(Controls);
	}

	[Fact]
	public void PageIsGivenFadesInAndOutAndRoomPagesShowOnlyOwnedOnes() {
		Scene.Persistent();
		GameObject page = Scene.Make("Page");
		tk2dSprite sprite = page.AddComponent<tk2dSprite>();
		Renderer background = TitleScene.Child(page, "Background").AddComponent<Renderer>();
		PageDisplay display = page.AddComponent<PageDisplay>();
		display.pageNumber = 3;
		Scene.Frames(1);
		// The page sprite starts fully transparent.
		Assert.Equal(0f, sprite.color.a);
		display.Activate();
		// Activate grants the page immediately. Its fade-in takes about two seconds.
		Assert.True(GameMaster.HasPage(3));
		Engine.Run(1f);
		Assert.InRange(sprite.color.a, 0.4f, 0.6f);
		Engine.Run(1.1f);
		// When shown, the sprite is at full alpha and the background at 2/3.
		Assert.Equal(new Vector2(1f, 2f / 3f), new Vector2(sprite.color.a, background.material.color.a));
		// A second Activate fades both out to zero.
		display.Activate();
		Engine.Run(2.1f);
		Assert.Equal(Vector2.zero, new Vector2(sprite.color.a, background.material.color.a));
		RoomPageDisplay owned = Scene.Make("Owned").AddComponent<RoomPageDisplay>(), missing = Scene.Make("Missing").AddComponent<RoomPageDisplay>();
		owned.pageNumber = 3;
		missing.pageNumber = 4;
		Scene.Frames(1);
		// A room page stays active only when its page is owned, so page 3 shows and page 4 is
		// hidden after one frame.
		Assert.True(owned.gameObject.activeSelf && !missing.gameObject.activeSelf);
	}

	[Fact]
	public void TimeStopFreezesObjectsOnceOutsideTheWaterfallAndSlowsTheSand() {
		Start();
		GameObject log = Scene.Box("Log", new Vector3(10f, 5f, 0f), Vector3.one).gameObject;
		Rigidbody body = log.AddComponent<Rigidbody>();
		ParticleSystem splash = log.AddComponent<ParticleSystem>();
		AnimationState floating = log.AddComponent<Animation>()["float"];
		AudioSource sound = log.AddComponent<AudioSource>();
		log.AddComponent<TimeStopObject>().animationName = "float";
		TimeStopActivate clock = Scene.Make("Clock").AddComponent<TimeStopActivate>();
		Zone<ForestWaterfallTrigger>("Waterfall", 0f);
		BoxCollider sandBox = Scene.Trigger("Sand", new Vector3(20f, 5f, 0f), Vector3.one);
		Material sandLook = sandBox.gameObject.AddComponent<Renderer>().materials[0];
		AnimateSand sand = sandBox.gameObject.AddComponent<AnimateSand>();
		// A stop before any object is awake is ended by the first to wake.
		clock.Activate();
		Assert.True(TimeStopObject.isPaused);
		// A mist that is a trigger on a kinematic body stays so; a lamp comes in later.
		BoxCollider mist = Scene.Trigger("Mist", new Vector3(30f, 5f, 0f), Vector3.one);
		Rigidbody mistBody = mist.gameObject.AddComponent<Rigidbody>();
		mistBody.isKinematic = true;
		mist.gameObject.AddComponent<TimeStopObject>();
		GameObject lamp = Scene.Make("Lamp");
		lamp.AddComponent<TimeStopObject>();
		lamp.SetActive(false);
		Scene.Frames(3);
		// The player at x = 0 is under the waterfall zone, which spans -1 to 1, so this attempt
		// does not stop time.
		clock.Activate();   // retried each second while the player is under the waterfall
		Assert.False(TimeStopObject.isPaused);
		// Moving to x = 5 leaves the waterfall, so the once-a-second retry stops time within 1.1
		// s.
		Pos = new Vector3(5f, 0f, 0f);
		Assert.True(Scene.Until(() => TimeStopObject.isPaused, 1.1f));
		// A frozen object becomes a kinematic trigger with paused particles, muted sound and
		// animation speed 0, while the sand stops being a trigger.
		Assert.True(log.GetComponent<Collider>().isTrigger && body.isKinematic && splash.isPaused && sound.mute && floating.speed == 0f);
		Assert.False(sandBox.isTrigger);
		Engine.Run(1.1f);
		// Over about a second the sand's scroll rate eases to 0, after which its texture offset no
		// longer moves.
		Assert.Equal(0f, sand.uvAnimationRate.y);
		Vector2 offset = sandLook.GetTextureOffset("_MainTex");
		Scene.Frames(10);
		Assert.Equal(offset, sandLook.GetTextureOffset("_MainTex"));
		// A second Activate resumes every object. The log's animation runs at speed 1 again and it
		// gets one small downward push.
		clock.Activate();
		Assert.False(TimeStopObject.isPaused || log.GetComponent<Collider>().isTrigger || body.isKinematic || splash.isPaused || sound.mute);
		Assert.True(floating.speed == 1f && body.forces.Single() == new Vector3(0f, -0.1f, 0f));
		// The mist was a kinematic trigger before the stop, so resuming keeps it so.
		Assert.True(mist.isTrigger && mistBody.isKinematic);
		Engine.Run(1.1f);
		// After about a second the sand is a trigger again, scrolling at 0.1.
		Assert.True(sandBox.isTrigger && sand.uvAnimationRate.y == 0.1f);
		// An object coming in during a stop ends it for all.
		clock.Activate();
		lamp.SetActive(true);
		Assert.False(TimeStopObject.isPaused || body.isKinematic || sound.mute);
	}

	[Fact]
	public void ShadowsRiseWhileUnhiddenFallAfterHidingAndKillThePlayer() {
		Start();
		ShadowEventParticles shadows = Scene.Make("Shadows").AddComponent<ShadowEventParticles>();
		GameObject[] particles = new GameObject[6];
		for (int i = 0; i < 6; i++) {
			// Reflection fills the six public fields particles1 to particles6 with the new
			// particle objects.
			typeof(ShadowEventParticles).GetField("particles" + (i + 1)).SetValue(shadows, particles[i] = Scene.Make("Particles"));
			particles[i].AddComponent<ParticleSystem>();
		}
		AudioSource low = shadows.musicLow = shadows.gameObject.AddComponent<AudioSource>(), medium = shadows.musicMedium = shadows.gameObject.AddComponent<AudioSource>();
		shadows.musicHigh = shadows.gameObject.AddComponent<AudioSource>();
		shadows.death = Scene.Make("Death");
		ShadowEventMaster master = Scene.Make("Pursuit").AddComponent<ShadowEventMaster>();
		// With thresholds of 1, 2, 3 and 4, the state reads LOW at 1.1 s and MEDIUM at 2.1 s of
		// being unhidden.
		master.shadowTreshholdLow = 1f; master.shadowTreshholdMedium = 2f; master.shadowTreshholdHigh = 3f; master.shadowTreshholdDeath = 4f;
		master.hideRecoverTime = 0.5f;
		master.respawnPosition = Scene.Make("Respawn", -5f, 0f);
		master.shadowEventParticles = shadows;
		Zone<ShadowEventHiding>("Hideout", 10f);
		CameraControl camera = GameMaster.mainCamera.GetComponent<CameraControl>();
		Scene.Frames(1);
		master.Activate();
		Engine.Run(1.1f);
		Assert.Equal(ShadowEventMaster.ShadowState.LOW, ShadowEventMaster.state);
		Assert.True(particles[0].activeSelf && !particles[3].activeSelf && low.isPlaying && !medium.isPlaying);
		// At LOW the first particle group emits 160 and the camera shakes at 0.015.
		Assert.Equal(new Vector2(160f, 0.015f), new Vector2(particles[0].GetComponent<ParticleSystem>().emissionRate, camera.shakeIntensity));
		Engine.Run(1f);
		Assert.Equal(ShadowEventMaster.ShadowState.MEDIUM, ShadowEventMaster.state);
		Assert.True(particles[3].activeSelf && medium.isPlaying);
		// The hideout zone spans x 9 to 11. Within 0.8 s the player hides, the state drops to
		// NONE, and the low music, particles and shake stop.
		Pos = new Vector3(10f, 0f, 0f);
		Engine.Run(0.8f);
		Assert.True(ShadowEventMaster.isHiding && GameMaster.player.GetComponentInChildren<Animator>().GetBool("Hiding"));
		Assert.Equal(ShadowEventMaster.ShadowState.NONE, ShadowEventMaster.state);
		Assert.True(!particles[0].activeSelf && !low.isPlaying && camera.shakeIntensity == 0f);
		Pos = Vector3.zero;
		// Out of hiding, the pursuit climbs again and reaches DYING within 4.3 s, a little over
		// the 4 s death threshold.
		Assert.True(Scene.Until(() => ShadowEventMaster.state == ShadowEventMaster.ShadowState.DYING, 4.3f));
		Assert.False(ShadowEventMaster.isHiding || Controls);
		Assert.True(shadows.death.activeSelf);
		Engine.Run(2.1f);
		// About two seconds after death the player is moved to the respawn at x = -5 with control
		// back.
		Assert.Equal(new Vector3(-5f, 0f, 0f), Pos);
		Assert.Equal(ShadowEventMaster.ShadowState.NONE, ShadowEventMaster.state);
		Assert.True(Controls && !shadows.death.activeSelf);
		// The next scene's event waits for its own trigger.
		Object.Destroy(master.gameObject);
		Scene.Make("NextPursuit").AddComponent<ShadowEventMaster>();
		Scene.Frames(1);
		// arePursuing is static and shared, so this checks that a new master starts with it false
		// instead of carrying it over.
		Assert.False(ShadowEventMaster.arePursuing);
	}

	[Fact]
	public void WarpMovesThePlayerBehindAWhiteFadeWhenUpIsHeld() {
		Start();
		WarpPlayer warp = Zone<WarpPlayer>("Door", 0f);
		warp.warpDestination = Scene.Make("Inside", 20f, 0f);
		warp.newAmbientColor = Color.red;
		Scene.Frames(3);
		// Holding up inside the door zone starts the warp, which takes control within six frames.
		Input.PressKey(K.UpArrow);
		Scene.Frames(6);
		Assert.False(Controls);
		Engine.Run(0.5f);
		// Behind the fade the player lands at x = 20, the ambient light is set, and the camera is
		// moved to the destination.
		Assert.Equal(20f, Pos.x);
		Assert.Equal(Color.red, RenderSettings.ambientLight);
		Assert.InRange(GameMaster.mainCamera.transform.position.x, 19.5f, 20.5f);
		Assert.True(Controls);
	}

	[Fact]
	public void TouchWarpsCarryTheWalkingPlayerThroughTheFade() {
		// The same walk-in checks run for both touch-warp types.
		foreach (bool desert in new[] { false, true }) {
			Start();
			GameObject destination = Scene.Make("Destination", 30f, 0f);
			if (desert) Zone<MountainDesertWarp>("Warp", 2f).warpDestination = destination;
			else Zone<TouchWarpTrigger>("Warp", 2f).warpDestination = destination;
			// Walking right from 0 reaches the zone, which spans x 1 to 3, and control is taken on
			// contact.
			Input.SetKey(K.RightArrow, true);
			Assert.True(Scene.Until(() => !Controls, 1f));
			Input.SetKey(K.RightArrow, false);
			Engine.Run(0.4f);
			// The player keeps walking through the fade even after the key is released.
			Assert.True(Move.velocity.x > 2f);
			Engine.Run(0.2f);
			// The player arrives at the destination x = 30, carried up to a unit further by the
			// walk.
			Assert.InRange(Pos.x, 30f, 31f);
			Assert.True(Scene.Until(() => Controls, 1f));
			// The camera follows to within two units of the player.
			Assert.InRange(GameMaster.mainCamera.transform.position.x - Pos.x, -2f, 2f);
		}
	}

	[Fact]
	public void SceneTransitionLoadsTheNextSceneOnce() {
		Start();
		Engine.AddScene("next");
		SceneTransitionTrigger exit = Zone<SceneTransitionTrigger>("Exit", 2f);
		exit.sceneName = "next";
		exit.fadeOut = exit.fadeIn = 0.5f;
		Input.SetKey(K.RightArrow, true);
		// The exit deactivates itself when used, so it cannot load the scene a second time.
		Assert.True(Scene.Until(() => !exit.gameObject.activeSelf, 1f));
		Assert.False(Controls);
		Assert.Equal(GameMaster.GameState.LOADING, GameMaster.gameState);
		// The next scene loads after the half-second fade-out.
		Assert.True(Scene.Until(() => Engine.LoadedScene == "next", 0.6f));
	}

	[Fact]
	public void QuicksandSinksThePlayerSlowlyUntilItWalksOut() {
		Start();
		Zone<DesertSandSinkEvent>("Quicksand", 0f);
		// At y = 0.5 the player is inside the quicksand zone.
		Pos = new Vector3(0f, 0.5f, 0f);
		Assert.True(Reach(SINKING, 0.1f));
		// Sinking cuts speed to 0.375, an eighth of the normal 3.
		Assert.Equal(0.375f, Move.speed);
		Engine.Run(1f);
		// In one second the player sinks by about 0.1 to 0.25.
		Assert.InRange(Pos.y, 0.25f, 0.4f);
		Input.SetKey(K.RightArrow, true);
		Assert.True(Reach(STANDING, 5f));
		// Walking out past x = 1.3 ends the sinking and restores speed 3.
		Assert.True(Pos.x > 1.3f && Move.speed == 3f);
	}

	[Fact]
	public void SandDeathSendsThePlayerToAnyOfItsTargets() {
		Start();
		// A fixed seed makes the random choice of target repeat from run to run.
		Random.InitState(7);
		Zone<DesertSandDeath>("DeepSand", 5f).targetLocations = new[] { Scene.Make("Target1", 10f, 0f), Scene.Make("Target2", 20f, 0f) };
		var reached = new HashSet<float>();
		// Up to twelve deaths are tried, stopping early once both targets have been reached.
		for (int i = 0; i < 12 && reached.Count < 2; i++) {
			Pos = new Vector3(5f, 0f, 0f);
			Engine.Run(1.45f);
			// At 1.45 s the player is still in the sand at x = 5. The move to a target comes
			// within the next 1.2 s.
			Assert.Equal(5f, Pos.x);
			Engine.Run(1.2f);
			reached.Add(Pos.x);
		}
		Assert.Equal(new HashSet<float> { 10f, 20f }, reached);
	}
}
