/*
 * Tests the disc, eye and slider puzzles by building each one in a scene, pressing keys frame by
 * frame and then checking selection, piece positions, rotations, sprite colours, the sounds played
 * and whether the player is locked. Puzzle<T> sets up the trigger, player, sound clips, cutscene
 * and turn speed that every test shares. OpenLeaveAndOpen checks the fade timing and leaves the
 * puzzle open with no sounds recorded. Solved checks what follows the solution sound. Each test
 * calls Engine.Step once after assigning its pieces, before the first key press, so the puzzle's
 * start-up sees the finished setup.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The disc, eye and slider puzzles, played with the default keys from inside their trigger box.</summary>
public class PuzzleTests {
	/// <summary>The puzzle on a trigger box around the player, with the AudioSource heard while a piece
	/// turns, and what its scene sets on every puzzle: two clips for each sound, a solution sound, a
	/// cutscene that gives page 1, and a turn of a tenth of a second.</summary>
	static T Puzzle<T>(float playerX = 0f) where T : MonoBehaviour {
		Scene.Persistent();
		Scene.Player(playerX);
		// The box is 4 units wide and centred on the origin, so a player at x = 10 is outside it.
		GameObject go = Scene.Trigger(typeof(T).Name, Vector3.zero, new Vector3(4f, 4f, 4f)).gameObject;
		go.AddComponent<AudioSource>();
		T puzzle = go.AddComponent<T>();
		// Fields are matched by type, and two only by name. Every single AudioClip field gets a
		// clip named "solution", which is the name Solved expects as the last sound played.
		foreach (FieldInfo f in typeof(T).GetFields()) {
			if (f.FieldType == typeof(AudioClip[])) f.SetValue(puzzle, new[] { new AudioClip(f.Name + "1", 0.1f), new AudioClip(f.Name + "2", 0.1f) });
			if (f.FieldType == typeof(AudioClip)) f.SetValue(puzzle, new AudioClip("solution", 1f));
			if (f.FieldType == typeof(CutsceneTrigger)) f.SetValue(puzzle, Scene.Cutscene("Solved", "ACTION_PLAYER_GIVE_PAGE 1"));
			if (f.Name == "turnRate" || f.Name == "moveRate") f.SetValue(puzzle, 10f);
		}
		return puzzle;
	}

	/// <summary>
	/// Adds a tk2dSprite to a new object, because the tests read piece colours from
	/// tk2dSprite.color.
	/// </summary>
	static tk2dSprite Sprite(string name) { return Scene.Make(name).AddComponent<tk2dSprite>(); }
	static bool Locked { get { return !PlayerMovement.controlsEnabled; } }

	static void Press(KeyCode key, float seconds = 0f) {
		Scene.Press(key);
		Engine.Run(seconds);
	}

	/// <summary>Activate locks the player and fades the pieces in; activate again fades them out, then
	/// frees the player; a third press opens the puzzle again.</summary>
	static void OpenLeaveAndOpen(tk2dSprite sprite) {
		Press(KeyCode.Space);
		Assert.True(Locked);
		Engine.Run(1.1f);
		Assert.Equal(1f, sprite.color.a);
		// Half a second into the fade-out the player is still locked; the player is freed only
		// once the alpha reaches 0, within 1.1 seconds of leaving.
		Press(KeyCode.Space, 0.5f);
		Assert.True(Locked);
		Engine.Run(0.6f);
		Assert.Equal(0f, sprite.color.a);
		Assert.False(Locked);
		Press(KeyCode.Space, 1.1f);
		Assert.Equal(1f, sprite.color.a);
		// Clears the sounds made by opening and leaving, so each test's sound checks count only
		// the moves that follow.
		AudioSource.playedAtPoint.Clear();
	}

	/// <summary>After the solution sound: the cutscene runs, the player is freed, the puzzle can't reopen.</summary>
	static void Solved(MonoBehaviour puzzle, float seconds) {
		Assert.Equal("solution", Scene.Played().Last());
		// The page is not yet given when the solution sound plays; it comes only after the delay
		// given by seconds.
		Assert.False(GameMaster.HasPage(1));
		Engine.Run(seconds);
		Assert.True(GameMaster.HasPage(1));
		Assert.False(puzzle.GetComponent<Collider>().enabled);
		Assert.False(Locked);
		// Activate no longer locks the player, because the trigger's collider is off.
		Press(KeyCode.Space, 0.2f);
		Assert.False(Locked);
	}

	[Fact]
	public void CavePuzzleSelectsAndWrapsItsDiscsAndSpinsTheGearWhenSolved() {
		CavePuzzle puzzle = Puzzle<CavePuzzle>();
		// Solutions 3, 1 and 0 are met by turning disc 0 back once (0 wraps to 3), disc 1 forward
		// once and leaving disc 2 alone.
		puzzle.puzzlePiece = new[] { 3, 1, 0 }.Select((s, i) => new CavePuzzle.CavePuzzlePiece { piece = Sprite("Disc" + i).gameObject, numberOfPositions = 4, solutionPosition = s }).ToArray();
		puzzle.staticPieces = new[] { Sprite("Frame").gameObject };
		puzzle.gear = Sprite("Gear").gameObject;
		puzzle.gearTurnRate = puzzle.puzzleCompleteWaitDelay = 1f;
		Engine.Step();
		tk2dSprite months = puzzle.puzzlePiece[0].piece.GetComponent<tk2dSprite>();
		OpenLeaveAndOpen(months);

		// The selection starts on disc 0, so Down has nowhere to go and makes no sound.
		Press(KeyCode.DownArrow);
		// Up in the frame a turn starts leaves the turning disc selected.
		Input.PressKey(KeyCode.UpArrow);
		Press(KeyCode.LeftArrow, 0.05f);
		// The AudioSource is at full volume halfway through the tenth-of-a-second turn and silent
		// once the turn ends.
		Assert.Equal(1f, puzzle.GetComponent<AudioSource>().volume);
		Engine.Run(0.1f);
		Assert.Equal(0f, puzzle.GetComponent<AudioSource>().volume);
		Assert.Equal(3, puzzle.puzzlePiece[0].currentPosition);
		// Position 3 of 4 is 3 × 90 = 270 degrees about z.
		Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, 0f, 270f), months.transform.rotation));
		for (int i = 0; i < 3; i++) Press(KeyCode.UpArrow);
		// TrimEnd drops the clip number. Only two select sounds are recorded: the third Up finds
		// disc 2 already at the top and makes no sound.
		Assert.Equal(new[] { "turnSound", "selectSound", "selectSound" }, Scene.Played().Select(n => n.TrimEnd('1', '2')));
		// Discs that are not selected are dimmed to 0.7 red; the selected disc keeps 1.
		Assert.Equal(0.7f, months.color.r);
		Assert.Equal(1f, puzzle.puzzlePiece[2].piece.GetComponent<tk2dSprite>().color.r);
		Press(KeyCode.DownArrow);
		// Down selects disc 1 again, and Right moves it from 0 to 1. With that, all three discs
		// match their solutions.
		Press(KeyCode.RightArrow, 0.2f);
		Solved(puzzle, 2.2f);
		// The gear has turned by more than a degree during the cutscene delay.
		Assert.True(Quaternion.Angle(Quaternion.identity, puzzle.gear.transform.rotation) > 1f);
	}

	[Fact]
	public void ClockPuzzleTurnsTheMinuteDiscBackWithRightAndWrapsBothWays() {
		ClockPuzzle puzzle = Puzzle<ClockPuzzle>();
		puzzle.puzzlePiece = new[] {
			new ClockPuzzle.ClockPuzzlePiece { piece = Sprite("Minutes").gameObject, numberOfPositions = 4, solutionPosition = 3 },
			new ClockPuzzle.ClockPuzzlePiece { piece = Sprite("Hours").gameObject, numberOfPositions = 4, currentPosition = 3 }
		};
		puzzle.staticPieces = new[] { Sprite("Face").gameObject };
		puzzle.puzzleCompleteWaitDelay = 0.5f;
		Engine.Step();
		GameObject hours = puzzle.puzzlePiece[1].piece;
		// Start places each disc at its currentPosition, so the hours disc at 3 already shows 270
		// degrees.
		Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, 0f, 270f), hours.transform.rotation));
		OpenLeaveAndOpen(puzzle.puzzlePiece[0].piece.GetComponent<tk2dSprite>());

		Input.PressKey(KeyCode.UpArrow);
		// On the minutes disc, Right goes backwards: 0 wraps to 3, which is its solution.
		Press(KeyCode.RightArrow, 0.2f);
		Assert.Equal(3, puzzle.puzzlePiece[0].currentPosition);
		Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, 0f, 270f), puzzle.puzzlePiece[0].piece.transform.rotation));
		Press(KeyCode.UpArrow);
		// Left on the hours disc goes from 3 up to 4 and wraps to 0, back to identity and to the
		// default solution.
		Press(KeyCode.LeftArrow, 0.2f);
		Assert.Equal(0, puzzle.puzzlePiece[1].currentPosition);
		Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, hours.transform.rotation));
		// 1.7 seconds covers the 0.5-second wait delay plus the cutscene.
		Solved(puzzle, 1.7f);
	}

	static DesertPuzzle Desert(params int[] solution) {
		DesertPuzzle puzzle = Puzzle<DesertPuzzle>();
		// Desert discs are coloured through Renderer.material, not tk2dSprite.
		puzzle.puzzlePiece = solution.Select((s, i) => new DesertPuzzle.DesertPuzzlePiece { piece = Scene.Make("Disc" + i).AddComponent<Renderer>().gameObject, numberOfPositions = 4, solutionPosition = s }).ToArray();
		// The camera focus is 20 units up, and the test expects the camera to have risen above y =
		// 10 after opening.
		puzzle.cameraFocus = Scene.Make("Focus", 0f, 20f, -10f);
		Engine.Step();
		return puzzle;
	}

	[Fact]
	public void DesertPuzzleOverviewsTheCameraGreysTheOtherDiscsAndTurnsTheSelectedOne() {
		DesertPuzzle puzzle = Desert(0, 3, 1);
		Renderer bottom = puzzle.puzzlePiece[0].piece.GetComponent<Renderer>();
		Press(KeyCode.Space, 1f);
		Assert.True(Locked);
		// Opening selects the middle disc, so the bottom disc is greyed at once.
		Assert.Equal(0.7f, bottom.material.color.r);
		Assert.True(GameMaster.mainCamera.transform.position.y > 10f);
		// Unlike the sprite puzzles, leaving frees the player within a tenth of a second and
		// restores the grey disc.
		Press(KeyCode.Space, 0.1f);
		Assert.False(Locked);
		Assert.Equal(1f, bottom.material.color.r);
		Press(KeyCode.Space, 0.1f);

		Input.PressKey(KeyCode.UpArrow);
		Press(KeyCode.LeftArrow, 0.2f);
		Assert.Equal(3, puzzle.puzzlePiece[1].currentPosition);
		// Desert discs turn about their local y axis: position 3 is 270 degrees.
		Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, 270f, 0f), puzzle.puzzlePiece[1].piece.transform.localRotation));
		Press(KeyCode.UpArrow);
		Press(KeyCode.UpArrow);
		// Two Ups go from disc 1 to disc 2 and then stay there at the top.
		Assert.Equal(1f, puzzle.puzzlePiece[2].piece.GetComponent<Renderer>().material.color.r);
		// Disc 2 goes from 0 to 1. Together with disc 0 at 0 and disc 1 at 3, this matches
		// solution 0, 3, 1.
		Press(KeyCode.RightArrow, 0.2f);
		Solved(puzzle, 2.2f);
	}

	[Fact]
	public void DesertPuzzleSoundsCanBeAnyOfTheirClips() {
		Desert(1, 1, 1);
		// Seeding Random makes the clip choices the same on every run.
		Random.InitState(1);
		Press(KeyCode.Space, 0.1f);
		for (int i = 0; i < 6; i++) {
			Press(KeyCode.UpArrow);
			Press(KeyCode.DownArrow);
			// Each round selects disc 2, goes back to disc 1 and turns it back a step. Discs 0 and
			// 2 stay at 0 while the solution is 1, 1, 1, so the solution sound never joins the
			// four names.
			Press(KeyCode.LeftArrow, 0.2f);
		}
		Assert.Equal(new[] { "selectSound1", "selectSound2", "turnSound1", "turnSound2" }, Scene.Played().Distinct().OrderBy(n => n));
	}

	[Fact]
	public void ForestPuzzleEyesToggleTheirCampfiresShadowsWallsAndParticles() {
		ForestPuzzle puzzle = Puzzle<ForestPuzzle>();
		ParticleSystem Particles(string name, float rate) {
			ParticleSystem particles = Scene.Make(name).AddComponent<ParticleSystem>();
			particles.emissionRate = rate;
			particles.gameObject.AddComponent<Renderer>();
			return particles;
		}
		puzzle.eyes = new[] { 0, 1, 2 }.Select(i => new ForestPuzzle.ForestPuzzleEyes {
			eye = Sprite("Eye" + i), eyeClosed = Sprite("Closed" + i),
			campfires = new[] { Scene.Make("Campfire" + i) }, walls = new[] { Scene.Make("Wall" + i) }, shadows = new[] { Scene.Make("Shadow" + i) },
			mapParticles = new[] { Particles("Map" + i, 10f).gameObject }, gameMapParticles = new[] { Particles("Game" + i, 0f).gameObject }
		}).ToArray();
		ForestPuzzle.ForestPuzzleEyes eye = puzzle.eyes[2];
		// Eye 2 starts with its shadow hidden, so the test can see the shadow switch on with the
		// eye and off again.
		eye.shadows[0].SetActive(false);
		puzzle.staticPieces = new[] { Sprite("Map").gameObject };
		puzzle.mapParticles = new[] { Particles("Mist", 10f).gameObject };
		puzzle.particleEmissionRate = 5f;
		Engine.Step();
		ParticleSystem map = eye.mapParticles[0].GetComponent<ParticleSystem>(), game = eye.gameMapParticles[0].GetComponent<ParticleSystem>();
		OpenLeaveAndOpen(puzzle.staticPieces[0].GetComponent<tk2dSprite>());
		// The mist's tint alpha is 0.5 while the puzzle is open.
		Assert.Equal(0.5f, puzzle.mapParticles[0].GetComponent<Renderer>().material.GetColor("_TintColor").a);

		Press(KeyCode.LeftArrow);
		// Left at eye 0 and the third Right at eye 2 are silent, leaving two select sounds.
		for (int i = 0; i < 3; i++) Press(KeyCode.RightArrow);
		Assert.Equal(2, Scene.Played().Length);
		Assert.Equal(0.7f, puzzle.eyes[0].eye.color.r);
		Press(KeyCode.UpArrow, 0.6f);
		Assert.Equal(1f, eye.eye.color.a);
		Assert.False(eye.campfires[0].activeSelf || eye.walls[0].activeSelf || !eye.shadows[0].activeSelf);
		// Closing eye 2 stops its map particles and starts its game-map particles at
		// particleEmissionRate, 5.
		Assert.True(map.emissionRate == 0f && game.emissionRate == 5f);
		Press(KeyCode.DownArrow, 0.6f);
		Assert.Equal(0f, eye.eye.color.a);
		Assert.True(eye.campfires[0].activeSelf && eye.walls[0].activeSelf && !eye.shadows[0].activeSelf);
		// Opening the eye again brings the map particles back at 5, not at their starting 10.
		Assert.True(map.emissionRate == 5f && game.emissionRate == 0f);
		Press(KeyCode.Space, 1.1f);
		Assert.False(Locked);
	}

	[Fact]
	public void MusicPuzzleSlidesTheSelectedPieceAndItsGadgetWithinThreePositions() {
		MusicPuzzle puzzle = Puzzle<MusicPuzzle>();
		// Only slider 7's solution is 1, so the sliders that are moved must all end at their
		// solutions before the puzzle is solved.
		puzzle.pieces = Enumerable.Range(0, 8).Select(i => new MusicPuzzle.RuinPuzzlePiece { piece = Sprite("Slider" + i).gameObject, gadgetPiece = Scene.Make("Gadget" + i), solutionPosition = i == 7 ? 1 : 0 }).ToArray();
		puzzle.staticPieces = new GameObject[0];
		puzzle.moveRange = 1f;
		Engine.Step();
		GameObject first = puzzle.pieces[0].piece;
		OpenLeaveAndOpen(first.GetComponent<tk2dSprite>());

		Press(KeyCode.UpArrow, 0.2f);
		// Up at position 0 does nothing, so the Down moves slider 0 to 1: one moveRange down, y =
		// -1. Its gadget moves a tenth as far, to y = -0.1.
		Press(KeyCode.DownArrow, 0.2f);
		Assert.Equal(1, puzzle.pieces[0].currentPosition);
		Assert.Equal(-1f, first.transform.position.y, 4);
		Assert.Equal(-0.1f, puzzle.pieces[0].gadgetPiece.transform.position.y, 4);
		for (int i = 0; i < 8; i++) Press(KeyCode.RightArrow);
		// Eight Rights move from slider 0 to slider 7 with seven sounds; the eighth, at the end,
		// is silent.
		Assert.Equal(7, Scene.Played().Count(n => n.StartsWith("select")));
		Press(KeyCode.DownArrow, 0.2f);
		Assert.Equal(1, puzzle.pieces[7].currentPosition);
		// Slider 7 is at its solution, but slider 0 is still at 1, so no solution sound yet.
		Assert.NotEqual("solution", Scene.Played().Last());
		for (int i = 0; i < 8; i++) Press(KeyCode.LeftArrow);
		Press(KeyCode.UpArrow, 0.2f);
		Solved(puzzle, 2.2f);
	}

	[Fact]
	public void RuinPuzzleSelectsAmongSixPiecesAndSolvesWhenEachSitsInPlace() {
		RuinPuzzle puzzle = Puzzle<RuinPuzzle>();
		puzzle.pieces = Enumerable.Range(0, 6).Select(i => new RuinPuzzle.RuinPuzzlePiece { piece = Sprite("Block" + i).gameObject, gadgetPiece = Scene.Make("Gadget" + i), solutionPosition = i == 5 ? 2 : 0 }).ToArray();
		puzzle.staticPieces = new[] { Sprite("Wall").gameObject };
		puzzle.moveRange = 1f;
		Engine.Step();
		OpenLeaveAndOpen(puzzle.staticPieces[0].GetComponent<tk2dSprite>());

		Press(KeyCode.LeftArrow);
		// Left at piece 0 and the sixth Right at piece 5 are silent: 5 sounds.
		for (int i = 0; i < 6; i++) Press(KeyCode.RightArrow);
		Assert.Equal(5, Scene.Played().Length);
		Assert.Equal(1f, puzzle.pieces[5].piece.GetComponent<tk2dSprite>().color.r);
		Press(KeyCode.DownArrow, 0.2f);
		Press(KeyCode.DownArrow, 0.2f);
		// Two Downs take piece 5 to position 2, its solution, at y = -2 with moveRange 1.
		Assert.Equal(-2f, puzzle.pieces[5].piece.transform.position.y, 4);
		Solved(puzzle, 2.2f);
	}

	[Fact]
	public void PuzzlesOpenOnlyInRangeAndIgnoreKeysWhileAPieceMoves() {
		CavePuzzle puzzle = Puzzle<CavePuzzle>(10f);
		puzzle.puzzlePiece = new[] { new CavePuzzle.CavePuzzlePiece { piece = Sprite("Disc").gameObject, numberOfPositions = 4, solutionPosition = 2 } };
		puzzle.staticPieces = new GameObject[0];
		puzzle.gear = Sprite("Gear").gameObject;
		// A turn rate of 2 makes one turn last half a second.
		puzzle.turnRate = 2f;
		Engine.Step();
		Press(KeyCode.Space, 0.1f);
		Assert.False(Locked);
		// Walking into the box and back out again does not open the puzzle or leave it ready to
		// open from x = 10.
		foreach (float x in new[] { 0f, 10f }) {
			GameMaster.player.transform.position = new Vector3(x, 0f, 0f);
			Engine.Step();
		}
		Press(KeyCode.Space, 0.1f);
		Assert.False(Locked);
		GameMaster.player.transform.position = Vector3.zero;
		Engine.Step();
		Press(KeyCode.Space);
		// Right pressed straight after opening, before the 1.1-second fade-in, leaves the disc at
		// 0.
		Press(KeyCode.RightArrow, 1.1f);
		Assert.Equal(0, puzzle.puzzlePiece[0].currentPosition);
		Press(KeyCode.RightArrow, 0.1f);
		Press(KeyCode.RightArrow);
		// The second Right and the Space come during the half-second turn and are ignored. The
		// disc ends at 1, the player stays locked and the gear stays fully visible.
		Press(KeyCode.Space, 0.5f);
		Assert.Equal(1, puzzle.puzzlePiece[0].currentPosition);
		Assert.True(Locked);
		Assert.Equal(1f, puzzle.gear.GetComponent<tk2dSprite>().color.a);
	}
}
