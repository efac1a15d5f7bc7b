using System;
using System.IO;
using System.Reflection;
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
			type.TypeInitializer?.Invoke(null, null);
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
}
