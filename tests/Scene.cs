using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

// The engine and the game keep global state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Shared set-up: a fresh start of the game, and the objects a scene would hold.</summary>
public static class Scene {
	/// <summary>Closes and starts the game again: every object, static field and in-memory setting is
	/// reset; saved PlayerPrefs stay in their folder unless a new folder is asked for.</summary>
	public static void Restart(bool keepData = false) {
		Engine.Reset();
		foreach (Type type in typeof(GameMaster).Assembly.GetTypes()) {
			if (type.ContainsGenericParameters) continue;
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			}
			// Reflection does not run a type initializer twice, so a call to it is emitted.
			if (type.TypeInitializer == null) continue;
			var init = new DynamicMethod("Init", null, Type.EmptyTypes, type.Module, true);
			ILGenerator il = init.GetILGenerator();
			il.Emit(OpCodes.Call, type.TypeInitializer);
			il.Emit(OpCodes.Ret);
			init.Invoke(null, null);
		}
		Steamworks.SteamUserStats.Reset();
		SteamManager.Initialized = false;
		if (!keepData) Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Screen.resolutions = new[] { new Resolution { width = 800, height = 600 }, new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };
		Screen.SetResolution(1280, 720, true);
	}

	/// <summary>A fresh start with the persistent game object woken and one frame run.</summary>
	public static GameObject Persistent(bool keepData = false) {
		Restart(keepData);
		GameObject root = TitleScene.BuildPersistent();
		Engine.Step();
		return root;
	}

	/// <summary>A fresh start of the title scene as the example builds it, run past the 2 s in which
	/// the menu ignores input.</summary>
	public static TitleMenuControls Title(bool keepData = false) {
		Restart(keepData);
		TitleScene.BuildPersistent();
		TitleMenuControls menu = TitleScene.BuildMenu();
		Engine.Run(2.1f);
		return menu;
	}

	public static GameObject Make(string name, float x = 0f, float y = 0f, float z = 0f) {
		var go = new GameObject(name);
		go.transform.position = new Vector3(x, y, z);
		return go;
	}

	public static void Frames(int count) {
		for (int i = 0; i < count; i++) Engine.Step();
	}

	public static void Press(KeyCode key) {
		Input.PressKey(key);
		Engine.Step();
	}

	/// <summary>A solid box, as the level's floors, walls and ceilings are.</summary>
	public static BoxCollider Box(string name, Vector3 center, Vector3 size) {
		BoxCollider box = Make(name, center.x, center.y, center.z).AddComponent<BoxCollider>();
		box.size = size;
		return box;
	}

	/// <summary>A cutscene that game code runs by script (repeatable, so it needs no trigger box),
	/// reading the given lines.</summary>
	public static CutsceneTrigger Cutscene(string name, string lines) {
		CutsceneTrigger cutscene = Make(name).AddComponent<CutsceneTrigger>();
		cutscene.cutsceneData = new TextAsset(lines) { name = name };
		cutscene.repeatable = true;
		return cutscene;
	}

	/// <summary>The names of the clips played at a point so far, in order.</summary>
	public static string[] Played() {
		return AudioSource.playedAtPoint.ConvertAll(p => p.clip.name).ToArray();
	}

	/// <summary>A trigger box, as the level's zones are.</summary>
	public static BoxCollider Trigger(string name, Vector3 center, Vector3 size) {
		BoxCollider box = Box(name, center, size);
		box.isTrigger = true;
		return box;
	}

	/// <summary>A world text mesh as a scene holds it, hidden until it shows a text.</summary>
	public static WorldTextMesh WorldText(string name) {
		GameObject go = Make(name);
		go.AddComponent<Renderer>();
		go.AddComponent<tk2dTextMesh>().color = Color.clear;
		return go.AddComponent<WorldTextMesh>();
	}

	/// <summary>Steps frames until the condition holds, for at most the given time; tells whether it
	/// held.</summary>
	public static bool Until(Func<bool> condition, float seconds) {
		for (float t = 0f; t < seconds - 1e-4f; t += 1f / 60f) {
			Engine.Step();
			if (condition()) return true;
		}
		return false;
	}

	/// <summary>The player as a scene holds it, centred at (x, y) (the capsule's centre, as the
	/// movement's probes expect) and standing on a floor whose top is one unit lower, with the camera
	/// following. Wake it with Engine.Step().</summary>
	public static GameObject Player(float x = 0f, float y = 0f) {
		Box("Floor", new Vector3(x, y - 1.5f, 0f), new Vector3(200f, 1f, 10f));
		GameObject player = Make("Player", x, y);
		player.tag = "Player";
		CharacterController controller = player.AddComponent<CharacterController>();
		controller.height = 2f;
		controller.radius = 0.4f;
		player.AddComponent<Renderer>();
		PlayerMovement movement = player.AddComponent<PlayerMovement>();
		movement.speed = 3f;
		movement.acceleration = 10f;
		movement.gravity = 20f;
		movement.climbSpeed = 2f;
		TitleScene.Child(player, "Model").AddComponent<Animator>();
		GameObject instrument = TitleScene.Child(player, "Instrument");
		instrument.AddComponent<PlayerInstrument>();
		PlayerAnimations animations = player.AddComponent<PlayerAnimations>();
		animations.turnRate = 10f;
		animations.instrumentObject = instrument;
		animations.minRandomAnimationTime = 5f;
		animations.maxRandomAnimationTime = 10f;
		animations.numRandomAnimations = 3;
		animations.footstepGroups = new[] { Steps("stone"), Steps("sand") };
		animations.crouchFootsteps = new[] { Steps("stone"), Steps("sand") };
		animations.fallFootsteps = new[] { Steps("stone"), Steps("sand") };
		animations.ladderGroup = Steps("ladder");
		PlayerFacialAnimations face = player.AddComponent<PlayerFacialAnimations>();
		face.facialExpressions = new[] {
			new PlayerFacialAnimations.FacialExpression { name = "normal", texture = new Texture2D(1, 1) },
			new PlayerFacialAnimations.FacialExpression { name = "surprised", texture = new Texture2D(1, 1) }
		};
		CameraControl camera = Make("Main Camera").AddComponent<CameraControl>();
		camera.distance = new Vector3(0f, 2f, -10f);
		camera.velocityWeights = new Vector2(0.5f, 0.2f);
		camera.velocityTimeSpeed = 0.5f;
		return player;
	}

	static PlayerAnimations.FootstepGroup Steps(string name) {
		return new PlayerAnimations.FootstepGroup { name = name, footsteps = new[] { new AudioClip(name + "1", 0.2f), new AudioClip(name + "2", 0.2f) } };
	}
}
