/*
 * Drives each activatable behaviour through the test harness: objects are built with the Scene
 * helpers, and Engine.Step or Engine.Run advances simulated time. Activation always goes through a
 * generated cutscene of ACTION_OBJECT_ACTIVATE lines, so each behaviour is reached the way a level
 * script would reach it. Tests that need GameMaster, the player or cutscenes begin with
 * Scene.Persistent, and the others with Scene.Restart. The assertions then read back clips, sprite
 * names, rigidbody state, light intensity or played audio after known spans of time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The objects cutscenes activate, the birds a totem breaks, and the ambient behaviours.</summary>
public class ActivableTests {
	/// <summary>Activates the named objects in order, as a cutscene's ACTION_OBJECT_ACTIVATE lines do.</summary>
	static void Activate(params string[] names) {
		// Each name becomes its own line, so for A and B the script activates A and then B. The
		// assertions right after each call show the activations take effect without stepping the
		// engine.
		Scene.Cutscene("Activate", string.Join("\n", names.Select(n => "ACTION_OBJECT_ACTIVATE " + n))).Run();
	}

	/// <summary>
	/// Creates the object at (x, y) and returns only the new component; callers reach the
	/// GameObject through its gameObject.
	/// </summary>
	static T Add<T>(string name, float x = 0f, float y = 0f) where T : Component {
		return Scene.Make(name, x, y).AddComponent<T>();
	}

	/// <summary>
	/// The body starts kinematic, so a later isKinematic of false shows that a behaviour released
	/// it.
	/// </summary>
	static Rigidbody Body(string name, Transform parent = null) {
		Rigidbody body = Add<Rigidbody>(name);
		body.transform.parent = parent;
		body.isKinematic = true;
		return body;
	}


	[Fact]
	public void OneLineAnimationsPlayTheirClip() {
		Scene.Restart();
		// Space-separated pairs: even entries are behaviour type names that are also used as
		// object names, and odd entries are the clip each one should play.
		string[] clips = ("ButtonAnim button DesertDoorBehaviour DoorRise DesertPuzzleAppear puzzle_appear DesertPuzzleComplete puzzle_end "
			+ "Elevator01Animation elevator01_down Elevator02Animation elevator02_down Elevator03Animation elevator03_down "
			+ "Elevator2Animation l_elevador_down2 ElevatorAnimation l_elevador_down ElevatorFallAnim elevatorFallAnim ElevatorRiseAnim elevatorRiseAnim "
			+ "FD_rotateValvula rotateValvula gaiolaCaindo gaiolaCaindo ladderFallAnim ladderFallAnim ladderRiseAnim ladderRiseAnim PuzzleAnimation gears "
			+ "SandAnim areia_desaparece TotemAnimation totem_metal TotemAnimation2 totem_metal2b TotemAnimation2c totem_metal2c TotemGaiola totemCage").Split(' ');
		string[] names = clips.Where((c, i) => i % 2 == 0).ToArray();
		Animation[] animations = names.Select(n => {
			Animation animation = Add<Animation>(n);
			// Looks up the behaviour type by name in the assembly that holds Activable, so every
			// even entry must match a type name there exactly.
			animation.gameObject.AddComponent(typeof(Activable).Assembly.GetType(n));
			return animation;
		}).ToArray();
		// One step runs the new behaviours before any activation.
		Engine.Step();
		Activate(names);
		// Compares each Animation's playing clip, in creation order, with the odd entries.
		Assert.Equal(clips.Where((c, i) => i % 2 == 1), animations.Select(a => a.playing));
	}

	[Fact]
	public void TwoStateActivablesAlternate() {
		Scene.Persistent();
		Scene.Player(3f);
		CaveLadderAnimation ladder = Add<Animation>("CaveLadder").gameObject.AddComponent<CaveLadderAnimation>();
		ladder.pebbles = Add<ParticleSystem>("Pebbles");
		// These burst counts are checked at the end, after the emit messages.
		ladder.pebblesBurst = 3;
		ladder.dust = Add<ParticleSystem>("Dust");
		ladder.dustBurst = 5;
		Animation corpses = Add<Animation>("Corpses");
		corpses.gameObject.AddComponent<CorpsesAnimation>();
		tk2dSprite post = Add<tk2dSprite>("Post");
		post.gameObject.AddComponent<DesertDirectionPostBehaviour>();
		DesertWaySwitch ways = Add<DesertWaySwitch>("Ways");
		ways.rightWays = new[] { Scene.Make("RightWay") };
		ways.leftWays = new[] { Scene.Make("LeftWay") };
		RuinPuzzleChestActivation chest = Add<Animation>("Chest").gameObject.AddComponent<RuinPuzzleChestActivation>();
		chest.instrument = Add<Animation>("Instrument");
		TotemBirdActivation bird = Add<tk2dSpriteAnimator>("Bird").gameObject.AddComponent<TotemBirdActivation>();
		bird.birdSong = new AudioClip("song", 0.5f);
		WeatherFollowPlayer weather = Add<WeatherFollowPlayer>("Weather");
		weather.distance = new Vector3(0f, 5f, 0f);
		Engine.Step();
		// Weather already follows the player after one step, before any activation, holding the
		// player's position plus distance.
		Assert.True(GameMaster.player.transform.position + weather.distance == weather.transform.position);
		string[] all = { "CaveLadder", "Corpses", "Post", "Ways", "Chest", "Bird", "Weather" };

		// The first activation puts every two-state behaviour into its first state.
		Activate(all);
		Assert.Equal("ladder_up", ladder.GetComponent<Animation>().playing);
		Assert.Equal("corpo_balancando_esq", corpses.playing);
		Assert.Equal("des_vento_topo01", post.spriteName);
		Assert.True(ways.leftWays[0].activeSelf && !ways.rightWays[0].activeSelf);
		Assert.Equal("bau_cylinder", chest.GetComponent<Animation>().playing);
		Assert.Equal(new[] { "song" }, Scene.Played());
		Assert.Equal("bird_Open", bird.GetComponent<tk2dSpriteAnimator>().clipName);
		// The weather turns half a turn about y on the first activation.
		Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, 180f, 0f), weather.transform.rotation));
		// After 1.1 s the instrument is still silent and the bird is back on bird_Idle, so the
		// open clip is timed and the instrument plays only after the second activation.
		Engine.Run(1.1f);
		Assert.Null(chest.instrument.playing);
		Assert.Equal("bird_Idle", bird.GetComponent<tk2dSpriteAnimator>().clipName);

		// The second activation flips each behaviour to its other state: the other ladder and
		// corpse clips, the second sprite, the right ways shown, the chest open and the weather
		// rotation back to identity.
		Activate(all);
		Assert.Equal("ladder_down", ladder.GetComponent<Animation>().playing);
		Assert.Equal("corpo_balancando_dir", corpses.playing);
		Assert.Equal("des_vento_topo02", post.spriteName);
		Assert.True(ways.rightWays[0].activeSelf && !ways.leftWays[0].activeSelf);
		Assert.Equal("bau_open", chest.GetComponent<Animation>().playing);
		Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, weather.transform.rotation));
		Engine.Run(1.1f);
		Assert.Equal("bau_instrument", chest.instrument.playing);

		// Each message emits exactly the configured burst count on its own particle system.
		Engine.Send(ladder.gameObject, "EmitPebbles");
		Engine.Send(ladder.gameObject, "EmitDust");
		Assert.Equal(3, ladder.pebbles.emitted);
		Assert.Equal(5, ladder.dust.emitted);
	}

	[Fact]
	public void CemeteryLightFlickersWhileActivatedAndSettlesBack() {
		Scene.Restart();
		CemeteryLightFlicker flicker = Add<Light>("Lamp").gameObject.AddComponent<CemeteryLightFlicker>();
		flicker.minIntensity = 0.2f;
		flicker.maxIntensity = 1f;
		flicker.frequency = 10f;
		Light light = flicker.GetComponent<Light>();
		Engine.Run(0.5f);
		// Before activation the light rests at minIntensity.
		Assert.Equal(0.2f, light.intensity);
		Activate("Lamp");
		float max = 0f;
		// Sixty steps sample the flicker, and the peak must come close to maxIntensity of 1.
		for (int i = 0; i < 60; i++) {
			Engine.Step();
			max = Mathf.Max(max, light.intensity);
		}
		Assert.True(max > 0.95f);
		// A second activation stops the flicker, and within 1 s the intensity settles back to 0.2
		// to two decimal places.
		Activate("Lamp");
		Engine.Run(1f);
		Assert.Equal(0.2f, light.intensity, 2);
	}

	[Fact]
	public void ThirdDesertButtonOpensTheSandDoorThroughItsCutscene() {
		Scene.Persistent();
		// Buttons are placed at x = 1, 2 and 3.
		DesertButtonBehaviour[] buttons = new[] { 1, 2, 3 }.Select(i => Add<DesertButtonBehaviour>("Button" + i, i)).ToArray();
		DesertDoorSandBehaviour door = Add<DesertDoorSandBehaviour>("SandDoor");
		door.button1 = buttons[0];
		door.button2 = buttons[1];
		door.button3 = buttons[2];
		door.cutscene = Scene.Cutscene("DoorOpens", "ACTION_PLAYER_GIVE_PAGE 1");
		Engine.Step();
		// With two buttons pressed, the first has sunk to y = -0.1 after 1.1 s, yet the door is
		// still shown and its cutscene has not given page 1.
		Activate("Button1", "Button2");
		Engine.Run(1.1f);
		Assert.Equal(-0.1f, buttons[0].transform.position.y, 3);
		Assert.True(door.gameObject.activeSelf);
		Assert.False(GameMaster.HasPage(1));
		// The third press runs the door's cutscene at once: page 1 is given and the door is
		// hidden.
		Activate("Button3");
		Assert.True(GameMaster.HasPage(1));
		Assert.False(door.gameObject.activeSelf);
	}

	[Fact]
	public void DoorClosesItsEyeThenFadesItsChainsAndHides() {
		Scene.Restart();
		DoorActivation door = Add<DoorActivation>("Door");
		ParticleSystem glow = Add<ParticleSystem>("Glow");
		// The glow is a child of the door, and its emission is checked once the fade is under way.
		glow.transform.parent = door.transform;
		door.activationClip = new AudioClip("door", 1f);
		door.chains = Add<tk2dSpriteAnimator>("Chains").gameObject;
		door.chains.AddComponent<tk2dSprite>();
		door.shadow = Add<tk2dSprite>("Shadow").gameObject;
		door.eyeBalls = new[] { Scene.Make("EyeBall") };
		door.material = new Material();
		Engine.Step();
		Activate("Door");
		Assert.Equal(new[] { "door" }, Scene.Played());
		Assert.Equal("doorEyeClose", door.chains.GetComponent<tk2dSpriteAnimator>().clipName);
		Assert.False(door.eyeBalls[0].activeSelf);
		// At 2 s the glow has stopped and the material alpha is about 0.5, halfway through the
		// fade. At 3.1 s the chains and the door are hidden and the alpha reads 1 again.
		Engine.Run(2f);
		Assert.Equal(0f, glow.emissionRate);
		Assert.InRange(door.material.color.a, 0.45f, 0.55f);
		Engine.Run(1.1f);
		Assert.False(door.chains.activeSelf || door.gameObject.activeSelf);
		Assert.Equal(1f, door.material.color.a);
	}

	[Fact]
	public void ForestButtonLowersUnderThePlayerTogglesTheForestAndRunsItsCutscene() {
		Scene.Persistent();
		Scene.Player();
		ForestButtonBehaviour button = Add<ForestButtonBehaviour>("ForestButton", 5f);
		button.campfires = new[] { Scene.Make("Campfire") };
		button.walls = new[] { Scene.Make("Wall") };
		button.shadows = new[] { Scene.Make("Shadow") };
		button.shadows[0].SetActive(false);
		button.particles = new[] { Add<ParticleSystem>("Fireflies").gameObject };
		button.particleEmissionRate = 4f;
		button.particleInterval = 0.5f;
		button.cutscene = Scene.Cutscene("ForestOpens", "ACTION_PLAYER_GIVE_PAGE 1");
		// The plate trigger at x = 5 holds a ForestButtonActivation that points at the button, so
		// the player walking onto it presses the button.
		Scene.Trigger("Plate", new Vector3(5f, 0f, 0f), Vector3.one).gameObject.AddComponent<ForestButtonActivation>().button = button;
		Engine.Step();
		GameMaster.player.transform.position = new Vector3(5f, 0f, 0f);
		Engine.Step();
		// The press takes player control away at once.
		Assert.False(PlayerMovement.controlsEnabled);
		Engine.Run(1.1f);
		Assert.Equal(-0.1f, button.transform.position.y, 3);
		Assert.False(button.campfires[0].activeSelf || button.walls[0].activeSelf);
		Assert.True(button.shadows[0].activeSelf && GameMaster.HasPage(1));
		// By 1.6 s after the press the fireflies' emission rate has reached 0.
		Engine.Run(0.5f);
		Assert.Equal(0f, button.particles[0].GetComponent<ParticleSystem>().emissionRate);
		// Once the player steps off, the button rises back to y = 0 within 1.1 s.
		GameMaster.player.transform.position = Vector3.zero;
		Engine.Run(1.1f);
		Assert.Equal(0f, button.transform.position.y, 3);
	}

	[Fact]
	public void LogDropsItsPiecesWhenThePlayerWalksInUnlessFrozen() {
		Scene.Persistent();
		Scene.Player();
		GameObject log = Scene.Make("Log");
		Rigidbody[] pieces = { Body("Piece1", log.transform), Body("Piece2", log.transform) };
		BoxCollider zone = Scene.Trigger("LogTrigger", new Vector3(5f, 0f, 0f), Vector3.one);
		zone.transform.parent = log.transform;
		zone.gameObject.AddComponent<ParticleSystem>();
		zone.gameObject.AddComponent<LogBehaviour>().audioClip = new AudioClip("crack", 1f);
		Engine.Step();
		// The first activation freezes the log: entering emits 10 particles, but the pieces stay
		// kinematic and the trigger stays active.
		Activate("LogTrigger");
		GameMaster.player.transform.position = new Vector3(5f, 0f, 0f);
		Engine.Step();
		Assert.Equal(10, zone.GetComponent<ParticleSystem>().emitted);
		Assert.True(pieces[0].isKinematic && zone.gameObject.activeSelf);
		GameMaster.player.transform.position = Vector3.zero;
		Engine.Step();
		// A second activation unfreezes it. Entering now drops every piece with one downward force
		// of 9.8, plays crack once and hides the trigger.
		Activate("LogTrigger");
		GameMaster.player.transform.position = new Vector3(5f, 0f, 0f);
		Engine.Step();
		Assert.True(pieces.All(p => !p.isKinematic && p.forces.Single() == new Vector3(0f, -9.8f, 0f)));
		Assert.Equal(new[] { "crack" }, Scene.Played());
		Assert.False(zone.gameObject.activeSelf);
	}

	[Fact]
	public void ExpulsionFreezeAndTotemsReleaseTheirRigidbodies() {
		Scene.Restart();
		LogExpulsion expulsion = Add<LogExpulsion>("Expulsion");
		expulsion.force = new Vector3(1f, 2f, 0f);
		Rigidbody expelled = Body("Expelled", expulsion.transform);
		SmallTotemActivation small = Add<SmallTotemActivation>("SmallTotem");
		small.force = new Vector3(0f, 3f, 0f);
		Rigidbody smallPiece = Body("SmallPiece", small.transform);
		LogFreeze freeze = Add<LogFreeze>("Freeze");
		freeze.audioClip = new AudioClip("creak", 1f);
		Rigidbody[] logs = { Body("Log1", freeze.transform), Body("Log2", freeze.transform) };
		TotemActivation totem = Add<TotemActivation>("Totem");
		Renderer face = Add<Renderer>("Face");
		face.transform.parent = totem.transform;
		totem.crackedTexture = new Texture2D(1, 1);
		Rigidbody a = Body("PieceA"), b = Body("PieceB");
		totem.pieces = new[] {
			new TotemActivation.BreakdownPiece { intervalBefore = 0.2f, totemObject = a.gameObject, force = Vector3.left },
			new TotemActivation.BreakdownPiece { intervalBefore = 0.3f, totemObject = b.gameObject, force = Vector3.up }
		};
		Engine.Step();
		Activate("Expulsion", "SmallTotem", "Freeze", "Totem");
		// Expelled bodies get the force as their velocity, not as an added force.
		Assert.True(!expelled.isKinematic && expelled.velocity == expulsion.force);
		// The small totem also adds exactly one torque, Vector3.right.
		Assert.True(!smallPiece.isKinematic && smallPiece.velocity == small.force && smallPiece.torques.Single() == Vector3.right);
		// Each freeze log gets a single small downward force, and creak plays once per log, twice
		// for two logs.
		Assert.True(logs.All(l => !l.isKinematic && l.forces.Single() == new Vector3(0f, -0.1f, 0f)));
		Assert.Equal(new[] { "creak", "creak" }, Scene.Played());
		Assert.True(face.material.mainTexture == totem.crackedTexture);
		// Activating the freeze again makes the logs kinematic again.
		Activate("Freeze");
		Assert.True(logs.All(l => l.isKinematic));
		// Piece A is still held at 0.65 s and is released by 0.75 s, while B is still held then
		// and is released by 1.1 s. Each piece takes its own force as its velocity.
		Engine.Run(0.65f);
		Assert.True(a.isKinematic);
		Engine.Run(0.1f);
		Assert.True(!a.isKinematic && a.velocity == Vector3.left && b.isKinematic);
		Engine.Run(0.35f);
		Assert.True(!b.isKinematic && b.velocity == Vector3.up);
	}

	[Fact]
	public void RockMasterSwapsInFreshRocksAndArmsTheirTriggers() {
		Scene.Restart();
		MountainRockMaster master = Add<MountainRockMaster>("RockMaster");
		GameObject rock1 = master.rock1 = Body("Rock1").gameObject, rock2 = master.rock2 = Body("Rock2").gameObject;
		master.replace1Trigger = Add<BoxCollider>("Replace1").gameObject.AddComponent<CutsceneTrigger>();
		master.replace2Trigger = Add<BoxCollider>("Replace2").gameObject.AddComponent<CutsceneTrigger>();
		master.replace1Trigger.GetComponent<Collider>().enabled = master.replace2Trigger.GetComponent<Collider>().enabled = false;
		Engine.Step();
		Activate("RockMaster");
		// The swap takes one more step. The old rocks are destroyed, and fresh root objects named
		// Rock1 and Rock2 become the triggerers of the two cutscene triggers, whose colliders are
		// then enabled.
		Engine.Step();
		Assert.True(rock1 == null && rock2 == null);
		GameObject fresh1 = GameObject.Find("Rock1"), fresh2 = GameObject.Find("Rock2");
		Assert.True(fresh1 != null && fresh2 != null && fresh1.transform.parent == null);
		Assert.Same(fresh1, master.replace1Trigger.triggerer);
		Assert.Same(fresh2, master.replace2Trigger.triggerer);
		Assert.True(master.replace1Trigger.GetComponent<Collider>().enabled && master.replace2Trigger.GetComponent<Collider>().enabled);
		// The master ends with exactly two children: the first inactive and the second active.
		Assert.Equal(new[] { false, true }, master.transform.Cast<Transform>().Select(t => t.gameObject.activeSelf));
	}

	[Fact]
	public void MusicLayerFadesWhenActivatedAndAfterItsEventInterval() {
		Scene.Persistent();
		MusicBehaviour music = Add<AudioSource>("Layer").gameObject.AddComponent<MusicBehaviour>();
		music.eventFadeInterval = 2f;
		music.eventFadeOutTime = 1f;
		music.eventFadeInTime = 0.5f;
		AudioSource layer = music.GetComponent<AudioSource>(), kept = Add<AudioSource>("Kept");
		kept.volume = 0.5f;
		// ignoreStartMusicState leaves Kept at its own 0.5 volume at start.
		kept.gameObject.AddComponent<MusicBehaviour>().ignoreStartMusicState = true;
		Engine.Step();
		Assert.True(layer.isPlaying);
		// At start the layer plays silently.
		Assert.Equal(0f, layer.volume);
		Assert.Equal(0.5f, kept.volume);
		// Activation fades the layer up to 1 within 1.1 s.
		Activate("Layer");
		Engine.Run(1.1f);
		Assert.Equal(1f, layer.volume);
		// At 2.5 s the volume is about 0.5 and by 3.1 s it is 0. Once eventFadeInterval of 2 s has
		// passed, it fades out over eventFadeOutTime of 1 s.
		Engine.Run(1.4f);
		Assert.InRange(layer.volume, 0.4f, 0.6f);
		Engine.Run(0.6f);
		Assert.Equal(0f, layer.volume);
		// ACTION_MUSIC_RESET brings the layer back to 1 within 0.6 s, which covers eventFadeInTime
		// of 0.5 s.
		Scene.Cutscene("Calm", "ACTION_MUSIC_RESET Layer").Run();
		Engine.Run(0.6f);
		Assert.Equal(1f, layer.volume);
		// Activating the layer again now fades it out: about half at 0.5 s and silent by 1.1 s.
		Activate("Layer");
		Engine.Run(0.5f);
		Assert.InRange(layer.volume, 0.4f, 0.6f);
		Engine.Run(0.6f);
		Assert.Equal(0f, layer.volume);
	}

	[Fact]
	public void BirdsBreakOnceOnlyWhenATotemHitsThem() {
		Scene.Restart();
		ForestBirdDestroy forestBird = Add<ForestBirdDestroy>("ForestBird");
		forestBird.pieces = new[] { Body("Wing").gameObject, Body("Beak").gameObject };
		TotemBirdDestroy totemBird = Add<TotemBirdDestroy>("TotemBird");
		totemBird.pieces = new[] { new TotemBirdDestroy.BreakdownPiece { intervalBefore = 0.1f, birdObject = Body("Head").gameObject, force = new Vector3(0f, 2f, 0f) } };
		BoxCollider rock = Add<BoxCollider>("Rock"), totem = Add<BoxCollider>("Totem");
		totem.tag = "Totem";
		Rigidbody wing = forestBird.pieces[0].GetComponent<Rigidbody>(), head = totemBird.pieces[0].birdObject.GetComponent<Rigidbody>();
		Engine.Step();
		// Three hits arrive in order, 0.2 s apart: a rock, a totem with contact (4, 0, 0), then a
		// totem with contact (1, 1, 1).
		foreach (Collision hit in new[] { new Collision(rock, Vector3.one), new Collision(totem, new Vector3(4f, 0f, 0f)), new Collision(totem, Vector3.one) }) {
			Engine.Send(forestBird.gameObject, "OnCollisionEnter", hit);
			Engine.Send(totemBird.gameObject, "OnCollisionEnter", hit);
			Engine.Run(0.2f);
		}
		// Wing velocity (2, 0, 0) is half the first totem contact, and head velocity adds the
		// piece force (0, 2, 0) to it. So the rock did nothing, only the first totem hit counted,
		// and the second was ignored.
		Assert.True(forestBird.pieces.All(p => !p.GetComponent<Rigidbody>().isKinematic) && wing.velocity == new Vector3(2f, 0f, 0f));
		Assert.True(!head.isKinematic && head.velocity == new Vector3(2f, 2f, 0f));
	}

	[Fact]
	public void AmbientBehavioursRunOnTheirOwn() {
		Scene.Persistent();
		Scene.Player(10f);
		DesertLightmapVariation[] maps = new[] { 0, 1 }.Select(i => {
			DesertLightmapVariation map = Add<Renderer>("Lightmap" + i).gameObject.AddComponent<DesertLightmapVariation>();
			map.minIntensity = 0.2f;
			map.maxIntensity = 0.8f;
			map.frequency = 1f;
			return map;
		}).ToArray();
		Transform water = Add<WaterBehaviour>("Lily", 1f, 2f).transform;
		Transform windmill = Add<WindmillRotation>("Windmill").transform;
		windmill.GetComponent<WindmillRotation>().speed = 90f;
		GameObject eye = Scene.Make("Eye", 0f, 5f);
		EyeFollow pupil = Add<EyeFollow>("Pupil", 0f, 5f);
		pupil.transform.parent = eye.transform;
		pupil.radius = 0.5f;
		AnimationState[] states = new[] { 0, 1 }.Select(i => {
			Animation animation = Add<Animation>("Grass" + i);
			animation.gameObject.AddComponent<AnimationAtRandomPoint>().animationName = "sway";
			return animation.AddClip("sway", 2f);
		}).ToArray();
		tk2dSpriteAnimator fly = Add<tk2dSpriteAnimator>("Fly");
		fly.defaultClipName = "buzz";
		fly.gameObject.AddComponent<PlayAnimationOnAwake>();
		Engine.Step();
		// Each grass clip starts at a random point within its 2 s length, and the two start points
		// differ.
		Assert.All(states, s => Assert.InRange(s.time, 0.001f, 2f));
		Assert.NotEqual(states[0].time, states[1].time);
		Assert.True(fly.Playing && fly.clipName == "buzz");
		Vector3 first = water.position;
		Engine.Run(1f);
		// Intensity follows min + (max - min) * (sin(t * frequency) + 1) / 2. At t = 1 this gives
		// 0.2 + 0.6 * 0.9207, about 0.752, the same for both maps.
		float expected = 0.2f + 0.6f * (Mathf.Sin(1f) + 1f) / 2f;
		Assert.All(maps, m => Assert.InRange(m.GetComponent<Renderer>().material.color.r, expected - 0.01f, expected + 0.01f));
		// The lily drifts in the z = 0 plane, moving at least 0.025 and at most 0.1√2 from its
		// start at (1, 2).
		Assert.True(water.position != first && water.position.z == 0f);
		Assert.InRange((water.position - new Vector3(1f, 2f, 0f)).magnitude, 0.025f, 0.1f * System.MathF.Sqrt(2f));
		// At 90 degrees per second, one second turns the windmill about 90 degrees about z, within
		// 1.6 degrees.
		Assert.InRange(Quaternion.Angle(Quaternion.Euler(0f, 0f, 90f), windmill.rotation), 0f, 1.6f);
		// The pupil's local offset points from the eye toward the player and is scaled to the 0.5
		// radius.
		Vector3 toward = (GameMaster.player.transform.position - eye.transform.position).normalized * 0.5f;
		Assert.InRange((pupil.transform.localPosition - toward).magnitude, 0f, 0.01f);
	}

	[Fact]
	public void DunesFlickerAgainInTheNextDesertScene() {
		Scene.Restart();
		foreach (string name in new[] { "06_deserto01", "06_deserto02" }) Engine.AddScene(name, () => {
			DesertLightmapVariation map = Add<Renderer>("Dunes").gameObject.AddComponent<DesertLightmapVariation>();
			map.maxIntensity = 1f;
			map.frequency = 1f;
		});
		Application.LoadLevel("06_deserto01");
		Engine.Run(1f);
		Application.LoadLevel("06_deserto02");
		Engine.Run(1f);
		// The expected value is the curve at 1 s, not at 2 s, and has no minimum term. So in the
		// new scene the variation starts over, giving about 0.92.
		float expected = (Mathf.Sin(1f) + 1f) / 2f;
		Assert.InRange(GameObject.Find("Dunes").GetComponent<Renderer>().material.color.r, expected - 0.01f, expected + 0.01f);
	}

	[Fact]
	public void PersistentObjectsAndMusicSurviveALevelLoad() {
		Scene.Persistent();
		Engine.AddScene("Next");
		GameObject torch = Add<PersistThroughScenes>("Torch").gameObject, rock = Scene.Make("Rock");
		MusicPersistThroughScenes music = Add<AudioSource>("Music").gameObject.AddComponent<MusicPersistThroughScenes>();
		Engine.Step();
		Application.LoadLevel("Next");
		Engine.Step();
		Assert.Equal("Next", Engine.LoadedScene);
		// Torch and Music survive the load, and the plain Rock is destroyed.
		Assert.True(torch != null && music != null && rock == null);
		// A fade to 0 over 1 s is cut off at 0.5 s by a fade to 1 over 0.5 s. The volume still
		// ends at exactly 1, so the newer FadeTo takes over.
		music.FadeTo(0f, 1f);
		Engine.Run(0.5f);
		music.FadeTo(1f, 0.5f);
		Engine.Run(1f);
		Assert.Equal(1f, music.GetComponent<AudioSource>().volume);
	}
}
