/*
 * Drives the player through the simulated engine with keys, buttons, frames and trigger overlaps,
 * then checks its state machine, velocity, animator parameters, position and sounds. Start gives
 * every test a fresh persistent scene with a settled player. Reach and Walk wait on state changes
 * with a time limit, Grab takes hold of whatever pushable is in range, and Pushable builds each
 * grabbable object in the layout that its script reads. The Move, State, Controls and Pos
 * properties read, and in Pos's case set, the one player that GameMaster holds, so every helper
 * acts on the current scene's player.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayerMovement.PlayerState;
using K = UnityEngine.KeyCode;
using Turn = PlayerAnimations.TurnDirection;

/// <summary>The player's movement, animations and face, ladders, and every pushable, pull block and
/// pull door, driven by keys, frames and trigger overlaps.</summary>
public class PlayerTests {
	internal static PlayerMovement Move { get { return GameMaster.playerMovement; } }
	internal static PlayerMovement.PlayerState State { get { return Move.playerState; } }
	internal static bool Controls { get { return PlayerMovement.controlsEnabled; } }
	internal static Vector3 Pos { get { return GameMaster.player.transform.position; } set { GameMaster.player.transform.position = value; } }
	static Animator Anim { get { return GameMaster.player.GetComponentInChildren<Animator>(); } }
	/// <summary>
	/// One clip object is shared so that tests can spot the settle sound by reference with
	/// Assert.Same.
	/// </summary>
	static readonly AudioClip Settle = new AudioClip("settle", 1f);

	/// <summary>The persistent object and the player on its floor at (x, 0), woken and settled.</summary>
	internal static GameObject Start(float x = 0f) {
		Scene.Persistent();
		GameObject player = Scene.Player(x);
		// Three frames let the new player wake and come to rest before any input.
		Scene.Frames(3);
		return player;
	}

	/// <summary>
	/// Returns true as soon as the state is seen within the time given, and false if the time runs
	/// out first.
	/// </summary>
	internal static bool Reach(PlayerMovement.PlayerState state, float seconds) {
		return Scene.Until(() => State == state, seconds);
	}

	/// <summary>Holds a key until the player reaches the state (at most the given time), then lets go.</summary>
	static bool Walk(K key, PlayerMovement.PlayerState state, float seconds = 3f) {
		Input.SetKey(key, true);
		bool reached = Reach(state, seconds);
		Input.SetKey(key, false);
		return reached;
	}

	/// <summary>
	/// Space is the activate key here. The test fails unless the holding state is reached within
	/// 1.2 s; a few scripts first pass through PUSH_START.
	/// </summary>
	static void Grab(PlayerMovement.PlayerState holding = PUSH_PULL) {
		Scene.Press(K.Space);
		Assert.True(Reach(holding, 1.2f));
	}

	/// <summary>A pushable as a level holds it: a body resting on the floor (with the
	/// CharacterController that moves it, when its script drives one) and its slide sound, and a grab
	/// trigger child carrying the script, whose shared fields are filled as the inspector would.</summary>
	static T Pushable<T>(float x = -1.2f, bool controller = true) where T : Component {
		// The body rests at y -0.9 with a CharacterController 1 tall and 0.45 in radius, centred
		// 0.4 up. The grab trigger is 5 wide and 2 tall, so the player at the origin is in range
		// of a body at x -1.2.
		GameObject body = Scene.Make(typeof(T).Name, x, -0.9f);
		AudioSource sound = body.AddComponent<AudioSource>();
		if (controller) {
			CharacterController c = body.AddComponent<CharacterController>();
			c.height = 1f;
			c.radius = 0.45f;
			c.center = new Vector3(0f, 0.4f, 0f);
		}
		BoxCollider grab = TitleScene.Child(body, "Grab").AddComponent<BoxCollider>();
		grab.isTrigger = true;
		grab.center = new Vector3(0f, 0.5f, 0f);
		grab.size = new Vector3(5f, 2f, 4f);
		T script = grab.gameObject.AddComponent<T>();
		// GetField returns null when T has no such public field, and ?. then skips it, so one list
		// fills every pushable type.
		foreach (var (field, value) in new (string, object)[] { ("gravity", 10f), ("settle", Settle), ("pushRock", sound), ("activationDistance", 0.5f) }) {
			typeof(T).GetField(field)?.SetValue(script, value);
		}
		return script;
	}

	static float X(Component c) { return c.transform.position.x; }

	static void Near(Vector3 expected, Vector3 actual) {
		// A tolerance of 0.001 in length absorbs float drift from frame-stepped movement.
		Assert.True((expected - actual).magnitude < 1e-3f, expected + " is not " + actual);
	}

	[Fact]
	public void WalkingAcceleratesTurnsAndFeedsTheAnimator() {
		GameObject player = Start();
		Input.SetKey(K.RightArrow, true);
		// Pressing right first turns the player, then it stands again facing RIGHT.
		Assert.True(Reach(TURNING, 0.1f) && Reach(STANDING, 0.2f));
		Assert.Equal(Turn.RIGHT, GameMaster.playerAnimations.direction);
		// Speed ramps up: it is near 1 after 0.1 s and at the top speed of 3 after 0.4 s. Facing
		// right shows as a y rotation of 270.
		Engine.Run(0.1f);
		Assert.InRange(Move.velocity.x, 0.4f, 1.4f);
		Engine.Run(0.3f);
		Assert.InRange(Move.velocity.x, 2.79f, 3.01f);
		Assert.Equal(270f, player.transform.eulerAngles.y, 0);
		Assert.True(Anim.GetFloat("XVelocity") > 2f);
		Input.SetKey(K.RightArrow, false);
		Engine.Run(0.4f);
		Assert.Equal(0f, Move.velocity.x);
		// A gamepad button held down walks for as long as it is held.
		Input.SetButton("MenuLeft", true);
		Engine.Run(1f);
		// Top speed holds to the left as to the right.
		for (int i = 0; i < 10; i++, Engine.Step()) Assert.InRange(Move.velocity.x, -3.01f, -2.79f);
		Assert.Equal(Turn.LEFT, GameMaster.playerAnimations.direction);
	}

	[Fact]
	public void FallingPastFourUnitsASecondLandsNormallyOrHard() {
		Start();
		// Both drops pass 4 units a second. The 0.6 drop lands normally and the 3 drop lands hard.
		// In both cases STANDING is not reached within 0.9 s of landing but is reached within the
		// next 0.2 s.
		foreach (var (drop, landing, parameter) in new[] { (0.6f, LANDING, "Landing"), (3f, LANDING_HARD, "LandingHard") }) {
			Pos = new Vector3(0f, drop, 0f);
			Assert.True(Reach(FALLING, 1f) && Anim.GetBool("Falling"));
			Assert.True(Reach(landing, 1f) && Anim.GetBool(parameter));
			Assert.False(Reach(STANDING, 0.9f));
			Assert.True(Reach(STANDING, 0.2f));
		}
		// A short drop never passes 4 units a second, so the player stays STANDING.
		Pos = new Vector3(0f, 0.3f, 0f);
		Assert.False(Scene.Until(() => State != STANDING, 1f));
		Assert.Equal(0f, Pos.y, 3);
	}

	[Fact]
	public void CrouchesUnderALowCeilingAndStandsPastIt() {
		Start();
		// Its underside is between the player's centre and head.
		Scene.Box("Ceiling", new Vector3(-2.75f, 1.75f, 0f), new Vector3(2.5f, 2.5f, 10f));
		Input.SetKey(K.LeftArrow, true);
		// Crouching halves the controller height from 2 to 1 and the speed from 3 to 1.5, so the
		// walk left runs near -1.5. The player stands again only past x -4.6, beyond the ceiling's
		// end at -4, with height 2 and speed 3 restored.
		Assert.True(Reach(CROUCHING, 1f));
		Assert.Equal(new Vector2(1f, 1.5f), new Vector2(Move.controller.height, Move.speed));
		Engine.Run(1f);
		Assert.True(Anim.GetBool("Crouching"));
		Assert.InRange(Move.velocity.x, -1.6f, -1.4f);
		Assert.True(Reach(STANDING, 3f));
		Assert.True(Pos.x < -4.6f);
		Assert.Equal(new Vector2(2f, 3f), new Vector2(Move.controller.height, Move.speed));
	}

	[Fact]
	public void ClimbsShortAndMediumLedges() {
		foreach (var (top, climb, parameter, time) in new[] { (-0.5f, CLIMBING_LEDGE, "ClimbingLedge", 1.2f), (-0.2f, CLIMBING_LEDGE_MEDIUM, "ClimbingLedgeMedium", 2.4f) }) {
			Start();
			// The box always starts at y -1 and reaches up to top. The short ledge takes about 1.2
			// s and the medium one about 2.4 s, and each ends standing at y top+1, left of x -1.
			Scene.Box("Ledge", new Vector3(-3f, (top - 1f) / 2f, 0f), new Vector3(4f, top + 1f, 10f));
			Assert.True(Walk(K.LeftArrow, climb, 1f) && Anim.GetBool(parameter));
			Assert.False(Reach(STANDING, time - 0.1f));
			Assert.True(Reach(STANDING, 0.2f));
			Assert.Equal(top + 1f, Pos.y, 3);
			Assert.True(Pos.x < -1f);
		}
	}

	[Fact]
	public void LockedControlsStopThePlayerWhileContinuedOrForcedInputKeepsItWalking() {
		Start();
		Input.SetKey(K.LeftArrow, true);
		Engine.Run(0.5f);
		// CONTROL_LOCKED_CONTINUE disables controls but keeps the walk going after the key is
		// released.
		Move.SetState(CONTROL_LOCKED_CONTINUE);
		Input.SetKey(K.LeftArrow, false);
		Engine.Run(0.5f);
		Assert.False(Controls);
		Assert.InRange(Move.velocity.x, -3.01f, -2.79f);
		// Locked stops the player even with the left key held.
		Move.SetState("Locked");
		Input.SetKey(K.LeftArrow, true);
		Engine.Run(0.5f);
		Assert.True(Move.velocity.x == 0f && State == STANDING);
		// ForceInput walks the player right at full speed while controls stay locked. Back in
		// Standing, the left key that is still held walks it left again.
		Move.ForceInput(false, true, false, false);
		Engine.Run(0.8f);
		Assert.InRange(Move.velocity.x, 2.79f, 3.01f);
		Move.SetState("Standing");
		Engine.Run(1f);
		Assert.True(Controls);
		Assert.InRange(Move.velocity.x, -3.01f, -2.79f);
	}

	[Fact]
	public void StatesSetByNameAndAnUnknownNameIsAnError() {
		Start();
		// PlayingSongReady is set only in PLAYING_SONG. After SongEnd the player needs between 1.9
		// and 2.1 s to reach STANDING.
		foreach (var (name, state) in new[] { ("Hiding", HIDING), ("Playing", PLAYING_SONG), ("Standing", STANDING), ("SongEnd", PLAYING_SONG_END) }) {
			Move.SetState(name);
			Scene.Frames(1);
			Assert.Equal(state, State);
			Assert.Equal(state == PLAYING_SONG, Anim.GetBool("PlayingSongReady"));
		}
		Assert.False(Reach(STANDING, 1.9f));
		Assert.True(Reach(STANDING, 0.2f));
		// An unknown name logs an error and leaves the state unchanged.
		Move.SetState("Flying");
		Assert.Equal(STANDING, State);
		Assert.Contains("Error: Player state doesn't exist or is not supported.", Debug.lines);
	}

	[Fact]
	public void AnimatePlaysEachNamedAnimationAndHoldsRandomIdlesBack() {
		Scene.Persistent();
		PlayerAnimations animations = Scene.Player().GetComponent<PlayerAnimations>();
		// Random idles are set to 0.5 s. The 2 s Animate keeps them back for its whole length, and
		// one with a value from 1 to 3 plays within the next second.
		animations.minRandomAnimationTime = animations.maxRandomAnimationTime = 0.5f;
		Scene.Frames(1);
		Func<int> special = () => Anim.GetInteger("PlaySpecialAnimation"), random = () => Anim.GetInteger("PlayRandomAnimation");
		animations.Animate("Looking", 2f);
		Assert.False(Scene.Until(() => random() != 0, 2f));
		Assert.True(Scene.Until(() => random() != 0, 1f));
		Assert.InRange(random(), 1, 3);
		string[] names = { "FailingHard", "", "", "Rising", "Sitting", "Writing", "Fear", "Waters", "Faint", "Sink", "FailingHard2", "Looking", "FailingStanding", "Gaiola01", "Gaiola02", "GiveInstrument", "GetInstrument" };
		// A name's code is its 1-based position in names, and empty slots are skipped. The
		// parameter clears after 0.15 s. At the end of the duration codes 1, 4, 12, 13, 16 and 17
		// get -1 and the rest get 0, and random idles are allowed again 0.2 s later.
		for (int code = 1; code <= names.Length; code++) {
			if (names[code - 1] == "") continue;
			animations.Animate(names[code - 1], 0.3f);
			Assert.True(special() == code && !animations.randomAnimationsAllowed);
			Engine.Run(0.15f);
			Assert.Equal(0, special());
			Engine.Run(0.3f);
			// Some end with an exit (-1).
			Assert.Equal(new[] { 1, 4, 12, 13, 16, 17 }.Contains(code) ? -1 : 0, special());
			Engine.Run(0.2f);
			Assert.True(special() == 0 && animations.randomAnimationsAllowed);
		}
		// PlayingSongReady sets code 2 and moves to 3 once its time is up. PlayingSong sets its
		// own bool and clears everything after 0.3 s.
		animations.Animate("PlayingSongReady", 0.3f);
		Assert.Equal(2, special());
		Engine.Run(0.35f);
		Assert.Equal(3, special());
		animations.Animate("PlayingSong", 0.3f);
		Assert.True(Anim.GetBool("PlayingSong"));
		Engine.Run(0.35f);
		Assert.False(Anim.GetBool("PlayingSong") || special() != 0);
		// An unsupported name logs an error and does not block random idles.
		animations.Animate("Dance", 1f);
		Assert.Contains("Error: Animation Dance isn't supported or implemented.", Debug.lines);
		Assert.True(animations.randomAnimationsAllowed);
	}

	[Fact]
	public void FootstepZonesChooseTheSoundsTheAnimationEventsPlay() {
		GameObject player = Start();
		// Each zone is 1 unit wide at x 3 or -3. last() trims a trailing 1 or 2 from the clip
		// name, so variants of a group compare equal.
		Scene.Trigger("SandZone", new Vector3(3f, 0f, 0f), new Vector3(1f, 4f, 4f)).gameObject.AddComponent<ChangeFootstepSound>().footstepGroupName = "sand";
		Scene.Trigger("MudZone", new Vector3(-3f, 0f, 0f), new Vector3(1f, 4f, 4f)).gameObject.AddComponent<ChangeFootstepSound>().footstepGroupName = "mud";
		Func<string> last = () => AudioSource.playedAtPoint.Last().clip.name.TrimEnd('1', '2');
		// Standing still, footsteps and crouch steps are silent; landing and ladder steps are not.
		Engine.Send(player, "PlayFootstep");
		Engine.Send(player, "PlayCrouch");
		Assert.Empty(AudioSource.playedAtPoint);
		Engine.Send(player, "PlayLand");
		Assert.Equal("stone", last());
		Engine.Send(player, "PlayLadder", 0);
		Assert.Equal("ladder", last());
		Input.SetKey(K.RightArrow, true);
		// Walking right for 1.5 s at up to 3 a second carries the player through the sand zone,
		// and every kind of step then plays sand.
		Engine.Run(1.5f);
		foreach (string step in new[] { "PlayFootstep", "PlayCrouch", "PlayLand" }) {
			Engine.Send(player, step);
			Assert.Equal("sand", last());
		}
		// A zone naming no group logs an error for each list and keeps the groups.
		Input.SetKey(K.RightArrow, false);
		Input.SetKey(K.LeftArrow, true);
		// Walking left 2.5 s crosses the mud zone, but no mud group exists, so an error is logged
		// for each list and the sand group stays in use.
		Engine.Run(2.5f);
		Engine.Send(player, "PlayFootstep");
		Assert.Equal("sand", last());
		foreach (string list in new[] { "Footstep", "Crouch", "Land" }) Assert.Contains("Error: " + list + " group mud does not exist.", Debug.lines);
	}

	[Fact]
	public void InstrumentTogglesAndTheFaceChangesExpression() {
		GameObject player = Start();
		GameObject instrument = player.transform.Find("Instrument").gameObject;
		Assert.False(instrument.activeSelf);
		// Each ToggleInstrument flips the child's active state.
		Engine.Send(player, "ToggleInstrument");
		Assert.True(instrument.activeSelf);
		Engine.Send(player, "ToggleInstrument");
		Assert.False(instrument.activeSelf);
		PlayerFacialAnimations face = player.GetComponent<PlayerFacialAnimations>();
		// surprised is known and angry is not, so angry logs a warning and the material keeps the
		// surprised texture, the one at index 1.
		face.ChangeExpression("surprised");
		face.ChangeExpression("angry");
		Assert.Contains("Warning: Facial expression angry does not exist.", Debug.lines);
		Assert.Same(face.facialExpressions[1].texture, player.GetComponent<Renderer>().material.mainTexture);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void LaddersAreGrabbedFromBelowAndAboveClimbedAndLeftPastEitherEnd(bool desert) {
		GameObject player = Start(3f);
		// A turn made while hiding is not what leaving a ladder turns back to.
		Move.SetState("Hiding");
		Assert.True(Walk(K.RightArrow, TURNING, 0.2f) && Reach(HIDING, 0.5f) && Walk(K.LeftArrow, TURNING, 0.5f) && Reach(HIDING, 0.5f));
		Move.SetState("Standing");
		// From the floor (bottom pivot -0.8) up to a platform whose top is at 4; the climbing player
		// passes behind the platform, which is thin in depth.
		Scene.Box("Platform", new Vector3(3f, 3.75f, 0f), new Vector3(4f, 0.5f, 0.5f));
		// The trigger is 8 tall, with Bottom at local -3.3 and Top at 1.5. For the first ladder at
		// y 2.5 that puts them at -0.8 and 4. The desert script works from the ladder alone, while
		// the other gets Grab children, a zOffset of 1.3 and a bottomOffset of 0.3.
		void Ladder(float x, float y) {
			GameObject ladder = Scene.Trigger("Ladder", new Vector3(x, y, 0f), new Vector3(1.2f, 8f, 4f)).gameObject;
			GameObject bottom = TitleScene.Child(ladder, "Bottom", 0f, -3.3f), top = TitleScene.Child(ladder, "Top", 0f, 1.5f);
			if (desert) {
				ladder.AddComponent<DesertLadderActivation>();
			} else {
				TitleScene.Child(bottom, "Grab", 0f, -0.2f);
				TitleScene.Child(top, "Grab", 0f, 0.8f);
				LadderActivation activation = ladder.AddComponent<LadderActivation>();
				activation.zOffset = 1.3f;
				activation.bottomOffset = 0.3f;
			}
		}
		Ladder(3f, 2.5f);
		// A crate resting in a higher ladder's trigger does not drop the player off this one.
		Ladder(-6f, 20f);
		Scene.Box("Crate", new Vector3(-6f, 20f, 0f), Vector3.one).gameObject.AddComponent<Rigidbody>();
		// Up at the bottom starts the climb, and both scripts put the player at the ladder's x, y
		// 0.3 and z 1.3, facing front.
		Assert.True(Walk(K.UpArrow, CLIMBING_LADDER_START, 0.2f));
		Engine.Run(0.4f);
		Near(new Vector3(3f, 0.3f, 1.3f), Pos);
		Assert.Equal(Turn.FRONT, GameMaster.playerAnimations.direction);
		Engine.Send(player, "PlayLadder", 1);   // the climbing animation's event
		Scene.Frames(2);
		// The animator's speed is 0 while the climber is not moving.
		Assert.True(State == CLIMBING_LADDER && Anim.GetBool("Climbing") && Anim.speed == 0f);
		// Climbing past the top turns the player and stands it at (3, 5, 0), one unit above the
		// platform top at 4, as y 0 is on the floor. It faces LEFT.
		Assert.True(Walk(K.UpArrow, TURNING) && Reach(STANDING, 0.5f));
		Engine.Run(0.2f);
		Near(new Vector3(3f, 5f, 0f), Pos);
		Assert.Equal(Turn.LEFT, GameMaster.playerAnimations.direction);
		// Down from the top grabs the ladder again at depth 1.3 and climbs back down to (3, 0, 0).
		Assert.True(Walk(K.DownArrow, CLIMBING_LADDER_START, 0.2f));
		Engine.Run(0.4f);
		Assert.Equal(1.3f, Pos.z, 3);
		Engine.Send(player, "PlayLadder", 1);
		Assert.True(Walk(K.DownArrow, TURNING) && Reach(STANDING, 0.5f));
		Engine.Run(0.2f);
		Near(new Vector3(3f, 0f, 0f), Pos);
	}

	[Fact]
	public void PushableRockMovesWithThePlayerAndFallsToPhysicsOffTheFloorsEdge() {
		Start();
		Pos = new Vector3(-98f, 0f, 0f);   // the floor ends at -100
		PushableActivation rock = Pushable<PushableActivation>(-99.2f);
		GameObject body = rock.transform.parent.gameObject;
		Rigidbody physics = body.AddComponent<Rigidbody>();
		physics.isKinematic = true;
		rock.particles1 = rock.particles2 = Scene.Make("Dust");
		rock.colliderMesh = new Mesh();
		Scene.Frames(3);
		// The grab starts in PUSH_START at speed 1 and moves the player to -98.2, one unit right
		// of the rock, before PUSH_PULL.
		Grab(PUSH_START);
		Assert.Equal(1f, Move.speed);
		Assert.True(Reach(PUSH_PULL, 1.1f) && Anim.GetBool("PushPull"));
		Assert.Equal(-98.2f, Pos.x, 3);
		// Pulling left for 0.3 s moves the rock while the player keeps the one-unit gap. The slide
		// sound is full and pushDelta is -1.
		Input.SetKey(K.LeftArrow, true);
		Engine.Run(0.3f);
		Input.SetKey(K.LeftArrow, false);
		Assert.InRange(X(rock), -99.6f, -99.25f);
		Assert.Equal(X(rock) + 1f, Pos.x, 3);
		Assert.True(rock.pushRock.volume == 1f && GameMaster.playerAnimations.pushDelta == -1);
		Scene.Frames(30);
		// Space while holding gives PUSH_END and then STANDING, with speed back to 3.
		Scene.Press(K.Space);
		Assert.Equal(PUSH_END, State);
		Assert.True(Reach(STANDING, 1.1f) && Move.speed == 3f);
		// Pushed on, the rock loses its support at the edge and goes to the physics engine.
		Grab();
		// Past the edge the controller is switched off and the rigidbody takes over, with gravity
		// and a leftward velocity. A convex MeshCollider is added using the given mesh, whose
		// bounds are recalculated.
		Assert.True(Walk(K.LeftArrow, PUSH_END, 2f));
		Assert.False(body.GetComponent<CharacterController>().enabled || physics.isKinematic);
		Assert.True(physics.useGravity && physics.velocity.x < 0f);
		MeshCollider mesh = body.GetComponent<MeshCollider>();
		Assert.True(mesh.convex && mesh.sharedMesh == rock.colliderMesh && rock.colliderMesh.boundsRecalculated);
		Engine.Run(1.1f);
		// Once the rock has fallen, Space grabs nothing.
		Scene.Press(K.Space);
		Assert.Equal(STANDING, State);
	}

	[Fact]
	public void ForestRockIsPushedWithTheGamepadAndLetGo() {
		Start();
		ForestPushableActivation rock = Pushable<ForestPushableActivation>();
		AudioSource sound = rock.transform.parent.GetComponent<AudioSource>();
		Scene.Frames(3);
		Scene.Press(K.Space);   // it listens to the gamepad button only
		Assert.Equal(STANDING, State);
		Input.PressButton("Activate");
		Scene.Frames(1);
		// The Activate button grabs straight into PUSH_PULL at speed 1.
		Assert.True(State == PUSH_PULL && Move.speed == 1f);
		float gap = Pos.x - X(rock);
		// Both the MenuLeft button and the Horizontal axis are held. After 1 s the player is
		// between x -0.9 and -0.5, and the gap to the rock has not changed.
		Input.SetButton("MenuLeft", true);
		Input.SetAxis("Horizontal", -1f);
		Engine.Run(1f);
		Assert.InRange(Pos.x, -0.9f, -0.5f);
		// Top speed holds to the left while pushing, as while walking.
		for (int i = 0; i < 10; i++, Engine.Step()) Assert.InRange(Move.velocity.x, -1.001f, -0.99f);
		Assert.Equal(gap, Pos.x - X(rock), 3);
		Assert.Equal(1f, sound.volume);
		Input.SetButton("MenuLeft", false);
		Input.SetAxis("Horizontal", 0f);
		// Two frames after release the rock has stopped, it does not move over the next 0.5 s, and
		// the sound is at 0.
		Scene.Frames(2);
		float stopped = X(rock);
		Engine.Run(0.5f);
		Assert.True(stopped == X(rock) && sound.volume == 0f);
		Input.PressButton("Activate");
		Scene.Frames(1);
		Assert.True(State == STANDING && Move.speed == 3f);
	}

	[Fact]
	public void MountainPullBlockSettlesAtEachEndOfItsTrackAndArmsThatEndsCutscene() {
		Start();
		MountainPullBlock block = Pushable<MountainPullBlock>();
		// Starting at RIGHT, the block's -1.2 is the right end of a 0.5 track. Pulling left
		// settles it at -1.7 with the player at -0.7, arms only the left cutscene and plays settle
		// once.
		block.startingPosition = MountainPullBlock.BlockPosition.RIGHT;
		BoxCollider left = Scene.Trigger("LeftCutscene", new Vector3(20f, 0f, 0f), Vector3.one), right = Scene.Trigger("RightCutscene", new Vector3(30f, 0f, 0f), Vector3.one);
		left.enabled = right.enabled = false;
		block.leftCutscene = left.gameObject;
		block.rightCutscene = right.gameObject;
		Scene.Frames(3);
		Grab();
		Assert.True(Walk(K.LeftArrow, PUSH_END));
		Near(new Vector2(-1.7f, -0.7f), new Vector2(X(block), Pos.x));
		Assert.True(left.enabled && !right.enabled);
		Assert.Same(Settle, AudioSource.playedAtPoint.Single().clip);
		Assert.True(Reach(STANDING, 1.1f));
		Grab();
		// Pushing right returns the block to -1.2, arms the right cutscene and plays settle a
		// second time.
		Assert.True(Walk(K.RightArrow, PUSH_END));
		Assert.Equal(-1.2f, X(block), 3);
		Assert.True(right.enabled && AudioSource.playedAtPoint.Count == 2);
	}

	[Fact]
	public void MountainRuinBlockTiltsTheElevatorAlongItsTrack() {
		Start();
		MountainRuinBlock block = Pushable<MountainRuinBlock>(controller: false);
		block.elevator = Scene.Make("Elevator");
		block.upAngle = new Vector3(0f, 0f, 30f);
		Scene.Frames(3);
		Grab(PUSH_START);
		// This block grabs in PUSH_START with the player at x 0.8 and speed 0.3, and Space lets go
		// through PUSH_END.
		Near(new Vector2(0.8f, 0.3f), new Vector2(Pos.x, Move.speed));
		Assert.True(Reach(PUSH_PULL, 1.1f));
		Scene.Press(K.Space);
		Assert.Equal(PUSH_END, State);
		Assert.True(Reach(STANDING, 1.1f));
		Grab();
		// Pushing right carries the block from -1.2 to -0.2. The elevator tilts along the way,
		// between 5 and 25 degrees after 2 s, and ends at upAngle's 30.
		Input.SetKey(K.RightArrow, true);
		Engine.Run(2f);
		Assert.InRange(block.elevator.transform.eulerAngles.z, 5f, 25f);
		Assert.True(Walk(K.RightArrow, PUSH_END));
		Assert.Equal(-0.2f, block.transform.parent.position.x, 3);
		Assert.Equal(30f, block.elevator.transform.eulerAngles.z, 2);
		Assert.True(Reach(STANDING, 1.1f) && Move.speed == 3f);
	}

	[Fact]
	public void MountainRuinBlock2SwapsTheLaddersAtTheEndOfItsTrack() {
		Start();
		MountainRuinBlock2 block = Pushable<MountainRuinBlock2>(controller: false);
		block.ladderTop = Scene.Make("LadderTop");
		block.ladderBot = Scene.Make("LadderBot");
		Scene.Frames(3);
		// The top ladder is inactive until the block is pushed the one unit to -0.2. The player
		// then returns straight to STANDING, and the two ladders swap.
		Assert.False(block.ladderTop.activeSelf);
		Grab();
		Assert.Equal(0.8f, Pos.x, 3);
		Assert.True(Walk(K.RightArrow, STANDING, 5f));
		Assert.Equal(-0.2f, block.transform.parent.position.x, 3);
		Assert.True(block.ladderTop.activeSelf && !block.ladderBot.activeSelf && Move.speed == 3f);
	}

	[Fact]
	public void RuinAndVoidPullDoorsOpenOnceTheyAreMovedFarEnough() {
		foreach (bool ruin in new[] { true, false }) {
			Start();
			GameObject cutscene = Scene.Make("Cutscene");
			cutscene.SetActive(false);
			Component door = ruin ? Pushable<RuinPullDoorActivation>() : Pushable<VoidPullDoorActivation>();
			door.GetType().GetField("cutscene").SetValue(door, cutscene);
			Scene.Frames(3);
			Grab();
			// A LEFT door does not go right of where it started.
			Assert.False(Walk(K.RightArrow, PUSH_END, 0.5f));
			Assert.Equal(-1.2f, X(door), 3);
			// Pulled left, the door opens: the cutscene is switched on and settle plays once. Once
			// the player is standing again, Space no longer grabs it.
			Assert.True(Walk(K.LeftArrow, PUSH_END) && cutscene.activeSelf);
			Assert.Same(Settle, AudioSource.playedAtPoint.Single().clip);
			Assert.True(Reach(STANDING, 1.1f));
			Scene.Press(K.Space);
			Assert.Equal(STANDING, State);
		}
	}

	[Fact]
	public void RuinPullDoors1And2OpenOnlyInTheirOwnDirection() {
		foreach (bool second in new[] { false, true }) {
			Start();
			GameObject cutscene = Scene.Make("Cutscene");
			cutscene.SetActive(false);
			Component door = second ? Pushable<RuinPullDoorActivation2>(controller: false) : Pushable<RuinPullDoorActivation1>(controller: false);
			door.GetType().GetField("cutscene").SetValue(door, cutscene);
			Scene.Frames(3);
			Grab();
			// These doors grab with the player at x -1.2 and speed 0.6.
			Near(new Vector2(-1.2f, 0.6f), new Vector2(Pos.x, Move.speed));
			// The wrong way moves the door without opening it; Activate lets go.
			Assert.False(Walk(second ? K.LeftArrow : K.RightArrow, PUSH_END, 1f) || cutscene.activeSelf);
			Scene.Press(K.Space);
			Assert.Equal(STANDING, State);
			// After letting go the test waits 30 frames before the next grab. The right direction
			// then finishes within 5 s, switches the cutscene on and restores speed 3.
			Scene.Frames(30);
			Grab();
			Assert.True(Walk(second ? K.RightArrow : K.LeftArrow, PUSH_END, 5f));
			Assert.True(cutscene.activeSelf && Move.speed == 3f);
		}
	}

	[Fact]
	public void FinalRuinPullDoorsSwitchTheirCutscenesOnEachTrip() {
		foreach (bool second in new[] { false, true }) {
			Start();
			GameObject one = Scene.Make("Cutscene1"), two = Scene.Make("Cutscene2");
			one.SetActive(false);
			Component door = second ? Pushable<RuinPullDoorActivationFinal2>(controller: false) : Pushable<RuinPullDoorActivationFinal1>(controller: false);
			door.GetType().GetField("cutscene1").SetValue(door, one);
			door.GetType().GetField("cutscene2").SetValue(door, two);
			Scene.Frames(3);
			Grab();
			// The first trip switches on cutscene1 only.
			Assert.True(Walk(second ? K.RightArrow : K.LeftArrow, PUSH_END, 5f));
			Assert.True(one.activeSelf && !two.activeSelf);
			Move.SetState("Standing");   // as the cutscene does
			Scene.Frames(30);
			// The block is grabbed again only after the player leaves its range and comes back.
			Scene.Press(K.Space);
			Assert.Equal(STANDING, State);
			// Leaving for x 10 for three frames and coming back makes the door grabbable again.
			// The return trip, the other way, switches on cutscene2, switches off cutscene1 and
			// plays settle a second time.
			Vector3 at = Pos;
			Pos = new Vector3(10f, 0f, 0f);
			Scene.Frames(3);
			Pos = at;
			Scene.Frames(3);
			Grab();
			Assert.True(Walk(second ? K.LeftArrow : K.RightArrow, PUSH_END, 5f));
			Assert.True(two.activeSelf && !one.activeSelf && AudioSource.playedAtPoint.Count == 2);
		}
	}

	[Fact]
	public void RocksRestInPlaceAndSoundOnHardImpacts() {
		Start();
		GameObject place = Scene.Make("RestingPlace", 5f, 2f);
		place.transform.rotation = Quaternion.Euler(0f, 0f, 20f);
		GameObject rock = Scene.Make("Rock");
		AudioSource sound = rock.AddComponent<AudioSource>();
		Rigidbody body = rock.AddComponent<Rigidbody>();
		PushableBehaviour behaviour = rock.AddComponent<PushableBehaviour>();
		behaviour.pushRock = sound;
		PushableSetInPlace inPlace = rock.AddComponent<PushableSetInPlace>();
		inPlace.restingPlace = place;
		behaviour.fallSound = inPlace.fallSound = Settle;
		CavePushableRest rest = Scene.Make("CaveRock").AddComponent<CavePushableRest>();
		rest.restingPlace = place;
		Rigidbody caveBody = rest.gameObject.AddComponent<Rigidbody>();
		caveBody.isKinematic = true;
		Scene.Frames(1);
		Collider floor = GameObject.Find("Floor").GetComponent<Collider>();
		// An impact of 2 downward is silent. One of 4 plays the settle clip, so the sound
		// threshold lies between the two.
		Engine.Send(rock, "OnCollisionEnter", new Collision(floor, new Vector3(0f, -2f, 0f)));
		Assert.True(sound.volume == 0f && AudioSource.playedAtPoint.Count == 0);
		Engine.Send(rock, "OnCollisionEnter", new Collision(floor, new Vector3(0f, -4f, 0f)));
		Assert.Same(Settle, AudioSource.playedAtPoint.Single().clip);
		sound.volume = 1f;
		// Activate snaps the rock to the place's position and its 20-degree z rotation. It makes
		// the rock kinematic, silences the slide and plays settle again.
		inPlace.Activate();
		Assert.Equal(place.transform.position, rock.transform.position);
		Assert.Equal(20f, rock.transform.eulerAngles.z, 3);
		Assert.True(body.isKinematic && sound.volume == 0f && AudioSource.playedAtPoint.Count == 2);
		// CavePushableRest moves its rock to the same place and turns its kinematic flag off.
		rest.Activate();
		Assert.Equal(place.transform.position, rest.transform.position);
		Assert.False(caveBody.isKinematic);
	}

	[Fact]
	public void PushablesAreGrabbedOnlyStandingFacingThemWithControls() {
		foreach (Func<Component> make in new Func<Component>[] { () => Pushable<PushableActivation>(), () => Pushable<MountainPullBlock>(), () => Pushable<RuinPullDoorActivation>(), () => Pushable<VoidPullDoorActivation>() }) {
			Start();
			make();
			Scene.Frames(3);
			// The pushable lies to the left at -1.2, so facing right, Space grabs nothing.
			GameMaster.playerAnimations.Turn(Turn.RIGHT);
			Scene.Frames(10);
			Scene.Press(K.Space);
			Assert.Equal(STANDING, State);
			GameMaster.playerAnimations.Turn(Turn.LEFT);
			Scene.Frames(10);
			// Facing the pushable is not enough when the player is Locked or Hiding; the state
			// does not change. Only Standing allows the grab.
			Move.SetState("Locked");
			Scene.Press(K.Space);
			Assert.Equal(STANDING, State);
			Move.SetState("Hiding");
			Scene.Press(K.Space);
			Assert.Equal(HIDING, State);
			Move.SetState("Standing");
			Grab();
		}
	}
}
